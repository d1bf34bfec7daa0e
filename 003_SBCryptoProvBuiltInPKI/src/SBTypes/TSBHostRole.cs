/*
 * Names the side of a connection: server, client or both.
 */
namespace SBTypes
{
	public enum TSBHostRole
	{
		hrServer,
		hrClient,
		hrBoth
	}
}
