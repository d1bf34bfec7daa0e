/*
 * Holds a byte key array, a uint expanded-key array and a byte buffer, each in its own static
 * field and each null at start.
 */
using SBUtils;

namespace SBCAST128
{
internal static class TCAST128Key {
public static byte[] Value = null;
}

internal static class TCAST128ExpandedKey {
public static uint[] Value = null;
}

internal static class TCAST128Buffer {
public static byte[] Value = null;
}
}
