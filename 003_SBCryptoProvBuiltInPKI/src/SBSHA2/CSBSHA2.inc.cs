/*
 * Holds one static TSHA512Context value under the TSHA384Context name, left at its default.
 */
using SBTypes;

namespace SBSHA2 {
internal static class TSHA384Context {
public static TSHA512Context Value;
}
}
