using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;


using Cynotor.Sockets.Parsers;

namespace Cynotor.Sockets
{
	/// <summary>Provides a replacement for the SocketAsyncEventArgs type.</summary>
	public class CynotorAsyncEventArgs : EventArgs
	{
	}
}
