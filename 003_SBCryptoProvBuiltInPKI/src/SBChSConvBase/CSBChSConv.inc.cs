/*
 * Static holders for charset-conversion state: a uint value, exception and stream slots, charset
 * metaclass references, BitArray prefix sets, byte and ushort tables, and conversion page and
 * table records. Every field is public, static and mutable, so a stored value is seen by all code
 * in the process until it is replaced. Several classes come in same-typed pairs, such as TPlChars
 * and PPlChars, but each is a distinct field: writing TPlChars.Value leaves PPlChars.Value
 * unchanged.
 */
using SBUtils;
using SBConstants;

using System;
using System.Collections;
using System.IO;

namespace SBChSConvBase {
internal static class UCS {
public static uint Value = Convert.ToUInt32(0);
}

/// <summary>
/// This and ElStreamException store exception objects; storing one throws nothing.
/// </summary>
internal static class EPlConvResError {
public static System.Exception Value = null;
}

internal static class TElNativeStream {
public static System.IO.Stream Value = null;
}

internal static class ElStreamException {
public static System.Exception Value = null;
}

internal static class TPlCharsetClass {
public static SBChSConvBase.TPlCharset.MetaClass Value = null;
}

internal static class TPlPrefixes {
public static BitArray Value = null;
}

internal static class PPlPrefixes {
public static BitArray Value = null;
}

internal static class TPlHiBytes {
public static byte[] Value = null;
}

internal static class PPlHiBytes {
public static byte[] Value = null;
}

internal static class TPlChars {
public static ushort[] Value = null;
}

internal static class PPlChars {
public static ushort[] Value = null;
}

/// <summary>
/// With no initializer, Value starts at the default of TPlConversionPage; PPlConversionTable below
/// does the same for its own type.
/// </summary>
internal static class PPlConversionPage {
public static SBChSConvBase.TPlConversionPage Value;
}

internal static class TPlConversionPages {
public static SBChSConvBase.TPlConversionPage[] Value = null;
}

internal static class PPlConversionPages {
public static SBChSConvBase.TPlConversionPage[] Value = null;
}

internal static class TPlUCSToSingleByteTable {
public static byte[] Value = null;
}

internal static class PPlUCSToSingleByteTable {
public static byte[] Value = null;
}

internal static class TPlUCSToMultiByteTable {
public static SBChSConvBase.TPlUCSToMultiByteItem[] Value = null;
}

internal static class PPlUCSToMultiByteTable {
public static SBChSConvBase.TPlUCSToMultiByteItem[] Value = null;
}

internal static class PPlConversionTable {
public static SBChSConvBase.TPlConversionTable Value;
}

internal static class PBytes {
public static byte[] Value = null;
}

internal static class TPlCharsetClassPtr {
public static SBChSConvBase.TPlCharset.MetaClass Value = null;
}
} // namespace SBChSConvBase
