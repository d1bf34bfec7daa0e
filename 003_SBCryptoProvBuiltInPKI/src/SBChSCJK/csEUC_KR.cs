/*
 * Defines two Korean charsets that are built from component charsets rather than from tables of
 * their own. TPlEUC_KR pairs ASCII with KS X 1001 at shifts 0 and 128. TPlISO_2022_KR pairs ISO
 * 8859-1 with KS X 1001 and gives each component a designation sequence and its own group with a
 * shift byte. The pieces are exposed through protected Get* overrides indexed from 0 to
 * GetCharsetsCount() - 1. Each static constructor fills its tables and then registers the class's
 * MetaClass singleton, whose @new overloads mirror the three constructors.
 */
namespace SBChSCJK
{
	using System;
	
	using SBChSConvBase;
	
	using csKS_X_1001;
	
	public class TPlEUC_KR : TPlCustomEUCCharset
	{
		/// <summary>
		/// Index must be 0 or 1, because any other value makes the fy lookup throw
		/// IndexOutOfRangeException.
		/// </summary>
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result = fy[Index];
			return result;
		}
		
		/// <summary>
		/// Must equal the length of fy and fz, or the per-index getters fail for the missing
		/// entries.
		/// </summary>
		protected internal override int GetCharsetsCount()
		{
			int result = 2;
			return result;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			// Entries are matched to fy by position: 0 for ASCII and 128 for KS X 1001.
			int result = fz[Index];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "euc-kr,euc_kr,euckr,csEUCKR,51949";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Korean";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Korean (EUC)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlEUC_KR() : base()
		{
		}
		
		public TPlEUC_KR(bool NoInit) : base(NoInit)
		{
		}
		
		public TPlEUC_KR(int Shift) : base(Shift)
		{
		}
		
		/// <summary>
		/// Factory and type descriptor for TPlEUC_KR; the shared fInstance is created by the static
		/// constructor below and returned by both Instance and GetMetaClass.
		/// </summary>
		public class MetaClass : TPlCustomEUCCharset.MetaClass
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
					return typeof(TPlEUC_KR);
				}
			}
			
			public override object @new()
			{
				object result = new TPlEUC_KR();
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlEUC_KR(NoInit);
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlEUC_KR(Shift);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		/// <summary>
		/// Component charsets in index order; fz holds each one's shift at the same position, so
		/// both arrays must keep the same order and length.
		/// </summary>
		private static readonly TPlCharset.MetaClass[] fy;
		
		private static readonly int[] fz;
		
		/// <summary>
		/// Tables are assigned before RegisterCharset so they are already filled if registration
		/// consults this class. This runs on first use of TPlEUC_KR itself; touching only the
		/// nested MetaClass does not run it.
		/// </summary>
		static TPlEUC_KR()
		{
			fy = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			fz = new int[] {0, 128};
			SBChSConvBase.__Global.RegisterCharset(TPlEUC_KR.MetaClass.Instance);
		}
	}
	
	
	public class TPlISO_2022_KR : TPlCustomISO_2022Charset
	{
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result = ga[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result = 2;
			return result;
		}
		
		protected internal override byte[] GetCharsetDesignationString(int Index)
		{
			// Index 0 (ISO 8859-1) gets an empty designation, while index 1 (KS X 1001) gets an
			// escape sequence.
			byte[] result = (byte[]) gb[Index];
			return result;
		}
		
		protected internal override int GetCharsetGroup(int Index)
		{
			// Each component is its own group (0 to 0, 1 to 1), which is why GetGroupsCount also
			// returns 2.
			int result = Index;
			return result;
		}
		
		protected internal override int GetGroupsCount()
		{
			int result = 2;
			return result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			// Group 0 gets the byte 0x0F (shift in) and group 1 gets 0x0E (shift out).
			byte[] result = (byte[]) gc[GroupIndex];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "iso-2022-kr,iso-2022_kr,iso_2022_kr,csISO2022KR,50225";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Korean";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Korean (ISO-2022-KR)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlISO_2022_KR() : base()
		{
		}
		
		public TPlISO_2022_KR(bool NoInit) : base(NoInit)
		{
		}
		
		public TPlISO_2022_KR(int Shift) : base(Shift)
		{
		}
		
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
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
					return typeof(TPlISO_2022_KR);
				}
			}
			
			public override object @new()
			{
				object result = new TPlISO_2022_KR();
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlISO_2022_KR(NoInit);
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlISO_2022_KR(Shift);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		/// <summary>
		/// ga, gb and gc are parallel tables indexed by component, and because GetCharsetGroup is
		/// the identity, gc is also indexed by group; reordering one needs the same reordering in
		/// the others.
		/// </summary>
		private static readonly TPlCharset.MetaClass[] ga;
		
		private static readonly SBConstants.TBufferTypeConst[] gb;
		
		private static readonly SBConstants.TBufferTypeConst[] gc;
		
		static TPlISO_2022_KR()
		{
			ga = new TPlCharset.MetaClass[] {SBChSConvBase.TPlISO_8859_1.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			gb = new SBConstants.TBufferTypeConst[] {(SBConstants.TBufferTypeConst) "", (SBConstants.TBufferTypeConst) "\x1b$)C"};
			gc = new SBConstants.TBufferTypeConst[] {(SBConstants.TBufferTypeConst) '\x0F', (SBConstants.TBufferTypeConst) '\x0E'};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_KR.MetaClass.Instance);
		}
	}
}
