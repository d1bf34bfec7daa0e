/*
 * Holds a static byte key array and a static byte buffer, both null at start.
 */
using SBUtils;

namespace SBSeed {
internal static class TSEEDKey {
public static byte[] Value = null;
}

internal static class TSEEDBuffer {
public static byte[] Value = null;
}
}
