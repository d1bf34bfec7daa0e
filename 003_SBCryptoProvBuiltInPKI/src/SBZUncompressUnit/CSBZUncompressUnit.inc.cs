/*
 * Holds one static inflate_state_s value, left at its default.
 */
namespace SBZUncompressUnit {
internal static class inflate_state {
public static inflate_state_s Value;
}
}
