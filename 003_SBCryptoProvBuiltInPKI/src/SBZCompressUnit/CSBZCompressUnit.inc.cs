/*
 * Holds a byte-array slot, a byte starting at 0, and config_s and internal_state_s values.
 * internal_state, deflate_state and internal_state_p are three separate fields of one type.
 */
using System;

namespace SBZCompressUnit {
internal static class charf {
public static byte[] Value = null;
} // charf

internal static class block_state {
public static byte Value = Convert.ToByte(0);
} // block_state

internal static class internal_state {
public static internal_state_s Value;
} // internal_state

internal static class deflate_state {
public static internal_state_s Value;
} // deflate_state

internal static class internal_state_p {
public static internal_state_s Value;
}

internal static class config {
public static config_s Value;
} // config
} // namespace SBZCompressUnit
