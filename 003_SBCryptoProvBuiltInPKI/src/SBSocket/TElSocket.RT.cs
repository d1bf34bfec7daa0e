using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace SBSocket
{
	public partial class TElSocket
	{
		/// <summary>
		/// Starts reading the connected socket in the background (unless ActivateReadLoop is off).
		/// What arrives goes to the input spool and signals FRecvDoneFlag; the loop goes on until
		/// the peer closes (an empty read), an error (kept for RTReceive/RTPoll to raise) or
		/// RTStopReceiveLoop.
		/// </summary>
		protected void RTStartReceiveLoop()
		{
			if (!FActivateReadLoop || FSocket == null)
			{
				return;
			}
			var loadOp = FSocket.InputStream.ReadAsync(FReadBuffer, FReadBuffer.Capacity, InputStreamOptions.Partial);
			FLoadOp = loadOp;
			loadOp.Completed = HandleReadCompleted;
		}

		protected void HandleReadCompleted(IAsyncOperationWithProgress<IBuffer, uint> AsyncInfo, AsyncStatus Status)
		{
			// A read that was cancelled or replaced no longer belongs to the loop.
			if (AsyncInfo != FLoadOp)
			{
				return;
			}
			if (Status == AsyncStatus.Completed)
			{
				IBuffer data = AsyncInfo.GetResults();
				if (data.Length > 0)
				{
					byte[] received = data.ToArray();
					WriteToInputSpool(received, 0, received.Length);
					FRecvDoneFlag.Set();
					RTStartReceiveLoop();
				}
				else
				{
					// the peer closed the connection: a waiting RTReceive returns 0 bytes
					FLoadOp = null;
					FRecvDoneFlag.Set();
				}
			}
			else if (Status == AsyncStatus.Error)
			{
				FLastWinRTSocketError = AsyncInfo.ErrorCode;
				FLoadOp = null;
				FRecvDoneFlag.Set();
			}
		}

		/// <summary>
		/// Writes Len bytes of Data from Start and flushes them, waiting up to Timeout ms for each
		/// (0 waits without limit, as in RTReceive). Returns the number of bytes written.
		/// </summary>
		protected int RTSend(byte[] Data, int Start, int Len, int Timeout)
		{
			if (FSocket == null || FSocket.OutputStream == null)
			{
				throw new EElSocketError("Socket not connected");
			}
			uint startTick = (uint)SBUtils.__Global.GetTickCount();
			int result;

			FSendDoneFlag.Reset();
			var sendOp = FSocket.OutputStream.WriteAsync(Data.AsBuffer(Start, Len));
			try
			{
				sendOp.Completed = HandleSendCompleted;
				if (!RTWaitForSendOperation(sendOp, Timeout))
				{
					sendOp.Cancel();
					throw new SocketException("Timeout", SB_SOCKERR_ETIMEDOUT, 0);
				}
				if (sendOp.Status != AsyncStatus.Completed)
				{
					throw sendOp.ErrorCode;
				}
				result = (int)sendOp.GetResults();
			}
			finally
			{
				sendOp.Close();
			}

			FSendDoneFlag.Reset();
			var flushOp = FSocket.OutputStream.FlushAsync();
			try
			{
				flushOp.Completed = HandleFlushCompleted;
				if (!RTWaitForSendOperation(flushOp, Timeout))
				{
					flushOp.Cancel();
					throw new SocketException("Timeout", SB_SOCKERR_ETIMEDOUT, 0);
				}
				if (flushOp.Status != AsyncStatus.Completed)
				{
					throw flushOp.ErrorCode;
				}
			}
			finally
			{
				flushOp.Close();
			}

			// The figures RTWaitForOutboundDataDeliveryFacepalm estimates the close delay from.
			FLastSendTick = (uint)SBUtils.__Global.GetTickCount();
			FTotalDataSent += result;
			FTotalSendTime += SBUtils.__Global.TickDiff(startTick, FLastSendTick);

			if (FExtraDelayAfterSend > 0)
			{
				SBThreading.__Global.Sleep(FExtraDelayAfterSend);
			}
			return result;
		}

		private bool RTWaitForSendOperation(IAsyncInfo Operation, int Timeout)
		{
			if (Operation.Status != AsyncStatus.Started)
			{
				return true;
			}
			if (Timeout == 0)
			{
				return FSendDoneFlag.WaitOne();
			}
			return FSendDoneFlag.WaitOne(Timeout);
		}
	}
}
