/*
 * Sets up character-set conversion: display names and message templates, a one-time routine that
 * loads the table charsets and registers the Unicode ones, and a shared registry of charset
 * metaclasses. TPlCharset is the base charset. Its metaclass singleton creates instances and owns
 * the lazily built store of conversion tables. Converters write through an IPlConvBuffer and
 * decode from byte buffers, and ConvertBufferToUTF16 runs the per-character decoder in a loop to
 * fill a UTF-16 array. Registration should come before RegisterCharsetLibrary or FinalizeCharsets
 * walks the registry, and FinalizeCharsets empties the registry and drops the table store.
 */
namespace SBWhirlpool
{
    using System;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Empty subclass, so the members of this namespace's __Global can also be reached through the
    /// name Unit.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }
}


namespace SBChSConvConsts
{
    using System;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Holds the fixed message templates and the human-readable category and charset names used for
    /// conversion errors and charset listings.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class __Global
    {
        /// <summary>
        /// Template with two String.Format placeholders, {0} and {1}. The decoding template below
        /// takes the same two arguments in the same order.
        /// </summary>
        public const string SEncodingError = "{0} ecoding error: {1}";

        public const string SDecodingError = "{0} decoding error: {1}";

        public const string SIllegalCharacter = "Illegal character";

        /// <summary>
        /// Category labels group charsets by language or region. The constants from SUTF32 down are
        /// display names for individual encodings.
        /// </summary>
        public const string SUnicodeCategory = "Unicode";

        public const string SArabicCategory = "Arabic";

        public const string SBalticCategory = "Baltic";

        public const string SCelticCategory = "Celtic";

        public const string SCyrillicCategory = "Cyrillic";

        public const string SGreekCategory = "Greek";

        public const string SHebrewCategory = "Hebrew";

        public const string SNordicCategory = "Nordic";

        public const string SIcelandicCategory = "Icelandic";

        public const string STurkishCategory = "Turkish";

        public const string SRomanianCategory = "Romanian";

        public const string SVietnameseCategory = "Vietnamese";

        public const string SGeorgianCategory = "Georgian";

        public const string SArmenianCategory = "Armenian";

        public const string STajikCategory = "Tajik";

        public const string SThaiCategory = "Thai";

        public const string SUSCategory = "United States";

        public const string SCentralEuropeanCategory = "Central European";

        public const string SSouthEuropeanCategory = "South European";

        public const string SWesternEuropeanCategory = "Western European";

        public const string SChineseCategory = "Chinese";

        public const string SJapaneseCategory = "Japanese";

        public const string SKoreanCategory = "Korean";

        /// <summary>
        /// Encoding display names. The Unicode entries match the six UTF charsets registered at the
        /// end of SBChSConvCharsets.__Global.Initialize.
        /// </summary>
        public const string SUTF32 = "Unicode (UTF-32)";

        public const string SUTF32BE = "Unicode (UTF-32 Big Endian)";

        public const string SUTF16 = "Unicode (UTF-16)";

        public const string SUTF16BE = "Unicode (UTF-16 Big Endian)";

        public const string SUTF8 = "Unicode (UTF-8)";

        public const string SUTF7 = "Unicode (UTF-7)";

        public const string SUS_ASCII = "US-ASCII (7 bit)";

        public const string SISO_8859_1 = "Western European (ISO-8859-1)";
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }
}


