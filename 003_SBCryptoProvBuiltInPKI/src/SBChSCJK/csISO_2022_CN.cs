/*
 * Defines several Chinese and Korean multi-byte charsets for the converter base classes. The two
 * ISO-2022 classes describe their encoding only through parallel tables: the sub-charsets, their
 * designation escapes, the shift group each one belongs to, and each group's locking and single
 * shift sequences. The mixed and EUC classes list component charsets with per-index shifts, and
 * TPlEUC_TW nests the TPlCNS_11643 mixed charset inside itself. TPlCNS_11643 is the only class
 * that overrides conversion, prefixing each character with a plane selector byte. Every class has
 * a nested MetaClass singleton whose ActualType and @new overloads let generic code create
 * instances, and most static constructors register that singleton in the global charset registry.
 */
using System;
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBConstants;
namespace SBChSCJK
{
/// <summary>
/// ISO-2022-CN as four sub-charsets; the base class builds its encoder and decoder by calling the
/// Get* overrides below, so the tables are the whole definition.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlISO_2022_CN : TPlCustomISO_2022Charset 
{
    /// <summary>
    /// Position i here, in DesignationStrings and in CharsetGroups all refer to the same charset,
    /// so reordering one table means reordering all three.
    /// </summary>
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] {
        TPlASCII.MetaClass.Instance,
        csGB_2312.TPlGB_2312.MetaClass.Instance,
        csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance,
        csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance
        };

    /// <summary>
    /// Index 0 (ASCII) has no escape because it is the starting state. The other escapes follow ISO
    /// 2022: ')' designates into G1 and '*' into G2, so GB 2312 and CNS plane 1 compete for G1.
    /// </summary>
    private static readonly TBufferTypeConst[] DesignationStrings = new TBufferTypeConst[] {
        "",
        "\x1b" + "$)A",
        "\x1b" + "$)G",
        "\x1b" + "$*H"
        };

    /// <summary>
    /// Maps a charset index to a shift group: ASCII is group 0, GB 2312 and CNS plane 1 are group
    /// 1, and CNS plane 2 is group 2. For example, index 2 gives group 1, whose shift string is SO.
    /// </summary>
    private static readonly int[] CharsetGroups = new int[] { 0, 1, 1, 2 };

    /// <summary>
    /// Indexed by group, not by charset: group 0 uses SI (0x0F) and group 1 uses SO (0x0E). Group 2
    /// has no locking shift and is reached only through its single shift.
    /// </summary>
    private static readonly TBufferTypeConst[] GroupShiftStrings = new TBufferTypeConst[] { '\xf', '\xe', "" };

    /// <summary>
    /// Only group 2 has a single shift (ESC N, SS2), which applies to one following character
    /// instead of switching state.
    /// </summary>
    private static readonly TBufferTypeConst[] GroupSingleShiftStrings = new TBufferTypeConst[] { "", "", "\x1b" + "N" };

    /// <summary>
    /// The table is indexed without a range check, so an Index outside 0..3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    /// <summary>
    /// Must equal the length of Charsets and DesignationStrings; a larger value would make the base
    /// class index past the tables.
    /// </summary>
    protected internal override int GetCharsetsCount()
    {
        int result = 4;

        return result;
    }

    /// <summary>
    /// The cast uses the conversion that TBufferTypeConst provides. Index 0 yields the empty
    /// sequence.
    /// </summary>
    protected internal override byte[] GetCharsetDesignationString(int Index)
    {
        byte[] result = (byte[])(DesignationStrings[Index]);

        return result;
    }

    protected internal override int GetCharsetGroup(int Index)
    {
        int result = CharsetGroups[Index];

        return result;
    }

    /// <summary>
    /// Must equal the length of GroupShiftStrings and GroupSingleShiftStrings, and must exceed
    /// every value in CharsetGroups.
    /// </summary>
    protected internal override int GetGroupsCount()
    {
        int result = 3;

        return result;
    }

