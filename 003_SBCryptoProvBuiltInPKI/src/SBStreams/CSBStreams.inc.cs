/*
 * Holds a static Stream reference and a static MemoryStream reference, both null at start.
 */
using SBUtils;
using SBConstants;

using System.IO;

namespace SBStreams {
internal static class TElStream {
public static System.IO.Stream Value = null;
}

internal static class TElMemoryStream {
public static System.IO.MemoryStream Value = null;
}
} // namespace SBStreams
