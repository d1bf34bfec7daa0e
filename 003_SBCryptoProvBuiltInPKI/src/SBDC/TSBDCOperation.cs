/*
 * Declares the enumeration TSBDCOperation, whose only member is dcUnknown.
 */
namespace SBDC
{
	public enum TSBDCOperation
	{
		dcUnknown
	}
}