    protected internal override byte[] GetGroupShiftString(int GroupIndex)
    {
        byte[] result = (byte[])(GroupShiftStrings[GroupIndex]);

        return result;
    }

    protected internal override byte[] GetGroupSingleShiftString(int GroupIndex)
    {
        byte[] result = (byte[])(GroupSingleShiftStrings[GroupIndex]);

        return result;
    }

    /// <summary>
    /// Registry lookup name; this class has a single alias.
    /// </summary>
    protected internal override string GetAliases()
    {
        string result = "iso-2022-cn";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Chinese";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Chinese Simplified (ISO-2022-CN)";

        return result;
    }

    /// <summary>
    /// Singleton factory that lets the registry and generic code create this charset without naming
    /// the concrete class.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlCustomISO_2022Charset.MetaClass
    {
        /// <summary>
        /// Created during type initialisation. Instance and GetMetaClass both return this object,
        /// so comparisons by reference hold.
        /// </summary>
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        /// <summary>
        /// Hides the base Instance so callers get the typed singleton.
        /// </summary>
        public static new MetaClass Instance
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
                return typeof(TPlISO_2022_CN);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlISO_2022_CN();
        }

        public override object @new(bool NoInit)
        {
            return new TPlISO_2022_CN(NoInit);
        }

        public override object @new(int Shift)
        {
            return new TPlISO_2022_CN(Shift);
        }
    }

    /// <summary>
    /// Returns the same object as MetaClass.Instance.
    /// </summary>
    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    /// <summary>
    /// All three constructors pass their argument straight to the base class.
    /// </summary>
    public TPlISO_2022_CN() : base()
    {
    }

    public TPlISO_2022_CN(bool NoInit) : base(NoInit)
    {
    }

    public TPlISO_2022_CN(int Shift) : base(Shift)
    {
    }

    /// <summary>
    /// Registration happens only when this outer type is initialised. Touching only the nested
    /// MetaClass.Instance runs MetaClass's initialisation, not this constructor.
    /// </summary>
    static TPlISO_2022_CN()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// The extended variant adds CNS planes 3–7, which are designated into G3 ('+') and reached through
