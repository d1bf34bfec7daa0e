using System;
using Cynotor.Sockets.Parsers;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Cynotor.Sockets
{
	/// <summary>This class provides a uniform obect for recieving async socket connects/accepts, disconnects, receives, and send.</summary>
	public partial class CynotorAsyncConnection : IDisposable
	{
		/// <summary>Deinitializes an instance of the CynotorAsyncConnect class.</summary>
		~CynotorAsyncConnection()
		{

		}

		/// <summary>Implement a watchdog timer that can send out "WdLinkTestRequest" and "WdDisable" messages 
		/// when needed.  Not thread safe, do your own synchronization.</summary>
		internal partial class Watchdog : IDisposable
		{
			/// <summary>
			/// Tracks whether a link test request is still outstanding or has been answered.
			/// </summary>
			enum WdState { wdSent, wdAcknowledged }

			/// <summary>Deinitializes an instance of the Watchdog class.</summary>
			~Watchdog()
			{
			}
		}


		///This is a container class that is used in the Send() operation.  It allows each send operation to have a "notify sender" property, which if set to true, prompts the send thread to notify the (possibly another) thread that was sending data that it has completed (When the remote socket has eaten all the data, not according to MSDN when Send returns!!)
		internal sealed class SendInfo
		{
		}
	}
}
