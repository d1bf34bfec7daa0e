/*
 * Defines charset converters for Japanese ISO-2022 variants, GBK, HZ-GB-2312 and GB 18030. Each
 * class registers a singleton MetaClass with SBChSConvBase.__Global.RegisterCharset from its
 * static constructor, and that MetaClass can build instances with no argument, a NoInit flag or a
 * Shift. The ISO-2022, GBK and GB 18030 classes are table-driven: parallel static arrays give, per
 * index, the sub-charset class, its shift and, for ISO-2022, the escape bytes that select it, all
 * exposed through the Get* overrides. TPlHZ_GB_2312 instead keeps a per-instance active
 * sub-charset, which its encode and decode methods toggle on '~{' and '~}' escapes.
 * TPlGB_18030Code converts four-byte sequences arithmetically and maps BMP code points through
 * paired range tables held in the shared __Global.GB_18030_Raw_Ranges and GB_18030_Uni_Ranges
 * arrays.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SBChSCJK
{
	/// <summary>
	/// Six-entry ISO-2022 charset: entry i of er, et and eu gives the sub-charset class, shift and
	/// escape bytes for index i, and because GetCharsetGroup is the identity, each entry forms its
	/// own group.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlISO_2022_JP_1 : TPlCustomISO_2022Charset
	{
		/// <summary>
		/// Sub-charset classes for indices 0..5; the JIS_0201 and JIS_0208 classes each appear
		/// twice, so two different escape sequences select the same class.
		/// </summary>
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] er;
		/// <summary>
		/// Shift per index, returned by GetCharsetShift; only index 1 is nonzero (-128), so indices
		/// 1 and 2 share the JIS_0201 class but differ in shift.
		/// </summary>
		private static readonly int[] et;
		/// <summary>
		/// Escape sequences, each starting with ESC (0x1B), returned by GetGroupShiftString;
		/// position i pairs with er[i] and et[i], so reordering one array means reordering all
		/// three.
		/// </summary>
		private static readonly SBConstants.TBufferTypeConst[] eu;
		static TPlISO_2022_JP_1()
		{
			// Each entry is the registered singleton of its class, not a new instance.
			er = new SBChSConvBase.TPlCharset.MetaClass[] { SBChSConvBase.TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance };
			et = new int[6] { 0, -128, 0, 0, 0, 0 };
			eu = new SBConstants.TBufferTypeConst[6] { (SBConstants.TBufferTypeConst)"\x1b(B", (SBConstants.TBufferTypeConst)"\x1b(I", (SBConstants.TBufferTypeConst)"\x1b(J", (SBConstants.TBufferTypeConst)"\x1b$B", (SBConstants.TBufferTypeConst)"\x1b$@", (SBConstants.TBufferTypeConst)"\x1b$(D" };
			// Registration runs last, after all three tables are filled.
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		/// <summary>
		/// Index must lie in 0..5; a larger value throws IndexOutOfRangeException from the array
		/// access, as in the other per-index getters.
		/// </summary>
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
            SBChSConvBase.TPlCharset.MetaClass fResult = er[Index];
			return fResult;
		}
		protected internal override int GetCharsetShift(int Index)
		{
            int fResult = et[Index];
			return fResult;
		}
		/// <summary>
		/// Must equal the length of er, et and eu; GetGroupsCount must match it because groups map
		/// one-to-one onto charsets.
		/// </summary>
		protected internal override int GetCharsetsCount()
		{
			int fResult = 6;
			return fResult;
		}
		/// <summary>
		/// Identity mapping: charset i belongs to group i, so group i's shift string is eu[i].
		/// </summary>
		protected internal override int GetCharsetGroup(int Index)
		{
			int fResult = Index;
			return fResult;
		}
		protected internal override int GetGroupsCount()
		{
			int fResult = 6;
			return fResult;
		}
		/// <summary>
		/// Converts the stored constant to a raw byte array through TBufferTypeConst's explicit
		/// conversion.
		/// </summary>
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
            byte[] fResult = (byte[]) eu[GroupIndex];
			return fResult;
		}
        protected internal override string GetAliases()
        {
            // Comma-separated alias names reported for this charset.
            string fResult = "iso-2022-jp-1,csISO2022JP_1";
            return fResult;
        }
		public override string GetCategory()
		{
			string fResult = "Japanese";
			return fResult;
		}
		public override string GetDescription()
		{
			string fResult = "Japanese (ISO-2022-JP-1)";
			return fResult;
		}
		/// <summary>
		/// Returns the same singleton that the static constructor registered.
		/// </summary>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
            return MetaClass.fInstance;
        }
		public TPlISO_2022_JP_1()
		{
		}
		public TPlISO_2022_JP_1(bool NoInit) : base(NoInit)
		{
		}
		public TPlISO_2022_JP_1(int Shift) : base(Shift)
		{
		}
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public MetaClass()
			{
			}
			public static MetaClass Instance
			{
				get
				{
                    return fInstance;
				}
			}
			/// <summary>
			/// Reports the concrete type that this meta class creates.
			/// </summary>
			public override Type ActualType
			{
				get
				{
					return typeof(TPlISO_2022_JP_1);
				}
			}
			public override object @new()
			{
				return new TPlISO_2022_JP_1();
			}
			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP_1(NoInit);
			}
			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP_1(Shift);
			}
		}
	}

	/// <summary>
	/// Same layout as TPlISO_2022_JP_1 with eight entries: indices 6 and 7 add the GB_2312 and
	/// KS_X_1001 classes, each with its own escape sequence and shift 0.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlISO_2022_JP_2 : TPlCustomISO_2022Charset
	{
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] ev;
		private static readonly int[] ew;
		private static readonly SBConstants.TBufferTypeConst[] ex;
		static TPlISO_2022_JP_2()
		{
			ev = new SBChSConvBase.TPlCharset.MetaClass[8] { SBChSConvBase.TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance };
			// As in the JP-1 table, only index 1 carries the -128 shift.
			ew = new int[8] { 0, -128, 0, 0, 0, 0, 0, 0 };
			// Positions 0..5 repeat the JP-1 sequences in the same order; ev, ew and ex must stay
			// aligned.
			ex = new SBConstants.TBufferTypeConst[8] { (SBConstants.TBufferTypeConst)"\x1b(B", (SBConstants.TBufferTypeConst)"\x1b(I", (SBConstants.TBufferTypeConst)"\x1b(J", (SBConstants.TBufferTypeConst)"\x1b$B", (SBConstants.TBufferTypeConst)"\x1b$@", (SBConstants.TBufferTypeConst)"\x1b$(D", (SBConstants.TBufferTypeConst)"\x1b$A", (SBConstants.TBufferTypeConst)"\x1b$(C" };
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
            SBChSConvBase.TPlCharset.MetaClass fResult = ev[Index];
			return fResult;
		}
		protected internal override int GetCharsetShift(int Index)
		{
            int fResult = ew[Index];
			return fResult;
		}
		protected internal override int GetCharsetsCount()
		{
			// Must equal the length of ev, ew and ex.
			int fResult = 8;
			return fResult;
		}
		protected internal override int GetCharsetGroup(int Index)
		{
			int fResult = Index;
			return fResult;
		}
		protected internal override int GetGroupsCount()
		{
			int fResult = 8;
			return fResult;
		}
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
            byte[] fResult = (byte[]) ex[GroupIndex];
			return fResult;
		}
        protected internal override string GetAliases()
        {
            string fResult = "iso-2022-jp-2,csISO2022JP_2";
            return fResult;
        }
		public override string GetCategory()
		{
			string fResult = "Japanese";
			return fResult;
		}
		public override string GetDescription()
		{
			string fResult = "Japanese (ISO-2022-JP-2)";
			return fResult;
		}
        public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
		public TPlISO_2022_JP_2()
		{
		}
		public TPlISO_2022_JP_2(bool NoInit) : base(NoInit)
		{
		}
		public TPlISO_2022_JP_2(int Shift) : base(Shift)
		{
		}
		/// <summary>
		/// Singleton factory for TPlISO_2022_JP_2, built the same way as the JP-1 meta class.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public MetaClass()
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
					return typeof(TPlISO_2022_JP_2);
				}
			}
			public override object @new()
			{
				return new TPlISO_2022_JP_2();
			}
			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP_2(NoInit);
			}
			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP_2(Shift);
			}
		}
	}

	/// <summary>
	/// Mixed charset of three sub-charsets with no escape sequences: ASCII, the GBK data class, and
	/// GB_2312 with shift 128.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlGBK : SBChSConvBase.TPlMixedCharset
	{
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] ey;
		private static readonly int[] ez;
		static TPlGBK()
		{
			ey = new SBChSConvBase.TPlCharset.MetaClass[3] { SBChSConvBase.TPlASCII.MetaClass.Instance, csGBK.TPlGBKData.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance };
			// Only the GB_2312 entry is shifted, by 128; the other two use 0.
			ez = new int[3] { 0, 0, 128 };
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
            SBChSConvBase.TPlCharset.MetaClass fResult = ey[Index];
			return fResult;
		}
		protected internal override int GetCharsetsCount()
		{
			int fResult = 3;
			return fResult;
		}
		protected internal override int GetCharsetShift(int Index)
		{
            int fResult = ez[Index];
			return fResult;
		}
        protected internal override string GetAliases()
        {
            // Besides gbk, the list includes GB2312 and code page 936 names.
            string fResult = "gbk,gb2312,chinese,cn-gb,csgb2312,csgb231280,csiso58,gb231280,gb_2312-80,gb2312-80,iso-ir-58,csISO58GB231280,CP936,936,MS936,windows-936";
            return fResult;
        }
		public override string GetCategory()
		{
			string fResult = "Chinese";
			return fResult;
		}
		public override string GetDescription()
		{
			string fResult = "Chinese Simplified (GBK/GB2312)";
			return fResult;
		}
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
            return MetaClass.fInstance;
        }
		public TPlGBK()
		{
		}
		public TPlGBK(int Shift) : base(Shift)
		{
		}
		public TPlGBK(bool NoInit) : base(NoInit)
		{
		}
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public MetaClass()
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
					return typeof(TPlGBK);
				}
			}
			public override object @new()
			{
				return new TPlGBK();
			}
			public override object @new(int Shift)
			{
				return new TPlGBK(Shift);
			}
			public override object @new(bool NoInit)
			{
				return new TPlGBK(NoInit);
			}
		}
	}

	/// <summary>
	/// HZ-style charset: text runs in FCharsets[0] until '~{' switches to FCharsets[1], and '~}'
	/// switches back; '~~' stands for a literal '~'.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlHZ_GB_2312 : SBChSConvBase.TPlMixedCharset
	{
		/// <summary>
		/// Sub-charset currently in effect; encoding and decoding share it, so interleaving the two
		/// on one instance lets a mode switch in one direction affect the other.
		/// </summary>
		protected internal SBChSConvBase.TPlCharset FActive;
		private static readonly byte[] fa;
		private static readonly byte[] fb;
		private static readonly byte[] fc;
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] fd;
		static TPlHZ_GB_2312()
		{
            // '~{' (126, 123), written before switching to FCharsets[1].
            fa = new byte[] { 126, 123 };
			// '~}' (126, 125), written before switching back to FCharsets[0].
			fb = new byte[] { 126, 125 };
            // '~~', written in place of a literal '~' while FCharsets[0] is active, so the decoder
            // does not read it as an escape.
            fc = new byte[] { 126, 126 };
			// Two sub-charsets and no shift table; GetCharsetShift is not overridden here.
			fd = new SBChSConvBase.TPlCharset.MetaClass[2] { SBChSConvBase.TPlASCII.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance };
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
            SBChSConvBase.TPlCharset.MetaClass fResult = fd[Index];
			return fResult;
		}
		protected internal override int GetCharsetsCount()
		{
			int fResult = 2;
			return fResult;
		}
		protected internal override string GetAliases()
		{
            string fResult = "hz-gb-2312,hz-gb_2312,hz_gb_2312,hz,52936";
            return fResult;
		}
		/// <summary>
		/// Only this constructor sets FActive, starting in FCharsets[0]; the NoInit and Shift
		/// constructors leave it at its default.
		/// </summary>
		public TPlHZ_GB_2312()
		{
			FActive = FCharsets[0];
		}
		public TPlHZ_GB_2312(bool NoInit) : base(NoInit)
		{
		}
		public TPlHZ_GB_2312(int Shift) : base(Shift)
		{
		}
		public override string GetCategory()
		{
			string fResult = "Chinese";
			return fResult;
		}
		public override string GetDescription()
		{
			string fResult = "Chinese Simplified (HZ-GB2312)";
			return fResult;
		}
        /// <summary>
        /// When the active sub-charset cannot encode Char, the method flips to the other one and
        /// writes the matching switch sequence first, without checking that the other can encode
        /// it. Example: from FCharsets[0], a character only FCharsets[1] handles yields '~{' and
        /// then its bytes; the next character FCharsets[1] rejects yields '~}' first. The result
        /// sums what each WriteString call and the sub-charset conversion return.
        /// </summary>
        public override int ConvertFromUCS(uint Char)
        {
            int fResult = 0;
            if (!FActive.CanConvert(Char))
            {
                if (FActive == FCharsets[0])
                {
                    FActive = FCharsets[1];
                    fResult += (int)WriteString(fa);
                }
                else
                {
                    FActive = FCharsets[0];
                    fResult += (int)WriteString(fb);
                }
            }
            // A '~' in FCharsets[0] mode becomes '~~' instead of going to the sub-charset, since a
            // single '~' would start an escape when decoded.
            if (Char == 126 && FActive == FCharsets[0])
            {
                fResult += (int)WriteString(fc);
            }
            else
            {
                fResult += FActive.ConvertFromUCS(Char);
            }
            return fResult;
        }

        /// <summary>
        /// Reads one byte. A '~' followed by CR, LF, '~', '{' or '}' is an escape handled here and
        /// returns 2: '~~' yields 126, the others yield Char 65535, and '{' and '}' also set
        /// FActive. Any other byte is handed to FActive. A failed first read returns 0 with Char
        /// 65533.
        /// </summary>
        public override int ConvertToUCS(Stream Stream, out uint Char)
        {
            TPlHZ_GB_2312 _this = this;
            bool _success = false;
            Char = 65533;
            byte B, NextB;
            int fResult = 0;
            B = _this.Buffer.GetByte(Stream, ref _success);
            if (_success)
            {
                if (B == 126)
                {
                    NextB = _this.Buffer.GetByte(Stream, ref _success);
                    if (_success)
                    {
                        if (NextB == 13 || NextB == 10 || NextB == 126 || NextB == 123 || NextB == 125)
                        {
                            fResult = 2;
                            Char = 65535;
                            switch (NextB)
                            {
                                case 13:
                                    // After '~' CR, a following LF is consumed as well; any other
                                    // byte is returned to Buffer.
                                    NextB = _this.Buffer.GetByte(Stream, ref _success);
                                    if (_success && NextB != 10)
                                    {
                                        _this.Buffer.ReturnByte();
                                    }
                                    break;
                                case 126:
                                    Char = 126;
                                    break;
                                case 123:
                                    _this.FActive = _this.FCharsets[1];
                                    break;
                                case 125:
                                    _this.FActive = _this.FCharsets[0];
                                    break;
                            }
                        }
                        else
                        {
                            // Not an escape: the byte after '~' is returned to Buffer, and because
                            // fResult is still 0, the block below returns a byte again before
                            // FActive decodes.
                            _this.Buffer.ReturnByte();
                        }
                    }
                }
                // fResult 0 means no escape was consumed, so the lead byte is returned to Buffer
                // and FActive reads the whole character itself.
                if (fResult == 0)
                {
                    _this.Buffer.ReturnByte();
                    fResult = _this.FActive.ConvertToUCS(Stream, out Char);
                }
            }
            return fResult;
        }

        /// <summary>
        /// Buffer form of ConvertToUCS with the same escapes; it returns the number of bytes
        /// consumed at Offset and moves no stream. Count 0 returns 0 with Char 65533, and a lone
        /// '~' as the only byte (Count 1) goes to FActive. Example: '~', CR, LF returns 3 with Char
        /// 65535; '~', '{' returns 2 and switches FActive to FCharsets[1].
        /// </summary>
        public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            byte B, NextB;
            int fResult;
            Char = 65533;
            if (Count > 0)
            {
                fResult = 0;
                B = Buffer[Offset];
                if (B == 126 && Count > 1)
                {
                    NextB = Buffer[Offset + 1];
                    if (NextB == 13 || NextB == 10 || NextB == 126 || NextB == 123 || NextB == 125)
                    {
                        fResult = 2;
                        Char = 65535;
                        switch (NextB)
                        {
                            case 13:
                                // '~' CR as the last two bytes of a non-final chunk returns 0, so
                                // the caller can supply more data and learn whether LF follows; in
                                // the final chunk it counts as 2.
                                if (Count > 2)
                                {
                                    NextB = Buffer[Offset + 2];
                                    if (NextB == 10)
                                    {
                                        fResult++;
                                    }
                                }
                                else if (!IsLastChunk)
                                {
                                    Char = 65533;
                                    fResult = 0;
                                }
                                break;
                            case 126:
                                Char = 126;
                                break;
                            case 123:
                                FActive = FCharsets[1];
                                break;
                            case 125:
                                FActive = FCharsets[0];
                                break;
                        }
                    }
                }
                if (fResult == 0)
                {
                    // Non-escape bytes go to FActive with the same window, and FActive decides how
                    // many bytes to take.
                    fResult = FActive.ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
                }
            }
            else
            {
                Char = 65533;
                fResult = 0;
            }
            return fResult;
        }

        public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public new class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
        {
            internal static readonly MetaClass fInstance;
            static MetaClass()
            {
				fInstance = new MetaClass();
            }
            public MetaClass()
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
					return typeof(TPlHZ_GB_2312);
				}
			}
			public override object @new()
			{
				return new TPlHZ_GB_2312();
			}
			public override object @new(bool NoInit)
			{
				return new TPlHZ_GB_2312(NoInit);
			}
			public override object @new(int Shift)
			{
				return new TPlHZ_GB_2312(Shift);
			}
        }
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class TPlGB_18030Code : SBChSConvBase.TPlCharset
	{
		/// <summary>
		/// Binary search over Regions, read as sorted inclusive pairs [lo0, hi0, lo1, hi1, ...]; it
		/// returns the index of the lo of the pair containing Value, or -1. Values outside
		/// Regions[0]..last element are rejected up front. Example with {10,20,30,40}: Value 35
		/// passes pair 0 (20 &lt; 35), then finds 30 &lt;= 35 &lt;= 40 and returns 2; Value 25 ends
		/// with A &gt; B and returns -1.
		/// </summary>
		private int GetRegion(int Value, ushort[] Regions)
		{
			int fResult;
			int A, B, c, d;
			if (Value >= Regions[0] && Value <= Regions[(Regions != null ? ((Array)Regions).Length : 0) - 1])
			{
				A = 0;
				// B is the index of the last pair: for four elements, (4-1)/2 = 1.
				B = ((Regions != null ? ((Array)Regions).Length : 0) - 1) / 2;
				while (A <= B)
				{
					c = (A + B) / 2;
					// d indexes the pair's upper bound; comparing against upper bounds finds the
					// first pair whose hi is at least Value, and its lo is then checked.
					d = (c * 2) + 1;
					if (Regions[d] < Value)
					{
						A = c + 1;
					}
					else
					{
						B = c - 1;
						if (Regions[d - 1] <= Value && Value <= Regions[d])
						{
							d--;
							return d;
						}
					}
				}
			}
			d = -1;
			return d;
		}
        /// <summary>
        /// Static forwarder to the meta class, whose override returns true.
        /// </summary>
        protected internal static bool AllowSerializationData()
		{
			return MetaClass.fInstance.AllowSerializationData();
		}
		/// <summary>
		/// Empties both shared range tables; they are static, so this affects every TPlGB_18030Code
		/// instance. It returns early when the raw table is already empty.
		/// </summary>
		protected internal override void FinalizeCharset()
		{
			if ((__Global.GB_18030_Raw_Ranges != null ? ((Array)__Global.GB_18030_Raw_Ranges).Length : 0) == 0)
			{
				return;
			}
			var fa = 0;
			SBUtils.__Global.SetLength(ref __Global.GB_18030_Raw_Ranges, fa);
			var fb = 0;
			SBUtils.__Global.SetLength(ref __Global.GB_18030_Uni_Ranges, fb);
		}
		/// <summary>
		/// This constructor calls LoadResources(false); the NoInit constructor calls
		/// LoadResources(true) only when NoInit is false, and the Shift constructor calls neither.
		/// </summary>
		public TPlGB_18030Code()
		{
			TPlGB_18030Code _this = this;
			_this.LoadResources(false);
		}
		public TPlGB_18030Code(bool NoInit) : base(NoInit)
		{
			TPlGB_18030Code _this = this;
			if (!NoInit)
			{
				_this.LoadResources(true);
			}
		}
		public TPlGB_18030Code(int Shift) : base(Shift)
		{
		}
		/// <summary>
		/// Accepts every code point from 0x10000 up to below 1114112 (0x110000), and BMP code
		/// points only when they lie in a GB_18030_Uni_Ranges pair.
		/// </summary>
		public override bool CanConvert(uint Char)
		{
			TPlGB_18030Code _this = this;
			bool fResult = Char < 1114112 && ((Char >= 65536) || (_this.GetRegion((int)Char, __Global.GB_18030_Uni_Ranges) >= 0));
			return fResult;
		}
		/// <summary>
		/// Puts a four-byte sequence into Buffer and returns 4, or returns -1 for code points from
		/// 0x110000 up and for BMP points outside the range tables. A BMP point moves from its Uni
		/// range to the Raw range at the same index, keeping its offset, with lead base 129. A
		/// supplementary point is reduced by 65536 and uses lead base 144.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			TPlGB_18030Code _this = this;
			int i, Leading, fResult;
			byte[] Buf = new byte[4];
			if (Char < 1114112)
			{
				if (Char < 65536)
				{
					i = _this.GetRegion((int)Char, __Global.GB_18030_Uni_Ranges);
					if (i >= 0)
					{
						// The offset within the Uni pair carries over to the Raw pair at the same
						// index i, so both tables must stay aligned pair by pair.
						Char = Char - __Global.GB_18030_Uni_Ranges[i] + __Global.GB_18030_Raw_Ranges[i];
						Leading = 129;
					}
					else
					{
						fResult = -1;
						return fResult;
					}
				}
				else
				{
					Char = Char - 65536;
					Leading = 144;
				}
				// Bytes 3..1 take successive remainders by GB_18030_Ranges[i], added to
				// GB_18030_Bases[i]; the quotient left for byte 0 is added to Leading. Example:
				// U+10000 becomes index 0, so bytes 3..1 equal their bases and byte 0 is 144.
				for (i = 3; i >= 1; i--)
				{
					Buf[i] = (byte)(__Global.GB_18030_Bases[i] + (Char % __Global.GB_18030_Ranges[i]));
					Char = (uint)(Char / (uint)__Global.GB_18030_Ranges[i]);
				}
				Buf[0] = (byte)(Leading + (int)Char);
				fResult = 4;
				_this.Buffer.Put(Buf, 0, fResult);
			}
			else
			{
				fResult = -1;
			}
			return fResult;
		}

        /// <summary>
        /// Reads exactly four bytes, subtracts each byte's base and checks it against its range,
        /// then rebuilds the linear index with radices 10, 126 and 10. Returns 4 for well-formed
        /// bytes, even when the index maps to no code point (Char 65533), and 0 otherwise.
        /// </summary>
        public override int ConvertToUCS(Stream Stream, out uint Char)
        {
            TPlGB_18030Code _this = this;
            int i;
            bool _success = false;
            bool chosbeyondBMP;
            int[] b;
            int fResult = 0;
            Char = 65533;
            b = new int[4];
            while (fResult < 4)
            {
                b[fResult] = _this.Buffer.GetByte(Stream, ref _success);
                if (!_success)
                {
                    break;
                }
                fResult++;
            }
            if (_success)
            {
                i = 0;
                _success = true;
                while (i < 4 && _success)
                {
                    b[i] = b[i] - __Global.GB_18030_Bases[i];
                    _success = b[i] >= 0 && (b[i] < __Global.GB_18030_Ranges[i]);
                    i++;
                }
                if (_success)
                {
                    chosbeyondBMP = false;
                    // After base subtraction, a lead of 15 or more goes past the BMP once 15 is
                    // subtracted, 0..4 goes through the range tables, and 5..14 is rejected.
                    if (b[0] >= 15)
                    {
                        b[0] = b[0] - 15;
                    }
                    else if (b[0] > 4)
                    {
                        _success = false;
                    }
                    else
                    {
                        chosbeyondBMP = true;
                    }
                    if (_success)
                    {
                        // Example: digits [0,0,0,1] give index 1; [0,1,0,0] give 1 * 126 * 10 =
                        // 1260.
                        Char = (uint)((((((b[0] * 10) + b[1]) * 126) + b[2]) * 10) + b[3]);
                        if (chosbeyondBMP)
                        {
                            i = _this.GetRegion((int)Char, __Global.GB_18030_Raw_Ranges);
                            if (i >= 0)
                            {
                                Char = Char - __Global.GB_18030_Raw_Ranges[i] + __Global.GB_18030_Uni_Ranges[i];
                            }
                            else
                            {
                                Char = 65533;
                            }
                        }
                        else if (Char < 1048576)
                        {
                            Char = Char + 65536;
                        }
                        else
                        {
                            Char = 65533;
                        }
                    }
                }
            }
            // On failure every byte read is pushed back (a read that failed consumed nothing),
            // so the caller can retry with another charset.
            if (!_success)
            {
                while (fResult > 0)
                {
                    _this.Buffer.ReturnByte();
                    if (fResult > 0)
                    {
                        fResult--;
                    }
                    else
                    {
                        break;
                    }
                }
                Char = 65533;
            }
            return fResult;
        }

        /// <summary>
        /// Buffer form of ConvertToUCS with the same checks and arithmetic. It returns 0 when Count
        /// is below 4, whatever IsLastChunk says, or when the bytes are not a valid four-byte
        /// sequence; otherwise it returns 4.
        /// </summary>
        public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            TPlGB_18030Code _this = this;
            int i;
            bool ok, chosbeyondBMP;
            int[] b;
            int fResult;
            Char = 65533;
            if (Count > 3)
            {
                fResult = 4;
                b = new int[4];
                b[0] = Buffer[Offset];
                b[1] = Buffer[Offset + 1];
                b[2] = Buffer[Offset + 2];
                b[3] = Buffer[Offset + 3];
                i = 0;
                ok = true;
                while (i < 4 && ok)
                {
                    b[i] = b[i] - __Global.GB_18030_Bases[i];
                    ok = b[i] >= 0 && (b[i] < __Global.GB_18030_Ranges[i]);
                    i++;
                }
                if (ok)
                {
                    chosbeyondBMP = false;
                    if (b[0] >= 15)
                    {
                        b[0] = b[0] - 15;
                    }
                    else if (b[0] > 4)
                    {
                        ok = false;
                    }
                    else
                    {
                        chosbeyondBMP = true;
                    }
                    if (ok)
                    {
                        Char = (uint)((((((b[0] * 10) + b[1]) * 126) + b[2]) * 10) + b[3]);
                        if (chosbeyondBMP)
                        {
                            i = _this.GetRegion((int)Char, __Global.GB_18030_Raw_Ranges);
                            if (i >= 0)
                            {
                                Char = Char - __Global.GB_18030_Raw_Ranges[i] + __Global.GB_18030_Uni_Ranges[i];
                            }
                            else
                            {
                                Char = 65533;
                            }
                        }
                        else if (Char < 1048576)
                        {
                            Char = Char + 65536;
                        }
                        else
                        {
                            Char = 65533;
                        }
                    }
                }
                if (!ok)
                {
                    Char = 65533;
                    fResult = 0;
                }
            }
            else
            {
                Char = 65533;
                fResult = 0;
            }
            return fResult;
        }
        public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
        {
			return MetaClass.fInstance;
        }
		/// <summary>
		/// Singleton factory for TPlGB_18030Code; unlike the others, it also overrides
		/// AllowSerializationData.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : SBChSConvBase.TPlCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
			    fInstance = new MetaClass();
			}
			public MetaClass()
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
					return typeof(TPlGB_18030Code);
				}
			}
            protected internal override bool AllowSerializationData()
			{
				// Always true; the static AllowSerializationData of TPlGB_18030Code reads this
				// value.
				bool fResult = true;
				return fResult;
			}
			public override object @new()
			{
				return new TPlGB_18030Code();
			}
			public override object @new(bool NoInit)
			{
				return new TPlGB_18030Code(NoInit);
			}
			public override object @new(int Shift)
			{
				return new TPlGB_18030Code(Shift);
			}
		}
	}

	/// <summary>
	/// Mixed charset of five sub-charsets: ASCII, GB 18030 data, GBK data, GB_2312 with shift 128,
	/// and the algorithmic four-byte TPlGB_18030Code last.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlGB_18030 : SBChSConvBase.TPlMixedCharset
	{
		private static readonly SBChSConvBase.TPlCharset.MetaClass[] fe;
		private static readonly int[] ff;
		static TPlGB_18030()
		{
			fe = new SBChSConvBase.TPlCharset.MetaClass[5] { SBChSConvBase.TPlASCII.MetaClass.Instance, csGB_18030.TPlGB_18030Data.MetaClass.Instance, csGBK.TPlGBKData.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, TPlGB_18030Code.MetaClass.Instance };
			// Shift 128 applies to index 3 only, as for TPlGBK's GB_2312 entry.
			ff = new int[5] { 0, 0, 0, 128, 0 };
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
            SBChSConvBase.TPlCharset.MetaClass fResult = fe[Index];
			return fResult;
		}
		protected internal override int GetCharsetsCount()
		{
			// Must equal the length of fe and ff.
			int fResult = 5;
			return fResult;
		}
		protected internal override int GetCharsetShift(int Index)
		{
            int fResult = ff[Index];
			return fResult;
		}
        protected internal override string GetAliases()
        {
            string fResult = "gb18030";
            return fResult;
        }
		public override string GetCategory()
		{
			string fResult = "Chinese";
			return fResult;
		}
		public override string GetDescription()
		{
			string fResult = "Chinese Simplified (GB-18030)";
			return fResult;
		}
        public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
        {
			return MetaClass.fInstance;
        }
		public TPlGB_18030()
		{
		}
		public TPlGB_18030(int Shift) : base(Shift)
		{
		}
		public TPlGB_18030(bool NoInit) : base(NoInit)
		{
		}
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
			    fInstance = new MetaClass();
			}
			public MetaClass()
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
					return typeof(TPlGB_18030);
				}
			}
			public override object @new()
			{
				return new TPlGB_18030();
			}
			public override object @new(int Shift)
			{
				return new TPlGB_18030(Shift);
			}
			public override object @new(bool NoInit)
			{
				return new TPlGB_18030(NoInit);
			}
		}
	}
}