/// SS3. The first four table entries match TPlISO_2022_CN.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlISO_2022_CN_EXT : TPlCustomISO_2022Charset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] {
        TPlASCII.MetaClass.Instance,
        csGB_2312.TPlGB_2312.MetaClass.Instance,
        csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance,
        csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance,
        csCNS_11643_3.TPlCNS_11643_3.MetaClass.Instance,
        csCNS_11643_4.TPlCNS_11643_4.MetaClass.Instance,
        csCNS_11643_5.TPlCNS_11643_5.MetaClass.Instance,
        csCNS_11643_6.TPlCNS_11643_6.MetaClass.Instance,
        csCNS_11643_7.TPlCNS_11643_7.MetaClass.Instance
        };

    private static readonly TBufferTypeConst[] DesignationStrings = new TBufferTypeConst[] {
        "",
        "\x1b" + "$)A",
        "\x1b" + "$)G",
        "\x1b" + "$*H",
        "\x1b" + "$+I",
        "\x1b" + "$+J",
        "\x1b" + "$+K",
        "\x1b" + "$+L",
        "\x1b" + "$+M"
        };

    /// <summary>
    /// CNS planes 3–7 (indexes 4–8) all share group 3. For example, index 6 gives group 3, so each
    /// of its characters is preceded by ESC O after the plane has been designated.
    /// </summary>
    private static readonly int[] CharsetGroups = new int[] { 0, 1, 1, 2, 3, 3, 3, 3, 3 };

    /// <summary>
    /// Groups 2 and 3 have no locking shift; they are used only through the single shifts in the
    /// next table.
    /// </summary>
    private static readonly TBufferTypeConst[] GroupShiftStrings = new TBufferTypeConst[] { '\xf', '\xe', "", "" };

    /// <summary>
    /// Group 2 uses ESC N (SS2) and group 3 uses ESC O (SS3), following ISO 2022.
    /// </summary>
    private static readonly TBufferTypeConst[] GroupSingleShiftStrings = new TBufferTypeConst[] { "", "", "\x1b" + "N", "\x1b" + "O" };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    /// <summary>
    /// Must equal the nine entries in Charsets and DesignationStrings.
    /// </summary>
    protected internal override int GetCharsetsCount()
    {
        int result = 9;

        return result;
    }

    protected internal override byte[] GetCharsetDesignationString(int Index)
    {
        byte[] result = (byte[])(DesignationStrings[Index]);

        return result;
    }

    protected internal override int GetCharsetGroup(int Index)
    {
        int result = CharsetGroups[Index];

        return result;
    }

    /// <summary>
    /// Four groups, matching the lengths of both shift tables.
    /// </summary>
    protected internal override int GetGroupsCount()
    {
        int result = 4;

        return result;
    }

    protected internal override byte[] GetGroupShiftString(int GroupIndex)
    {
        byte[] result = (byte[])(GroupShiftStrings[GroupIndex]);

        return result;
    }

    protected internal override byte[] GetGroupSingleShiftString(int GroupIndex)
    {
        byte[] result = (byte[])(GroupSingleShiftStrings[GroupIndex]);

        return result;
    }

    protected internal override string GetAliases()
    {
        string result = "iso-2022-cn-ext";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Chinese";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Chinese Simplified (ISO-2022-CN-EXT)";

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlCustomISO_2022Charset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlISO_2022_CN_EXT);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlISO_2022_CN_EXT();
        }

        public override object @new(bool NoInit)
        {
            return new TPlISO_2022_CN_EXT(NoInit);
        }

        public override object @new(int Shift)
        {
            return new TPlISO_2022_CN_EXT(Shift);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlISO_2022_CN_EXT() : base()
    {
    }

    public TPlISO_2022_CN_EXT(bool NoInit) : base(NoInit)
    {
    }

    public TPlISO_2022_CN_EXT(int Shift) : base(Shift)
    {
    }

    static TPlISO_2022_CN_EXT()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// Big5-HKSCS as a mixed charset of the Big5 table plus HKSCS data; the array order is the index
/// order the base class sees.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlBigFiveHKSCS : TPlMixedCharset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] { csBigFive.TPlBigFive.MetaClass.Instance, csHKSCS.TPlHKSCSData.MetaClass.Instance };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    protected internal override int GetCharsetsCount()
    {
        int result = 2;

        return result;
    }

    /// <summary>
    /// Returns 0 for every Index, so neither component gets a shift value.
    /// </summary>
    protected internal override int GetCharsetShift(int Index)
    {
        int result = 0;

        return result;
    }

    protected internal override string GetAliases()
    {
        // Comma-separated alias list with three spellings of the same name.
        string result = "Big5-HKSCS,Big5HKSCS,Big5_HKSCS";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Chinese";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Chinese Traditional (Big5 HKSCS)";

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlMixedCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlBigFiveHKSCS);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlBigFiveHKSCS();
        }

        public override object @new(int Shift)
        {
            return new TPlBigFiveHKSCS(Shift);
        }

        public override object @new(bool NoInit)
        {
            return new TPlBigFiveHKSCS(NoInit);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlBigFiveHKSCS() : base()
    {
    }

    public TPlBigFiveHKSCS(int Shift) : base(Shift)
    {
    }

    public TPlBigFiveHKSCS(bool NoInit) : base(NoInit)
    {
    }

    static TPlBigFiveHKSCS()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// Windows-950 as a mixed charset: the CP950 data table at index 0 and Big5 at index 1, neither
/// shifted.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP950 : TPlMixedCharset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] { csCP950Data.TPlCP950Data.MetaClass.Instance, csBigFive.TPlBigFive.MetaClass.Instance };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    protected internal override int GetCharsetsCount()
    {
        int result = 2;

        return result;
    }

    protected internal override int GetCharsetShift(int Index)
    {
        int result = 0;

        return result;
    }

    protected internal override string GetAliases()
    {
        // Comma-separated aliases, including the bare number 950.
        string result = "cp950,windows-950,950";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Chinese";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Chinese Traditional (Windows-950)";

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlMixedCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlCP950);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlCP950();
        }

        public override object @new(int Shift)
        {
            return new TPlCP950(Shift);
        }

        public override object @new(bool NoInit)
        {
            return new TPlCP950(NoInit);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP950() : base()
    {
    }

    public TPlCP950(int Shift) : base(Shift)
    {
    }

    public TPlCP950(bool NoInit) : base(NoInit)
    {
    }

    static TPlCP950()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// Combines the eight CNS 11643 tables (planes 1–7 and the F table). It writes and reads a one-byte
/// plane selector before each plane's own bytes. Its static constructor does not register it, so it
/// is reached as a component of TPlEUC_TW.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCNS_11643 : TPlMixedCharset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] {
        csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance,
        csCNS_11643_2.TPlCNS_11643_2.MetaClass.Instance,
        csCNS_11643_3.TPlCNS_11643_3.MetaClass.Instance,
        csCNS_11643_4.TPlCNS_11643_4.MetaClass.Instance,
        csCNS_11643_5.TPlCNS_11643_5.MetaClass.Instance,
        csCNS_11643_6.TPlCNS_11643_6.MetaClass.Instance,
        csCNS_11643_7.TPlCNS_11643_7.MetaClass.Instance,
        csCNS_11643_F.TPlCNS_11643_F.MetaClass.Instance
        };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    protected internal override int GetCharsetsCount()
    {
        int result = 8;

        return result;
    }

    /// <summary>
    /// Returns 128 for every Index.
    /// </summary>
    protected internal override int GetCharsetShift(int Index)
    {
        int result = 128;

        return result;
    }

    /// <summary>
    /// Tries the planes in FCount order and stops at the first one whose CanConvert accepts the
    /// character. It writes that plane's selector byte and then lets the plane write its bytes. It
    /// returns the plane's result, or 0 when no plane accepts the character.
    /// </summary>
    public override int ConvertFromUCS(UInt32 Char)
    {
        int result;
        int i;
        // One-byte scratch array, because Buffer.Put takes an array, an offset and a length.
        byte[] sc = new byte[1];

        i = 0;
        result = 0;
        while (true)
        {
            if (i >= FCount)
                break;

            if (FCharsets[i].CanConvert(Char))
            {
                // Indexes 0–6 map to 0xA1–0xA7 (for example, index 2 gives 0xA3); index 7, the F
                // table, maps to 0xAF.
                if (i < 7)
                    sc[0] = (byte)(0xa1+i);
                else
                    sc[0] = 0xaf;
                Buffer.Put(sc, 0, 1);
                result = FCharsets[i].ConvertFromUCS(Char);
                break;
            };
            i++;
        };

        return result;
    }

    /// <summary>
    /// Reads the selector byte and dispatches to the plane it names. Any other byte is pushed back
    /// and reported as 0 consumed with U+FFFD.
    /// </summary>
    public override int ConvertToUCS(System.IO.Stream Stream, out UInt32 Char)
    {
        byte c;
        bool mode = false;
        c = Buffer.GetByte(Stream, ref mode);

        int result;
        // Only 0xA1–0xA7 and 0xAF are accepted, matching the bytes ConvertFromUCS writes.
        if (c == 0xaf || ((c >= 0xa1) && (c <= 0xa7)))
        {
            // Because c is at least 0xA1 here, the subtraction cannot wrap. For 0xA1–0xA7 it gives
            // 0–6; 0xAF gives 14, which the next step clamps to 7.
            c = (byte)(c-0xa1);
            if (c > 7)
                c = 7;

            result = FCharsets[c].ConvertToUCS(Stream, out Char);
            // A result of 0 means the plane produced no character, so the selector byte is
            // returned to the stream for the caller.
            if (result == 0)
                Buffer.ReturnByte();
        }
        else
        {
            Buffer.ReturnByte();
            result = 0;
            Char = 0xfffd;
        };

        return result;
    }

    /// <summary>
    /// Array version of the same selector decoding. The Buffer parameter hides the Buffer member
    /// used by the stream methods, so inside this method Buffer means the input bytes.
    /// </summary>
    public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out UInt32 Char)
    {
        byte c;
        int result;

        // With no bytes available, nothing is consumed and U+FFFD is reported.
        if (Count > 0)
        {
            result = 0;
            c = Buffer[Offset];
            // Uses the same selector set and clamping as ConvertToUCS. For example, 0xA4 selects
            // index 3, and 0xAF selects index 7.
            if (c == 0xaf || ((c >= 0xa1) && (c <= 0xa7)))
            {
                c = (byte)(c-0xa1);
                if (c > 7)
                    c = 7;

                // The plane decodes the bytes after the selector, with one fewer byte available.
                result = FCharsets[c].ConvertBufferToUCS(Buffer, Offset+1, Count-1, IsLastChunk, out Char);
                // Only a positive result counts the selector byte, so 0 still means that nothing
                // was consumed.
                if (result > 0)
                    result++;
            }
            else
            {
                result = 0;
                Char = 0xfffd;
            };
        }
        else
        {
            result = 0;
            Char = 0xfffd;
        };

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlMixedCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlCNS_11643);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlCNS_11643();
        }

        public override object @new(int Shift)
        {
            return new TPlCNS_11643(Shift);
        }

        public override object @new(bool NoInit)
        {
            return new TPlCNS_11643(NoInit);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCNS_11643() : base()
    {
    }

    public TPlCNS_11643(int Shift) : base(Shift)
    {
    }

    public TPlCNS_11643(bool NoInit) : base(NoInit)
    {
    }

    /// <summary>
    /// Left empty, so this class is never registered under an alias.
    /// </summary>
    static TPlCNS_11643()
    {
    }
}



