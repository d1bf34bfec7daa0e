/*
 * Table-based charset type that adds no behaviour of its own beyond its factory. GetMetaClass
 * returns a singleton MetaClass, built once in its static constructor, whose @new overloads create
 * instances through the constructor with the same argument.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;
using SBChSConvBase;

namespace csUHC
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlUHC : TPlTableCharset
	{
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlUHC.MetaClass.fInstance;
		}

		public TPlUHC() : base()
		{
		}

		public TPlUHC(int Shift) : base(Shift)
		{
		}

		public TPlUHC(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public class MetaClass : TPlTableCharset.MetaClass
		{
			internal static readonly TPlUHC.MetaClass fInstance;

			public static TPlUHC.MetaClass Instance
			{
				get	
				{
					return TPlUHC.MetaClass.fInstance;
				}
			}

			public MetaClass() : base()
			{
			}

			/// <summary>
			/// ActualType lets a caller holding only the factory learn which class it builds.
			/// </summary>
			public override Type ActualType
			{
				get	
				{
					Type result = typeof(TPlUHC);
					return result;
				}
			}

			public override object @new()
			{
				object result = new TPlUHC();
				return result;
			}

			public override object @new(int Shift)
			{
				object result = new TPlUHC(Shift);
				return result;
			}

			public override object @new(bool NoInit)
			{
				object result = new TPlUHC(NoInit);
				return result;
			}

			static MetaClass()
			{
				TPlUHC.MetaClass.fInstance = new TPlUHC.MetaClass();
			}
		}
	}
}
