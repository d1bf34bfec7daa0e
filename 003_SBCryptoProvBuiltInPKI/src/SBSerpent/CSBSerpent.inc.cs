/*
 * Holds a byte key, a byte buffer and a two-dimensional uint expanded key, all static and all null
 * at start.
 */
using SBUtils;
using SBTypes;

namespace SBSerpent {
internal static class TSerpentKey {
public static byte[] Value = null;
} // TSerpentKey

internal static class TSerpentBuffer {
public static byte[] Value = null;
} // TSerpentBuffer

internal static class TSerpentExpandedKey {
public static uint[,] Value = null;
} // TSerpentExpandedKey
} // namespace SBSerpent
