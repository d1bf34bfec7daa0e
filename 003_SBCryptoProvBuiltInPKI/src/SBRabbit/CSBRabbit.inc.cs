/*
 * Holds one static uint array, null at start; nothing here enforces a length.
 */
using SBTypes;

namespace SBRabbit {
internal static class UInt32Array8
{
public static uint[] Value = null;
}

}
