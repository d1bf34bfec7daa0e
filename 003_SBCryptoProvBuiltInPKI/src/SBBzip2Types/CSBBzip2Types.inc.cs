/*
 * Holds one process-wide Stream reference in a static field, initially null.
 */
using System.IO;

namespace SBBzip2Types {
internal static class TOpenedFile {
public static System.IO.Stream Value = null;
}
} // namespace SBBzip2Types
