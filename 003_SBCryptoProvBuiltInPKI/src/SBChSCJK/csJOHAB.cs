/*
 * Builds the Johab charset as a mix of three components, all at shift 0: TPlJohabNonHangul,
 * TPlJohabHangul and ISO 8859-1. TPlJohabNonHangul has no table of its own. It names KS X 1001 as
 * its base charset and uses arithmetic to map pairs of row and column values (33..126) to and from
 * lead bytes 216..222 and 224..249 with trail bytes 49..126 or 145..254. ConvertFrom and ConvertTo
 * are exact inverses over these ranges, and each delegates the trail byte to MapFrom or MapTo.
 */
namespace SBChSCJK
{
	using System;
	
	using SBChSConvBase;
	
	using csKS_X_1001;
	
	public class TPlJohabNonHangul : TPlConvertingCharset
	{
		protected internal override void ConvertFrom(ref int C1, ref int C2)
		{
			TPlJohabNonHangul d = this;
			// The test reads as C2 < 33 || C2 > 126, and such pairs are rejected by setting C1 to
			// -1. Lead values that no branch below matches are rejected the same way.
			if (C2 >= 33 ? C2 > 126 : true)
			{
				C1 = -1;
			}
			else if (C1 == 73)
			{
				// Rows 73 and 126 share lead 216 and are told apart only by the low versus the
				// high trail range.
				d.MapFrom(ref C2, false);
				C1 = 216;
			}
			else if (C1 == 126)
			{
				d.MapFrom(ref C2, true);
				C1 = 216;
			}
			else if (C1 >= 33 && C1 <= 44)
			{
				// Rows 33..44 fold in pairs onto leads 217..222, with the odd row taking the low
				// trail range. For example, with (35, 40), 35 is odd, so MapFrom gives 40 + 16 =
				// 56 and C1 = (35 - 33) / 2 + 217 = 218.
				d.MapFrom(ref C2, C1 % 2 == 0);
				C1 = (C1 - 33) / 2 + 217;
			}
			else if (C1 >= 74 && C1 <= 125)
			{
				// Rows 74..125 fold in pairs onto leads 224..249, but here the odd row takes the
				// high trail range.
				d.MapFrom(ref C2, (C1 % 2 > 0));
				C1 = (C1 - 74) / 2 + 224;
			}
			else
			{
				C1 = -1;
			}
		}
		
		protected internal override void ConvertTo(ref int C1, ref int C2)
		{
			TPlJohabNonHangul f = this;
			// Only trails in 49..126 or 145..254 pass; the gap 127..144 is never produced by
			// MapFrom.
			if ((C2 >= 49 ? C2 > 126 : true) && (C2 >= 145 ? C2 > 254 : true))
			{
				C1 = -1;
			}
			else if (C1 == 216)
			{
				C1 = 41;
				f.MapTo(ref C1, ref C2, 94);
			}
			else if (C1 >= 217 && C1 <= 222)
			{
				C1 = (C1 - 217) * 2 + 1;
				// HighC1 is evaluated after C1 is reassigned, so it is the even row. Tracing (218,
				// 56): C1 becomes 3, then MapTo keeps it because 56 <= 160, turns C2 into 40 and
				// adds 32, giving (35, 40).
				f.MapTo(ref C1, ref C2, C1 + 1);
			}
			else if (C1 >= 224 && C1 <= 249)
			{
				C1 = (C1 - 224) * 2 + 42;
				f.MapTo(ref C1, ref C2, C1 + 1);
			}
			else
			{
				C1 = -1;
			}
		}
		
		protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
		{
			TPlCharset.MetaClass result = csKS_X_1001.TPlKS_X_1001.MetaClass.Instance;
			return result;
		}
		
		/// <summary>
		/// In the low range, 33..110 becomes 49..126 (+16) and 111..126 becomes 145..160 (+34),
		/// skipping 127..144. In the high range, +128 gives 161..254.
		/// </summary>
		protected internal void MapFrom(ref int C2, bool HighC2)
		{
			if (HighC2)
			{
				C2 = C2 - 32 + 160;
			}
			else if (C2 > 110)
			{
				C2 = C2 - 110 + 144;
			}
			else
			{
				C2 = C2 - 32 + 48;
			}
		}
		
		/// <summary>
		/// Undoes MapFrom, and a trail above 160 also switches C1 to HighC1. Because 32 is added to
		/// C1 in every case, callers pass C1 already reduced by 32.
		/// </summary>
		protected internal void MapTo(ref int C1, ref int C2, int HighC1)
		{
			if (C2 <= 160)
			{
				if (C2 <= 144)
				{
					C2 = C2 - 48 + 32;
				}
				else
				{
					C2 = C2 - 144 + 110;
				}
			}
			else
			{
				C1 = HighC1;
				C2 = C2 - 160 + 32;
			}
			C1 = C1 + 32;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlJohabNonHangul() : base()
		{
		}
		
		public TPlJohabNonHangul(int Shift) : base(Shift)
		{
		}
		
		public TPlJohabNonHangul(bool NoInit) : base(NoInit)
		{
		}
		
		public class MetaClass : TPlConvertingCharset.MetaClass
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
					return typeof(TPlJohabNonHangul);
				}
			}
			
			public override object @new()
			{
				object result = new TPlJohabNonHangul();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlJohabNonHangul(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlJohabNonHangul(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}
	
	
	public class TPlJohab : TPlMixedCharset
	{
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result = fx[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result = 3;
			return result;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			int result = 0;
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "Johab,cp1361,1361";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Korean";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Korean (Johab)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlJohab() : base()
		{
		}
		
		public TPlJohab(int Shift) : base(Shift)
		{
		}
		
		public TPlJohab(bool NoInit) : base(NoInit)
		{
		}
		
		public class MetaClass : TPlMixedCharset.MetaClass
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
					return typeof(TPlJohab);
				}
			}
			
			public override object @new()
			{
				object result = new TPlJohab();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlJohab(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlJohab(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		private static readonly TPlCharset.MetaClass[] fx;
		
		static TPlJohab()
		{
			// The order fixes component indexes 0..2 and must stay in step with GetCharsetsCount;
			// the table is filled before registration.
			fx = new TPlCharset.MetaClass[] {TPlJohabNonHangul.MetaClass.Instance, TPlJohabHangul.MetaClass.Instance, SBChSConvBase.TPlISO_8859_1.MetaClass.Instance};
			SBChSConvBase.__Global.RegisterCharset(TPlJohab.MetaClass.Instance);
		}
	}
}
