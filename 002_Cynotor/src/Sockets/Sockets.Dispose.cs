/*
 * Gives each socket class a Dispose that calls GC.SuppressFinalize, with SocketEventArgPool
 * routing it through an empty Dispose(bool). The async result gets its state, its
 * synchronous-completion flag and a completion event.
 */
using System;
using System.Threading;

namespace Cynotor.Sockets
{
	/// <summary>
	/// The disposal and IAsyncResult halves of the socket classes, which hold no resources of their own.
	/// </summary>
	public partial class CynotorAsyncConnection
	{
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		internal partial class Watchdog
		{
			public void Dispose()
			{
				GC.SuppressFinalize(this);
			}
		}
	}

	public partial class CynotorAsyncSocket
	{
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}

	internal sealed partial class CynotorConnectionList
	{
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}

	internal sealed partial class SocketEventArgPool
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
		}
	}

	internal partial class CynotorAsyncSocketAsyncResult
	{
		/// <summary>
		/// Created unsignaled; AsyncWaitHandle hands out this same event rather than a copy.
		/// </summary>
		private readonly ManualResetEvent _Completed = new ManualResetEvent(false);

		public object AsyncState { get; internal set; }

		public WaitHandle AsyncWaitHandle { get { return _Completed; } }

		public bool CompletedSynchronously { get; internal set; }

		/// <summary>
		/// Polls the event with a zero timeout, so reading completion never blocks.
		/// </summary>
		public bool IsCompleted { get { return _Completed.WaitOne(0); } }
	}
}
