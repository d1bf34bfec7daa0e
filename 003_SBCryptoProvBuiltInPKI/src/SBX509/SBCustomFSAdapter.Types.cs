/*
 * File access enumerations; only TSBFileShareMode has a member.
 */
namespace SBCustomFSAdapter
{
	public enum TSBFileShareMode
	{
		ssmDenyWrite
	}

	public enum TSBFileType
	{
	}

	public enum TSBFileSeekOrigin
	{
	}
}
