using System;

namespace Cynotor.Sockets
{
	/// <summary>Event args passed in the DidListen event for a listening CynotorAsyncSocket.</summary>
	public class CynotorAsyncListenArgs : EventArgs
	{
	}
}
