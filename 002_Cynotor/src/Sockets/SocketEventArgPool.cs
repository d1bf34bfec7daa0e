using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;


using Cynotor.Queues;

namespace Cynotor.Sockets
{
	//==================================================

	/// <summary>This class creates a pool of reusable CynotorAsyncEventArgs objects for performance.</summary>
	internal sealed partial class SocketEventArgPool : IDisposable
	{
		/// <summary>Deinitializes an instance of the SocketEventArgPool class.</summary>
		~SocketEventArgPool()
		{
			// A finalizer passes false, so the Dispose(bool) overload must release only unmanaged
			// state on this path.
			Dispose( false );
		}
	}

}
