/*
 * Lists the socket protocols, numbered from 0 in declaration order.
 */
namespace Cynotor.Sockets
{
	public enum AsyncProtocol
	{
		CynotorAsync,
		OldCynotorAsync,
		RawTcp
	}
}
