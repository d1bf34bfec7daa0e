/*
 * Defines the Mac Romanian charset by subclassing TPlASCII and overriding only its aliases,
 * category, description and metaclass, so byte conversion is identical to TPlASCII. A nested
 * MetaClass singleton builds instances, and the static constructor registers it in the global
 * charset list.
 */
namespace csMacRomanian
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacRomanian : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-romanian,10010,macromania";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "South European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Romanian (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacRomanian() : base()
		{
		}
		
		public TPlMacRomanian(int Shift) : base(Shift)
		{
		}
		
		public TPlMacRomanian(bool NoInit) : base(NoInit)
		{
		}
		
		/// <summary>
		/// Because of the new modifier, TPlMacRomanian.MetaClass resolves to this factory instead
		/// of the inherited TPlASCII.MetaClass.
		/// </summary>
		public new class MetaClass : TPlASCII.MetaClass
		{
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(TPlMacRomanian);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacRomanian();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacRomanian(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacRomanian(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Runs once, when TPlMacRomanian is first used; touching only its nested MetaClass does
		/// not run it.
		/// </summary>
		static TPlMacRomanian()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacRomanian.MetaClass.Instance);
		}
	}
}