namespace SBChSConvCharsets
{
    using System;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Entry point that makes every built-in charset available in one call.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class __Global
    {
        /// <summary>
        /// Guard flag, so that a repeat call to Initialize returns at once and does no second round
        /// of setup.
        /// </summary>
        internal static bool bIsInit = false;

        public static void Initialize()
        {
            if (bIsInit)
                return;
            // The flag is set before any work starts, so a nested call made during setup returns
            // immediately and cannot start the sequence again.
            bIsInit = true;
            // Each per-charset unit is initialised first. The six Unicode charsets are then added
            // straight to the registry, where RegisterCharset ignores any class that is already
            // present.
            csISO_8859_2.__Global.Initialize();
            csISO_8859_3.__Global.Initialize();
            csISO_8859_4.__Global.Initialize();
            csISO_8859_5.__Global.Initialize();
            csISO_8859_6.__Global.Initialize();
            csISO_8859_7.__Global.Initialize();
            csISO_8859_8.__Global.Initialize();
            csISO_8859_8i.__Global.Initialize();
            csISO_8859_9.__Global.Initialize();
            csISO_8859_10.__Global.Initialize();
            csISO_8859_11.__Global.Initialize();
            csISO_8859_13.__Global.Initialize();
            csISO_8859_14.__Global.Initialize();
            csISO_8859_15.__Global.Initialize();
            csISO_8859_16.__Global.Initialize();
            csCP1250.__Global.Initialize();
            csCP1251.__Global.Initialize();
            csCP1252.__Global.Initialize();
            csCP1253.__Global.Initialize();
            csCP1254.__Global.Initialize();
            csCP1255.__Global.Initialize();
            csCP1256.__Global.Initialize();
            csCP1257.__Global.Initialize();
            csCP1258.__Global.Initialize();
            csCP037.__Global.Initialize();
            csCP424.__Global.Initialize();
            csCP437.__Global.Initialize();
            csCP500.__Global.Initialize();
            csCP737.__Global.Initialize();
            csCP775.__Global.Initialize();
            csCP850.__Global.Initialize();
            csCP852.__Global.Initialize();
            csCP853.__Global.Initialize();
            csCP855.__Global.Initialize();
            csCP856.__Global.Initialize();
            csCP857.__Global.Initialize();
            csCP860.__Global.Initialize();
            csCP861.__Global.Initialize();
            csCP862.__Global.Initialize();
            csCP863.__Global.Initialize();
            csCP864.__Global.Initialize();
            csCP865.__Global.Initialize();
            csCP866.__Global.Initialize();
            csCP869.__Global.Initialize();
            csCP874.__Global.Initialize();
            csCP875.__Global.Initialize();
            csCP1006.__Global.Initialize();
            csCP1131.__Global.Initialize();
            csCP1133.__Global.Initialize();
            csBigFive.__Global.Initialize();
            csKOI8R.__Global.Initialize();
            csKOI8U.__Global.Initialize();
            csKOI8RU.__Global.Initialize();
            csKOI8T.__Global.Initialize();
            csGeorgianAcademy.__Global.Initialize();
            csGeorgianPS.__Global.Initialize();
            csGEOSTD8.__Global.Initialize();
            csARMSCII_8.__Global.Initialize();
            csVISCII.__Global.Initialize();
            csAtariST.__Global.Initialize();
            csHPRoman8.__Global.Initialize();
            csNextStep.__Global.Initialize();
            csMacCeltic.__Global.Initialize();
            csMacCentralEuropean.__Global.Initialize();
            csMacCroatian.__Global.Initialize();
            csMacCyrillic.__Global.Initialize();
            csMacGaelic.__Global.Initialize();
            csMacGreek.__Global.Initialize();
            csMacHebrew.__Global.Initialize();
            csMacIcelandic.__Global.Initialize();
            csMacRoman.__Global.Initialize();
            csMacRomanian.__Global.Initialize();
            csMacThai.__Global.Initialize();
            csMacTurkish.__Global.Initialize();
            // The `as` cast turns each UTF metaclass singleton into the base TPlCharset.MetaClass
            // type that RegisterCharset accepts.
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF32.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF32BE.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF16.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF16BE.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF8.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
            SBChSConvBase.__Global.RegisterCharset(SBChSConv.TPlUTF7.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }
}


namespace SBChSConvBase
{
    using System;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Runtime.CompilerServices;
    using SBUtils;

    using SBStringList;

    /// <summary>
    /// Shared registry and constants for all charsets. The static constructor creates the registry
    /// list, the lock and the empty placeholder values before any member is used.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class __Global
    {
        /// <summary>
        /// Number of Unicode code points, 0x110000. Values from UCS_Count upward are out of range,
        /// and ConvertBufferToUTF16 replaces them with '?'.
        /// </summary>
        public const int UCS_Count = 1114112;

        /// <summary>
        /// The byte order mark U+FEFF. The 32-bit and 16-bit little-endian constants share this
        /// value.
        /// </summary>
        public const int UCSCharByteOrderLE32 = 65279;

        /// <summary>
        /// The byte order mark as it reads when a 32-bit value is taken with the wrong byte order.
        /// </summary>
        public const uint UCSCharByteOrderBE32 = 0xfffe0000;

        public const int UCSCharByteOrderLE16 = 65279;

        /// <summary>
        /// U+FFFE, the 16-bit byte order mark read in the opposite byte order.
        /// </summary>
        public const int UCSCharByteOrderBE16 = 65534;

        /// <summary>
        /// Marker a decoder returns for input that produces no character. ConvertBufferToUTF16
        /// counts those source bytes as consumed but writes nothing.
        /// </summary>
        public const int UCSCharIgnore = 65535;

        /// <summary>
        /// U+FFFD, the Unicode replacement character. The abstract decode methods put it in their
        /// out parameter before they raise an error.
        /// </summary>
        public const int UCSCharIllegal = 65533;

        public const int SB_MAX_CHARACTER_LENGTH = 16;

        public const string rsWriteError = "Stream write error";

        public const string rsReadError = "Stream read error";

        /// <summary>
        /// Empty byte array used as a shared placeholder instead of null.
        /// </summary>
        public static readonly byte[] cNilHiBytes;

        /// <summary>
        /// Placeholder bit set of 256 flags, all false.
        /// </summary>
        public static readonly System.Collections.BitArray cNilPrefixes;

        /// <summary>
        /// Placeholder table with zero counts and null arrays.
        /// </summary>
        public static readonly TPlConversionTable cNilConvTable;

        public const string cBaseResNameSpace = "MivaZo.SecureBlackbox.Unicode.NET_WinRT";

        public static TCriticalSection BackGeneratorLock;

        /// <summary>
        /// Registered charset metaclasses in registration order. Duplicates are rejected by
        /// RegisterCharset.
        /// </summary>
        internal static SBUtils.ArrayList CharsetsList;

        /// <summary>
        /// Conversion table store. It is built lazily by
        /// TPlCharset.MetaClass.GetConversionTablesHashTable and reset to null by FinalizeCharsets.
        /// </summary>
        internal static TElStringList ConversionTablesHashTable;

        /// <summary>
        /// Format text with two placeholders, the class name and the method name, used by
        /// AbstractError.
        /// </summary>
        internal const string rsAbstractNotImplemented = "Abstract Error: not implemented method \"{0}.{1}\"";

        /// <summary>
        /// Record size of two, with the page at offset 0 and the character at offset 1. Both
        /// offsets must stay below the size.
        /// </summary>
        internal const int cToMultiByteSize = 2;

        internal const int cToMultiByte_Page_Offset = 0;

        internal const int cToMultiByte_Char_Offset = 1;

        /// <summary>
        /// Fixed table built from one string literal and cast to the buffer constant type. Entries
        /// are concatenated back to back, so an edit must keep the neighbouring entries intact.
        /// </summary>
        internal readonly static SBConstants.TBufferTypeConst ASCIIAdditionalFromUCS = (SBConstants.TBufferTypeConst)("\u00a0\u0000 " +
        "\u00a1\u0000!" +
        "\u00a2\u0000c" +
        "\u00a4\u0000$" +
        "\u00a5\u0000Y" +
        "\u00a6\u0000|" +
        "\u00a9\u0000C" +
        "\u00aa\u0000a" +
        "\u00ab\u0000<" +
        "\u00ad\u0000-" +
        "\u00ae\u0000R" +
        "\u00b2\u00002" +
        "\u00b3\u00003" +
        "\u00b7\u0000." +
        "\u00b8\u0000," +
        "\u00b9\u00001" +
        "\u00ba\u0000o" +
        "\u00bb\u0000>" +
        "\u00c0\u0000A" +
        "\u00c1\u0000A" +
        "\u00c2\u0000A" +
        "\u00c3\u0000A" +
        "\u00c4\u0000A" +
        "\u00c5\u0000A" +
        "\u00c6\u0000A" +
        "\u00c7\u0000C" +
        "\u00c8\u0000E" +
        "\u00c9\u0000E" +
        "\u00ca\u0000E" +
        "\u00cb\u0000E" +
        "\u00cc\u0000I" +
        "\u00cd\u0000I" +
        "\u00ce\u0000I" +
        "\u00cf\u0000I" +
        "\u00d0\u0000D" +
        "\u00d1\u0000N" +
        "\u00d2\u0000O" +
        "\u00d3\u0000O" +
        "\u00d4\u0000O" +
        "\u00d5\u0000O" +
        "\u00d6\u0000O" +
        "\u00d8\u0000O" +
        "\u00d9\u0000U" +
        "\u00da\u0000U" +
        "\u00db\u0000U" +
        "\u00dc\u0000U" +
        "\u00dd\u0000Y" +
        "\u00e0\u0000a" +
        "\u00e1\u0000a" +
        "\u00e2\u0000a" +
        "\u00e3\u0000a" +
        "\u00e4\u0000a" +
        "\u00e5\u0000a" +
        "\u00e6\u0000a" +
        "\u00e7\u0000c" +
        "\u00e8\u0000e" +
        "\u00e9\u0000e" +
        "\u00ea\u0000e" +
        "\u00eb\u0000e" +
        "\u00ec\u0000i" +
        "\u00ed\u0000i" +
        "\u00ee\u0000i" +
        "\u00ef\u0000i" +
        "\u00f1\u0000n" +
        "\u00f2\u0000o" +
        "\u00f3\u0000o" +
        "\u00f4\u0000o" +
        "\u00f5\u0000o" +
        "\u00f6\u0000o" +
        "\u00f8\u0000o" +
        "\u00f9\u0000u" +
        "\u00fa\u0000u" +
        "\u00fb\u0000u" +
        "\u00fc\u0000u" +
        "\u00fd\u0000y" +
        "\u00ff\u0000y" +
        "\u0000\u0001A" +
        "\u0001\u0001a" +
        "\u0002\u0001A" +
        "\u0003\u0001a" +
        "\u0004\u0001A" +
        "\u0005\u0001a" +
        "\u0006\u0001C" +
        "\u0007\u0001c" +
        "\u0008\u0001C" +
        "\u0009\u0001c" +
        "\u000a\u0001C" +
        "\u000b\u0001c" +
        "\u000c\u0001C" +
        "\u000d\u0001c" +
        "\u000e\u0001D" +
        "\u000f\u0001d" +
        "\u0010\u0001D" +
        "\u0011\u0001d" +
        "\u0012\u0001E" +
        "\u0013\u0001e" +
        "\u0014\u0001E" +
        "\u0015\u0001e" +
        "\u0016\u0001E" +
        "\u0017\u0001e" +
        "\u0018\u0001E" +
        "\u0019\u0001e" +
        "\u001a\u0001E" +
        "\u001b\u0001e" +
        "\u001c\u0001G" +
        "\u001d\u0001g" +
        "\u001e\u0001G" +
        "\u001f\u0001g" +
        " \u0001G" +
        "!\u0001g" +
        "\"\u0001G" +
        "#\u0001g" +
        "$\u0001H" +
        "%\u0001h" +
        "&\u0001H" +
        "'\u0001h" +
        "(\u0001I" +
        ")\u0001i" +
        "*\u0001I" +
        "+\u0001i" +
        ",\u0001I" +
        "-\u0001i" +
        ".\u0001I" +
        "/\u0001i" +
        "0\u0001I" +
        "1\u0001i" +
        "4\u0001J" +
        "5\u0001j" +
        "6\u0001K" +
        "7\u0001k" +
        "9\u0001L" +
        ":\u0001l" +
        ";\u0001L" +
        "<\u0001l" +
        "=\u0001L" +
        ">\u0001l" +
        "A\u0001L" +
        "B\u0001l" +
        "C\u0001N" +
        "D\u0001n" +
        "E\u0001N" +
        "F\u0001n" +
        "G\u0001N" +
        "H\u0001n" +
        "L\u0001O" +
        "M\u0001o" +
        "N\u0001O" +
        "O\u0001o" +
        "P\u0001O" +
        "Q\u0001o" +
        "R\u0001O" +
        "S\u0001o" +
        "T\u0001R" +
        "U\u0001r" +
        "V\u0001R" +
        "W\u0001r" +
        "X\u0001R" +
        "Y\u0001r" +
        "Z\u0001S" +
        "[\u0001s" +
        "\\\u0001S" +
        "]\u0001s" +
        "^\u0001S" +
        "_\u0001s" +
        "`\u0001S" +
        "a\u0001s" +
        "b\u0001T" +
        "c\u0001t" +
        "d\u0001T" +
        "e\u0001t" +
        "f\u0001T" +
        "g\u0001t" +
        "h\u0001U" +
        "i\u0001u" +
        "j\u0001U" +
        "k\u0001u" +
        "l\u0001U" +
        "m\u0001u" +
        "n\u0001U" +
        "o\u0001u" +
        "p\u0001U" +
        "q\u0001u" +
        "r\u0001U" +
        "s\u0001u" +
        "t\u0001W" +
        "u\u0001w" +
        "v\u0001Y" +
        "w\u0001y" +
        "x\u0001Y" +
        "y\u0001Z" +
        "z\u0001z" +
        "{\u0001Z" +
        "|\u0001z" +
        "}\u0001Z" +
        "~\u0001z" +
        "\u0080\u0001b" +
        "\u0089\u0001D" +
        "\u0091\u0001F" +
        "\u0092\u0001f" +
        "\u0097\u0001I" +
        "\u009a\u0001l" +
        "\u009f\u0001O" +
        "\u00a0\u0001O" +
        "\u00a1\u0001o" +
        "\u00ab\u0001t" +
        "\u00ae\u0001T" +
        "\u00af\u0001U" +
        "\u00b0\u0001u" +
        "\u00b6\u0001z" +
        "\u00cd\u0001A" +
        "\u00ce\u0001a" +
        "\u00cf\u0001I" +
        "\u00d0\u0001i" +
        "\u00d1\u0001O" +
        "\u00d2\u0001o" +
        "\u00d3\u0001U" +
        "\u00d4\u0001u" +
        "\u00d5\u0001U" +
        "\u00d6\u0001u" +
        "\u00d7\u0001U" +
        "\u00d8\u0001u" +
        "\u00d9\u0001U" +
        "\u00da\u0001u" +
        "\u00db\u0001U" +
        "\u00dc\u0001u" +
        "\u00de\u0001A" +
        "\u00df\u0001a" +
        "\u00e4\u0001G" +
        "\u00e5\u0001g" +
        "\u00e6\u0001G" +
        "\u00e7\u0001g" +
        "\u00e8\u0001K" +
        "\u00e9\u0001k" +
        "\u00ea\u0001O" +
        "\u00eb\u0001o" +
        "\u00ec\u0001O" +
        "\u00ed\u0001o" +
        "\u00f0\u0001j" +
        "a\u0002g" +
        "\u00b9\u0002'" +
        "\u00ba\u0002\"" +
        "\u00bc\u0002'" +
        "\u00c4\u0002^" +
        "\u00c6\u0002^" +
        "\u00c8\u0002'" +
        "\u00cb\u0002`" +
        "\u00cd\u0002_" +
        "\u00dc\u0002~" +
        "\u0000\u0003`" +
        "\u0002\u0003^" +
        "\u0003\u0003~" +
        "\u000e\u0003\"" +
        "1\u0003_" +
        "2\u0003_" +
        "\u0000  " +
        "\u0001  " +
        "\u0002  " +
        "\u0003  " +
        "\u0004  " +
        "\u0005  " +
        "\u0006  " +
        "\u0010 -" +
        "\u0011 -" +
        "\u0013 -" +
        "\u0014 -" +
        "\u0018 '" +
        "\u0019 '" +
        "\u001a ," +
        "\u001c \"" +
        "\u001d \"" +
        "\u001e \"" +
        "\" ." +
        "& ." +
        "2 '" +
        "5 `" +
        "9 <" +
        ": >" +
        "\"!T" +
        "\u0001\u00ff!" +
        "\u0002\u00ff\"" +
        "\u0003\u00ff#" +
        "\u0004\u00ff$" +
        "\u0005\u00ff%" +
        "\u0006\u00ff&" +
        "\u0007\u00ff'" +
        "\u0008\u00ff(" +
        "\u0009\u00ff)" +
        "\u000a\u00ff*" +
        "\u000b\u00ff+" +
        "\u000c\u00ff," +
        "\u000d\u00ff-" +
        "\u000e\u00ff." +
        "\u000f\u00ff/" +
        "\u0010\u00ff0" +
        "\u0011\u00ff1" +
        "\u0012\u00ff2" +
        "\u0013\u00ff3" +
        "\u0014\u00ff4" +
        "\u0015\u00ff5" +
        "\u0016\u00ff6" +
        "\u0017\u00ff7" +
        "\u0018\u00ff8" +
        "\u0019\u00ff9" +
        "\u001a\u00ff:" +
        "\u001b\u00ff;" +
        "\u001c\u00ff<" +
        "\u001d\u00ff=" +
        "\u001e\u00ff>" +
        " \u00ff@" +
        "!\u00ffA" +
        "\"\u00ffB" +
        "#\u00ffC" +
        "$\u00ffD" +
        "%\u00ffE" +
        "&\u00ffF" +
        "'\u00ffG" +
        "(\u00ffH" +
        ")\u00ffI" +
        "*\u00ffJ" +
        "+\u00ffK" +
        ",\u00ffL" +
        "-\u00ffM" +
        ".\u00ffN" +
        "/\u00ffO" +
        "0\u00ffP" +
        "1\u00ffQ" +
        "2\u00ffR" +
        "3\u00ffS" +
        "4\u00ffT" +
        "5\u00ffU" +
        "6\u00ffV" +
        "7\u00ffW" +
        "8\u00ffX" +
        "9\u00ffY" +
        ":\u00ffZ" +
        ";\u00ff[" +
        "<\u00ff\\" +
        "=\u00ff]" +
        ">\u00ff^" +
        "?\u00ff_" +
        "@\u00ff`" +
        "A\u00ffa" +
        "B\u00ffb" +
        "C\u00ffc" +
        "D\u00ffd" +
        "E\u00ffe" +
        "F\u00fff" +
        "G\u00ffg" +
        "H\u00ffh" +
        "I\u00ffi" +
        "J\u00ffj" +
        "K\u00ffk" +
        "L\u00ffl" +
        "M\u00ffm" +
        "N\u00ffn" +
        "O\u00ffo" +
        "P\u00ffp" +
        "Q\u00ffq" +
        "R\u00ffr" +
        "S\u00ffs" +
        "T\u00fft" +
        "U\u00ffu" +
        "V\u00ffv" +
        "W\u00ffw" +
        "X\u00ffx" +
        "Y\u00ffy" +
        "Z\u00ffz" +
        "[\u00ff{" +
        "\\\u00ff|" +
        "]\u00ff}" +
        "^\u00ff~");

        /// <summary>
        /// Adds a charset metaclass to the registry at most once. A second call with the same
        /// metaclass does nothing.
        /// </summary>
        public static void RegisterCharset(TPlCharset.MetaClass CharsetClass)
        {
            // Initialize forces the static constructor to run, which creates CharsetsList. This
            // lets registration work even when it is the first use of the class.
            if (CharsetsList == null)
                Initialize();
            if (CharsetsList.IndexOf(CharsetClass as object) >= 0)
                return;
            CharsetsList.Add(CharsetClass as object);
        }

        /// <summary>
        /// Removes a registered metaclass. A throwaway instance is created first so its
        /// FinalizeCharset hook can release per-class state. A class that is not registered, or a
        /// registry that was never created, is ignored.
        /// </summary>
        public static void UnregisterCharset(TPlCharset.MetaClass CharsetClass)
        {
            int i;
            TPlCharset tmp;
            if (CharsetsList == null)
                return;
            i = CharsetsList.IndexOf(CharsetClass as object);
            if (i >= 0)
            {
                // The instance comes from @new(false), so it is built through the metaclass's
                // NoInit overload.
                tmp = (CharsetsList[i] as TPlCharset.MetaClass).@new(false) as TPlCharset;
                tmp.FinalizeCharset();
                CharsetsList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Reports each registered charset to a caller-supplied callback with its category,
        /// description, aliases, metaclass and a factory delegate. An empty registry produces no
        /// calls.
        /// </summary>
        public static void RegisterCharsetLibrary(TCharsetLibraryRegProc RegistrationProc)
        {
            int i, __end;
            TPlCharset test;
            i = 0;
            // The do-while with __end raised by one visits indexes 0 to Count - 1. The i <= __end
            // test before it skips the loop when the list is empty.
            __end = CharsetsList.Count - 1;
            if (i <= __end)
            {
                __end++;
                
                do
                
                {
                    // Probe instance made with NoInit true, used only to read the descriptive
                    // strings.
                    test = (CharsetsList[i] as TPlCharset.MetaClass).@new(true) as TPlCharset;
                    // A charset whose GetCategory is not overridden raises the AbstractError
                    // exception here. That stops the loop, and the remaining charsets are not
                    // reported.
                    RegistrationProc(test.GetCategory(), test.GetDescription(), test.GetAliases(), CharsetsList[i] as TPlCharset.MetaClass, new TCharsetCreateProc(CreateCharset));
                    i++;
                } while (!(i == __end));
            }
        }

        /// <summary>
        /// Raises an exception naming the class and method that were not overridden. Callers in
        /// TPlCharset still assign out values and results after this call, because the compiler
        /// cannot tell that the call never returns.
        /// </summary>
        public static void AbstractError(string ClassName, string Method)
        {
            throw new Exception(String.Format(rsAbstractNotImplemented, ClassName, Method));
        }

        public static void Initialize()
        {
            // Runs the static constructor if it has not run yet. The runtime runs it at most once,
            // so calling this again changes nothing.
            RuntimeHelpers.RunClassConstructor(typeof(__Global).TypeHandle);
        }

        internal static IPlCharset CreateCharset(TPlCharset.MetaClass Handle)
        {
            IPlCharset o;
            if (Handle == null)
                o = null;
            else
                o = Handle.@new() as TPlCharset;
            return o;
        }

        /// <summary>
        /// Finalises and removes every registered charset, then drops the conversion table store so
        /// the next request builds it again.
        /// </summary>
        internal static void FinalizeCharsets()
        {
            int i, __end;
            TPlCharset tmp;
            i = 0;
            __end = CharsetsList.Count - 1;
            if (i <= __end)
            {
                __end++;
                
                do
                
                {
                    // The element is always taken from index 0 because RemoveAt shifts the rest
                    // down. The loop count is fixed from Count before the loop starts, so it runs
                    // once per charset that was present at the start.
                    tmp = (CharsetsList[0] as TPlCharset.MetaClass).@new(false) as TPlCharset;
                    tmp.FinalizeCharset();
                    CharsetsList.RemoveAt(0);
                    i++;
                } while (!(i == __end));
            }
            if (ConversionTablesHashTable != null)
                ConversionTablesHashTable = null;
        }

        /// <summary>
        /// Creates the shared placeholders, the generator lock and an empty registry.
        /// RegisterCharset relies on CharsetsList being non-null once this has run.
        /// </summary>
        static __Global()
        {
            cNilHiBytes = new byte[] {
            };
            cNilPrefixes = new System.Collections.BitArray(256, false);
            cNilConvTable = new TPlConversionTable(0, 0, null, 0, null);
            BackGeneratorLock = new TCriticalSection();
            CharsetsList = new SBUtils.ArrayList();
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }

    /// <summary>
    /// Stream helpers that turn short writes or reads into exceptions.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElNativeStreamHelper
    {
        protected static long GetSize(Stream Stream)
        {
            long result;
            result = Stream.Length;
            return result;
        }

        protected static void SetSize(Stream Stream, long NewSize)
        {
            Stream.SetLength(NewSize);
        }

        /// <summary>
        /// Returns how far Position moved during the write instead of trusting Count. For example,
        /// a write at position 10 that ends at 14 returns 4.
        /// </summary>
        public static int WriteEx(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            int result;
            long oldPos;
            oldPos = Stream.Position;
            Stream.Write(Buffer, Offset, Count);
            // The cast to int assumes a single write advances the position by less than 2^31
            // bytes.
            result = (int)(Stream.Position - oldPos);
            return result;
        }

        public static void WriteBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // A zero or negative Count skips the write and raises nothing.
            if ((Count > 0) && (WriteEx(Stream, Buffer, Offset, Count) != Count))
                throw new Exception(__Global.rsWriteError);
        }

        public static void ReadBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            // Only one Read call is made. If it returns fewer than Count bytes, an exception is
            // raised even when more data could follow.
            if ((Count > 0) && (Stream.Read(Buffer, Offset, Count) != Count))
                throw new Exception(__Global.rsReadError);
        }

        /// <summary>
        /// Reads into the buffer from offset 0.
        /// </summary>
        public static void ReadBuffer(Stream Stream, byte[] Buffer, int Count)
        {
            ReadBuffer(Stream, Buffer, 0, Count);
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public partial class TPlCharset : IPlCharset
    {
        /// <summary>
        /// Output sink for the Write methods. It stays null until SetBuffer or the Buffer property
        /// assigns it.
        /// </summary>
        internal IPlConvBuffer fBuffer;

        /// <summary>
        /// Value added to every byte that WriteString emits. It is set only by the Shift
        /// constructor and defaults to 0.
        /// </summary>
        internal int fShift;

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public partial class MetaClass
        {
            /// <summary>
            /// Singleton created in the static constructor and exposed through Instance and
            /// GetMetaClass.
            /// </summary>
            internal readonly static TPlCharset.MetaClass fInstance;

            public MetaClass()
            {
            }

            public static TPlCharset.MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual Type ActualType
            {
                get
                {
                    return typeof(TPlCharset);
                }
            }

            /// <summary>
            /// Lazily creates the shared table store with double-checked locking. The second null
            /// test inside the lock stops two threads from each creating a store.
            /// </summary>
            protected internal virtual TElStringList GetConversionTablesHashTable()
            {
                TElStringList result;
                if (__Global.ConversionTablesHashTable == null)
                {
                    #pragma warning disable
                    // The lock object is the TPlTableCharset metaclass singleton, so any other
                    // code that locks that singleton is serialised with this one.
                    System.Threading.Monitor.Enter((object)TPlTableCharset.MetaClass.Instance);
                    #pragma warning restore
                    try
                    {
                        if (__Global.ConversionTablesHashTable == null)
                        {
                            __Global.ConversionTablesHashTable = new TElStringList();
                        }
                    }
                    finally
                    {
                        #pragma warning disable
                        System.Threading.Monitor.Exit((object)TPlTableCharset.MetaClass.Instance);
                        #pragma warning restore
                    }
                }
                result = __Global.ConversionTablesHashTable;
                return result;
            }

            /// <summary>
            /// Serialization data is disallowed by default. The static
            /// TPlCharset.AllowSerializationData forwards to this method on the singleton.
            /// </summary>
            protected internal virtual bool AllowSerializationData()
            {
                bool result = false;
                return result;
            }

            public virtual object @new()
            {
                return new TPlCharset();
            }

            public virtual object @new(int Shift)
            {
                return new TPlCharset(Shift);
            }

            public virtual object @new(bool NoInit)
            {
                return new TPlCharset(NoInit);
            }

            /// <summary>
            /// Runs once per AppDomain and sets fInstance before Instance can be read.
            /// </summary>
            static MetaClass()
            {
                fInstance = new TPlCharset.MetaClass();
            }
        }

        /// <summary>
        /// Virtual setter used by the Buffer property, so a subclass can act whenever a new output
        /// sink is attached.
        /// </summary>
        protected internal virtual void SetBuffer(IPlConvBuffer Value)
        {
            fBuffer = Value;
        }

        /// <summary>
        /// Explicit IPlCharset members like this one forward to the protected virtual methods, so
        /// subclass overrides also take effect through the interface.
        /// </summary>
        void IPlCharset.SetBuffer(IPlConvBuffer Value)
        {
            this.SetBuffer(Value);
        }

        /// <summary>
        /// Aliases are a comma-separated list. The base class has none, so GetName returns an empty
        /// string here.
        /// </summary>
        protected internal virtual string GetAliases()
        {
            string result = "";
            return result;
        }

        string IPlCharset.GetAliases()
        {
            return this.GetAliases();
        }

        /// <summary>
        /// Default replacement character, 63, which is '?'.
        /// </summary>
        protected internal virtual uint GetDefaultChar()
        {
            uint result = 63;
            return result;
        }

        uint IPlCharset.GetDefaultChar()
        {
            return this.GetDefaultChar();
        }

        /// <summary>
        /// Clears any attached output buffer. With no buffer attached it does nothing.
        /// </summary>
        protected internal virtual void Reset()
        {
            TPlCharset tmpThis = this;
            if (tmpThis.Buffer != null)
                tmpThis.Buffer.Clear(false);
        }

        void IPlCharset.Reset()
        {
            this.Reset();
        }

        /// <summary>
        /// Hook called by UnregisterCharset and FinalizeCharsets on a throwaway instance. It is
        /// empty in the base class.
        /// </summary>
        protected internal virtual void FinalizeCharset()
        {
        }

        /// <summary>
        /// Builds an identifier from the charset name and the runtime type name. With no aliases it
        /// falls back to "@:" followed by the type name, so a base TPlCharset gives "@:TPlCharset".
        /// </summary>
        protected internal string GetResID()
        {
            string nm;
            nm = GetName();
            if ((nm != null ? nm.Length : 0) > 0)
                nm = nm + ":" + GetType().Name;
            else
                nm = "@:" + GetType().Name;
            return nm;
        }

        /// <summary>
        /// Encodes the default character through ConvertFromUCS. In the base class that call raises
        /// the AbstractError exception, so a subclass must override ConvertFromUCS first.
        /// </summary>
        protected internal virtual uint WriteDefaultChar()
        {
            uint result = (uint)ConvertFromUCS(GetDefaultChar());
            return result;
        }

        uint IPlCharset.WriteDefaultChar()
        {
            return this.WriteDefaultChar();
        }

        /// <summary>
        /// The header, line-begin and line-end hooks write nothing in the base class and return 0.
        /// </summary>
        protected internal virtual uint WriteFileHeader()
        {
            uint result = 0;
            return result;
        }

        uint IPlCharset.WriteFileHeader()
        {
            return this.WriteFileHeader();
        }

        protected internal virtual uint WriteLineBegin()
        {
            uint result = 0;
            return result;
        }

        uint IPlCharset.WriteLineBegin()
        {
            return this.WriteLineBegin();
        }

        protected internal virtual uint WriteLineEnd()
        {
            uint result = 0;
            return result;
        }

        uint IPlCharset.WriteLineEnd()
        {
            return this.WriteLineEnd();
        }

        /// <summary>
        /// Copies bytes to the output buffer one at a time, adding fShift to each one, and returns
        /// the input length.
        /// </summary>
        protected internal uint WriteString(byte[] Str)
        {
            TPlCharset tmpThis = this;
            int i;
            byte[] b = new byte[1];
            // A null or empty string writes nothing and returns 0. In that case Buffer does not
            // need to be set.
            uint l = (uint)((Str != null) ? Str.Length : 0);
            if (l > 0)
            {
                i = 0;
                int __end = (int)(l - 1);
                if (i <= __end)
                {
                    __end++;
                    
                    do
                    
                    {
                        // The sum is truncated to a byte, so it wraps. For example, byte 0xFF with
                        // fShift 1 gives 0x100, which is written as 0x00.
                        b[0] = (byte)(Str[i] + fShift);
                        tmpThis.Buffer.Put(b, 0, 1);
                        i++;
                    } while (!(i == __end));
                }
            }
            return l;
        }

        uint IPlCharset.WriteString(byte[] Str)
        {
            return this.WriteString(Str);
        }

        /// <summary>
        /// Static shortcut that goes through the metaclass singleton, so the store is created on
        /// first use.
        /// </summary>
        protected internal static TElStringList GetConversionTablesHashTable()
        {
            return MetaClass.Instance.GetConversionTablesHashTable();
        }

        protected internal static bool AllowSerializationData()
        {
            return MetaClass.Instance.AllowSerializationData();
        }

        /// <summary>
        /// Forwards to IntegerFromBytes on the metaclass singleton.
        /// </summary>
        protected internal static int IntegerFromBytes(byte[] B, int iOffset)
        {
            return MetaClass.fInstance.IntegerFromBytes(B, iOffset);
        }

        public TPlCharset() : base()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first and then stores the byte shift used by
        /// WriteString.
        /// </summary>
        public TPlCharset(int Shift) : this()
        {
            fShift = Shift;
        }

        /// <summary>
        /// The NoInit constructor does nothing extra in the base class. Registry code uses it to
        /// make probe and finalisation instances.
        /// </summary>
        public TPlCharset(bool NoInit) : base()
        {
        }

        /// <summary>
        /// The base class reports that it can convert any code point.
        /// </summary>
        public virtual bool CanConvert(uint Char)
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// The three conversion methods must be overridden. The base versions raise the
        /// AbstractError exception naming the runtime type.
        /// </summary>
        public virtual int ConvertFromUCS(uint Char)
        {
            __Global.AbstractError(GetType().Name, "ConvertFromUCS");
            int result = 0;
            return result;
        }

        public virtual int ConvertToUCS(Stream Stream, out uint Char)
        {
            // The out parameter is given the replacement character before the error, because C#
            // requires every out parameter to be assigned before the method returns.
            Char = (uint)__Global.UCSCharIllegal;
            __Global.AbstractError(GetType().Name, "ConvertToUCS");
            int result = 0;
            return result;
        }

        public virtual int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
        {
            Char = (uint)__Global.UCSCharIllegal;
            __Global.AbstractError(GetType().Name, "ConvertBufferToUCS");
            int result = 0;
            return result;
        }

        /// <summary>
        /// Decodes source bytes into UTF-16 characters by calling ConvertBufferToUCS repeatedly. On
        /// entry DstCount is the free space in characters; on exit it holds the number of
        /// characters written. The return value is the number of source bytes consumed. The caller
        /// must make sure DstOffset plus DstCount fits inside DstBuffer, because only the count is
        /// checked.
        /// </summary>
        public int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, ref char[] DstBuffer, int DstOffset, ref int DstCount)
        {
            uint Ch;
            int cnt;
            int again;
            int result = 0;
            // Empty input returns 0 and reports zero characters written.
            if (SrcCount <= 0)
            {
                DstCount = 0;
                return result;
            }
            again = 0;
            while (true)
            {
                if (SrcCount <= 0)
                    break;
                // cnt is the number of bytes one character used. A result of zero or less means
                // the decoder needs more input, so the loop stops and the bytes so far are
                // returned.
                cnt = ConvertBufferToUCS(SrcBuffer, SrcOffset, SrcCount, IsLastChunk, out Ch);
                if (cnt <= 0)
                    break;
                // Ignore markers consume source bytes and write nothing.
                if (Ch != (uint)__Global.UCSCharIgnore)
                {
                    // Code points at or above 0x110000 are replaced with '?'.
                    if (Ch > (uint)__Global.UCS_Count - 1)
                        Ch = 0x3F;
                    // Code points above the 16-bit range become a surrogate pair. For example,
                    // 0x1F600 minus 0x10000 is 0xF600, which gives a high unit of 0xD83D and a low
                    // unit of 0xDE00.
                    if (Ch > 0xFFFF)
                    {
                        // A pair needs two free slots. When only one is left, the loop stops
                        // without writing half a pair.
                        if (again + 2 > DstCount)
                            break;
                        Ch = Ch - 0x10000;
                        DstBuffer[DstOffset] = (char)(ushort)(Ch >> 10 & 0x3FF | 0xD800);
                        DstBuffer[DstOffset + 1] = (char)(ushort)(Ch & 0x3FF | 0xDC00);
                        DstOffset = DstOffset + 2;
                        again = again + 2;
                    }
                    else
                    {
                        if (again + 1 > DstCount)
                            break;
                        DstBuffer[DstOffset] = (char)(ushort)Ch;
                        DstOffset = DstOffset + 1;
                        again = again + 1;
                    }
                }
                // Source bytes are counted as consumed only after the output space check, so a
                // character that does not fit is left unconsumed for the caller to resend.
                result = result + cnt;
                SrcOffset = SrcOffset + cnt;
                SrcCount = SrcCount - cnt;
            }
            // Reports only the characters actually written, which can be fewer than the space
            // offered.
            DstCount = again;
            return result;
        }

        /// <summary>
        /// Every concrete charset must supply a category. The base version raises the AbstractError
        /// exception, and RegisterCharsetLibrary calls this method for every registered charset.
        /// </summary>
        public virtual string GetCategory()
        {
            __Global.AbstractError(GetType().Name, "GetCategory");
            string result = "";
            return result;
        }

        /// <summary>
        /// The description is empty unless a subclass overrides it.
        /// </summary>
        public virtual string GetDescription()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Takes the text before the first comma of the alias list as the name. If there is no
        /// comma, the whole alias list is the name.
        /// </summary>
        public virtual string GetName()
        {
            int Pos;
            string Aliases = GetAliases();
            Pos = SBStrUtils.__Global.Pos(",", Aliases);
            // The copy starts at 1 with length Pos - 1, so it keeps exactly the characters before
            // the comma that Pos reported.
            if (Pos > 0)
                Aliases = SBStrUtils.__Global.Copy(Aliases, 1, Pos - 1);
            return Aliases;
        }

        /// <summary>
        /// The base class returns its own singleton. The method is virtual, so a subclass can
        /// return the metaclass that matches its type.
        /// </summary>
        public virtual TPlCharset.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        /// <summary>
        /// Writes to this property go through the virtual SetBuffer, not straight to fBuffer.
        /// </summary>
        protected internal IPlConvBuffer Buffer
        {
            get
            {
                return fBuffer;
            }
            set
            {
                SetBuffer(value);
            }
        }
    }

    /// <summary>
    /// One page of a conversion table, holding its characters, high bytes, a prefix bit set, a
    /// character index range and a link to a prior page by index and character. The constructor
    /// stores every argument unchanged.
    /// </summary>
    public struct TPlConversionPage
    {
        public ushort[] Chars;

        public byte[] HiBytes;

        public System.Collections.BitArray Prefixes;

        public byte CharsLoIndex;

        public byte CharsHiIndex;

        public byte PriorPageIndex;

        public byte PriorPageChar;

        public TPlConversionPage(ushort[] aChars, byte[] aHiBytes, System.Collections.BitArray aPrefixes, byte aCharsLoIndex, byte aCharsHiIndex, byte aPriorPageIndex, byte aPriorPageChar)
        {
            Chars = aChars;
            HiBytes = aHiBytes;
            Prefixes = aPrefixes;
            CharsLoIndex = aCharsLoIndex;
            CharsHiIndex = aCharsHiIndex;
            PriorPageIndex = aPriorPageIndex;
            PriorPageChar = aPriorPageChar;
        }
    }

    /// <summary>
    /// Top-level conversion table: a direct-mapped limit, a page count with its page array, a
    /// back-item count and a single-byte lookup array. The shared empty placeholder built by the
    /// static constructor uses zeros and nulls for all five fields.
    /// </summary>
    public struct TPlConversionTable
    {
        public int MaxDirectMapped;

        public int PagesCount;

        public TPlConversionPage[] Pages;

        public uint BackItemsCount;

        public byte[] ToSingleByte;

        public TPlConversionTable(int aMaxDirectMapped, int aPagesCount, TPlConversionPage[] aPages, uint aBackItemsCount, byte[] aToSingleByte)
        {
            MaxDirectMapped = aMaxDirectMapped;
            PagesCount = aPagesCount;
            Pages = aPages;
            BackItemsCount = aBackItemsCount;
            ToSingleByte = aToSingleByte;
        }
    }
}
