/*
 * Holds a byte key array and a ushort expanded-key array, both static and null at start.
 */
using SBTypes;

namespace SBIDEA {
internal static class TIDEAKey {
public static byte[] Value = null;
}

internal static class TIDEAExpandedKey {
public static ushort[] Value = null;
}
} // namespace SBIDEA
