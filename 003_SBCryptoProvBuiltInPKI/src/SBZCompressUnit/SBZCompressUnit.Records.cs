/*
 * Declares two value types, internal_state_s and config_s, neither of which has any fields.
 */
namespace SBZCompressUnit
{
	public struct internal_state_s
	{
	}

	public struct config_s
	{
	}
}
