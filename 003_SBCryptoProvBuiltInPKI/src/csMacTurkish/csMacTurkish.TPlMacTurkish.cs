/*
 * Mac Turkish charset built on the ASCII charset. It adds only its alias names, category and
 * description. Its singleton factory is registered from the static constructor, which runs before
 * the first instance is made or a static member is used. The nested MetaClass creates instances
 * through the constructor with the matching argument.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;
using SBChSConvBase;

namespace csMacTurkish
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlMacTurkish : TPlASCII
	{
		/// <summary>
		/// Comma-separated names for this charset.
		/// </summary>
		internal protected override string GetAliases()
		{
			string result = "x-mac-turkish,10081,macturkish";
			return result;
		}

		public override string GetCategory()
		{
			string result = "South European";
			return result;
		}

		public override string GetDescription()
		{
			string result = "Turkish (Mac)";
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacTurkish.MetaClass.fInstance;
		}

		public TPlMacTurkish() : base()
		{
		}

		public TPlMacTurkish(int Shift) : base(Shift)
		{
		}

		public TPlMacTurkish(bool NoInit) : base(NoInit)
		{
		}

		/// <summary>
		/// fInstance is created once by the static constructor and returned by both Instance and
		/// GetMetaClass.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public class MetaClass : TPlASCII.MetaClass
		{
			internal static readonly TPlMacTurkish.MetaClass fInstance;

			public static TPlMacTurkish.MetaClass Instance
			{
				get	
				{
					return TPlMacTurkish.MetaClass.fInstance;
				}
			}

			public MetaClass() : base()
			{
			}

			public override Type ActualType
			{
				get	
				{
					Type result = typeof(TPlMacTurkish);
					return result;
				}
			}

			public override object @new()
			{
				object result = new TPlMacTurkish();
				return result;
			}

			public override object @new(int Shift)
			{
				object result = new TPlMacTurkish(Shift);
				return result;
			}

			public override object @new(bool NoInit)
			{
				object result = new TPlMacTurkish(NoInit);
				return result;
			}

			static MetaClass()
			{
				TPlMacTurkish.MetaClass.fInstance = new TPlMacTurkish.MetaClass();
			}
		}

		static TPlMacTurkish()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacTurkish.MetaClass.Instance as TPlCharset.MetaClass);
		}
	}
}
