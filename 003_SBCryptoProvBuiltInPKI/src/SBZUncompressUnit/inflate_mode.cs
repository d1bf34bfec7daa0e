/*
 * Declares inflate_mode, an enumeration that defines no named values.
 */
namespace SBZUncompressUnit
{
	public enum inflate_mode
	{
	}
}
