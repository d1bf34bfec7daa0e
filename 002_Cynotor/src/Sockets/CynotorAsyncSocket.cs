using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;


using Cynotor.Sockets.Parsers;

namespace Cynotor.Sockets
{
	/// <summary>CYNOTOR's new project for async sockets.  The class features Async Connect, Async Send, Async Receive and Async Listen operations, watchdog handling, better data streaming, and better connection and connection state management.  It is compatible with the CynotorProtocol.</summary>
	public partial class CynotorAsyncSocket : IDisposable
	{
		/// <summary>Deinitializes an instance of the CynotorAsyncSocket class.</summary>
		~CynotorAsyncSocket() { }
	}

}
