/*
 * Holds one static uint array, null until assigned.
 */
using SBUtils;

namespace SBRIPEMD {
internal static class TRMD160Buffer {
public static uint[] Value = null;
}
}
