/*
 * Static holders for conversion settings and data: two short values starting at 0, a TElSet left
 * at its default, and object, byte-array and string slots starting null. Classes of the same field
 * type, such as PBytes and TDataPtr, still hold separate fields.
 */
using SBConstants;
using SBStrUtils;
using SBUtils;

using System;
using System.Security.Cryptography;

namespace SBChSConv {
internal static class TPlConvertOption {
public static short Value = Convert.ToInt16(0);
}

internal static class TPlConvertOptions {
public static short Value = Convert.ToInt16(0);
}

internal static class TPlConverterLineStates {
public static SBUtils.TElSet Value;
}

internal static class TUserData {
public static object Value = null;
}

internal static class PBytes {
public static byte[] Value = null;
}

internal static class PAnsiString {
public static byte[] Value = null;
}

internal static class PUnicodeString {
public static string Value = null;
}

internal static class TDataPtr {
public static byte[] Value = null;
}
} // namespace SBChSConv