/// <summary>
/// EUC-TW as ASCII, CNS plane 1 and the full CNS 11643 mixed charset with selector bytes. Plane 1
/// appears both on its own and inside the mixed charset.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlEUC_TW : TPlCustomEUCCharset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] {
        TPlASCII.MetaClass.Instance,
        csCNS_11643_1.TPlCNS_11643_1.MetaClass.Instance,
        TPlCNS_11643.MetaClass.Instance
        };

    /// <summary>
    /// Parallel to Charsets: only CNS plane 1 at index 1 has a shift, 128; ASCII and the mixed CNS
    /// charset have 0.
    /// </summary>
    private static readonly int[] CharsetShifts = new int[] { 0, 128, 0 };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    protected internal override int GetCharsetsCount()
    {
        int result = 3;

        return result;
    }

    /// <summary>
    /// CharsetShifts has three entries, so Index must be 0..2.
    /// </summary>
    protected internal override int GetCharsetShift(int Index)
    {
        int result = CharsetShifts[Index];

        return result;
    }

    protected internal override string GetAliases()
    {
        // Comma-separated aliases for this charset.
        string result = "euc-tw,euc_tw,euctw,csEUCTW";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Chinese";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Chinese Traditional (EUC-TW)";

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlCustomEUCCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlEUC_TW);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlEUC_TW();
        }

        public override object @new(bool NoInit)
        {
            return new TPlEUC_TW(NoInit);
        }

        public override object @new(int Shift)
        {
            return new TPlEUC_TW(Shift);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlEUC_TW() : base()
    {
    }

    public TPlEUC_TW(bool NoInit) : base(NoInit)
    {
    }

    public TPlEUC_TW(int Shift) : base(Shift)
    {
    }

    static TPlEUC_TW()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// CP949 as KS X 1001 with shift 128, the UHC table and ISO-8859-1, which are unshifted.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlCP949 : TPlMixedCharset 
{
    private static readonly TPlCharset.MetaClass[] Charsets = new TPlCharset.MetaClass[] { csKS_X_1001.TPlKS_X_1001.MetaClass.Instance, csUHC.TPlUHC.MetaClass.Instance, SBChSConvBase.TPlISO_8859_1.MetaClass.Instance };

    /// <summary>
    /// Parallel to Charsets: 128 for KS X 1001 at index 0 and 0 for the other two.
    /// </summary>
    private static readonly int[] CharsetShifts = new int[] { 128, 0, 0 };

    protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
    {
        TPlCharset.MetaClass result = Charsets[Index];

        return result;
    }

    protected internal override int GetCharsetsCount()
    {
        int result = 3;

        return result;
    }

    protected internal override int GetCharsetShift(int Index)
    {
        int result = CharsetShifts[Index];

        return result;
    }

    protected internal override string GetAliases()
    {
        // Long comma-separated alias list; any one of these names resolves to this class in the
        // registry.
        string result = "ks_c_5601-1987,csKSC56011987,iso-ir-149,korean,ks_c_5601,ks_c_5601_1987,ks_c_5601-1989,KSC_5601,KSC5601,cp949,949";

        return result;
    }

    public override string GetCategory()
    {
        string result = "Korean";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Korean (CP949)";

        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : TPlMixedCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlCP949);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlCP949();
        }

        public override object @new(int Shift)
        {
            return new TPlCP949(Shift);
        }

        public override object @new(bool NoInit)
        {
            return new TPlCP949(NoInit);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlCP949() : base()
    {
    }

    public TPlCP949(int Shift) : base(Shift)
    {
    }

    public TPlCP949(bool NoInit) : base(NoInit)
    {
    }

    static TPlCP949()
    {
        SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
    }
}



/// <summary>
/// Only answers whether a code point lies in one of four Hangul ranges; it has no conversion
/// overrides, and its static constructor does not register it.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TPlJohabHangul : TPlCharset
{
    public override bool CanConvert(UInt32 Char)
    {
        // Accepts the 11172 precomposed syllables U+AC00–U+D7A3, the 19 leading consonants
        // U+1100–U+1112, the 22 code points U+1160–U+1175 (the vowel filler and 21 vowels) and the
        // 27 trailing consonants U+11A8–U+11C2. For example, U+AC00 gives true and U+1176 gives
        // false.
        bool result= ((Char>=0xac00) && (Char<=0xd7a3)) ||
                    ((Char>=0x1100) && (Char<=0x1112)) ||
                    ((Char>=0x1160) && (Char<=0x1175)) ||
                    ((Char>=0x11a8) && (Char<=0x11c2));
        return result;
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MetaClass : SBChSConvBase.TPlCharset.MetaClass
    {
        internal static readonly MetaClass fInstance = new MetaClass();

        public MetaClass()
        {
        }

        public static new MetaClass Instance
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
                return typeof(TPlJohabHangul);
            }
        }

        static MetaClass()
        {
        }

        public override object @new()
        {
            return new TPlJohabHangul();
        }

        public override object @new(int Shift)
        {
            return new TPlJohabHangul(Shift);
        }

        public override object @new(bool NoInit)
        {
            return new TPlJohabHangul(NoInit);
        }
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return MetaClass.fInstance;
    }

    public TPlJohabHangul() : base()
    {
    }

    public TPlJohabHangul(int Shift) : base(Shift)
    {
    }

    public TPlJohabHangul(bool NoInit) : base(NoInit)
    {
    }

    /// <summary>
    /// Left empty, so this class is never added to the charset registry.
    /// </summary>
    static TPlJohabHangul()
    {
    }
}
}
