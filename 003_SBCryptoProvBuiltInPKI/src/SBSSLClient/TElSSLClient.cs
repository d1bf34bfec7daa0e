using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace SBSSLClient
{
	public enum TSBCloseReason
	{
		crError,
		crClean
	}

	public delegate void TSBCloseConnectionEvent(object Sender, TSBCloseReason CloseReason);

	/// <summary>
	/// TLS client engine driven by its owner, which carries the ciphertext: OnSend hands out
	/// what is to go to the peer, OnReceive (called from DataAvailable) pulls what came from it,
	/// OnData delivers the plaintext. The TLS work is System.Net.Security.SslStream running over
	/// an in-memory stream between the two.
	///
	/// Every event is raised on the thread that called Open, DataAvailable, SendData or Close,
	/// before that call returns, in the order the engine produced them; the owner may call
	/// SendData and Close from inside its handlers. The owner makes its calls one at a time
	/// (Cynotor makes them under its shared lock).
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElSSLClient
	{
		// Largest TLS record: 16 KB of payload plus header, padding and MAC.
		private const int MaxRecordSize = 16384 + 2048;

		private enum TItemKind
		{
			Send,
			Open,
			Data,
			Close,
			Validate
		}

		private class TItem
		{
			public TItemKind Kind;
			public byte[] Buffer;
			public TSBCloseReason Reason;
			public SBX509.TElX509Certificate Certificate;
			public bool Validate;
			public bool Done;
		}

		private readonly object FLock = new object();
		private readonly List<TItem> FItems = new List<TItem>();
		private TElSSLPipe FPipe;
		private SslStream FStream;
		private bool FActive;
		private bool FFinished;
		private int FPumpThread;

		public event SBUtils.TNotifyEvent OnOpenConnection;
		public event SBSSLCommon.TSBSendEvent OnSend;
		public event SBSSLCommon.TSBReceiveEvent OnReceive;
		public event SBSSLCommon.TSBDataEvent OnData;
		public event TSBCloseConnectionEvent OnCloseConnection;
		public event SBSSLCommon.TSBCertificateValidateEvent OnCertificateValidate;

		public TElSSLClient()
		{
		}

		/// <summary>
		/// Starts the handshake: the client's first flight goes out through OnSend.
		/// </summary>
		public void Open()
		{
			lock (FLock)
			{
				FItems.Clear();
				FPipe = new TElSSLPipe(this);
				FStream = new SslStream(FPipe, false);
				FActive = true;
				FFinished = false;
			}
			int saved = FPumpThread;
			FPumpThread = Environment.CurrentManagedThreadId;
			try
			{
				RunInline(() => { Run(); });
				Pump(false);
			}
			finally
			{
				FPumpThread = saved;
			}
		}

		/// <summary>
		/// Pulls through OnReceive all the ciphertext the owner holds, then works on it, raising
		/// the events it leads to. After the connection has ended the data is pulled and dropped.
		/// </summary>
		public void DataAvailable()
		{
			int saved = FPumpThread;
			FPumpThread = Environment.CurrentManagedThreadId;
			try
			{
				MemoryStream input = new MemoryStream();
				while (true)
				{
					SBSSLCommon.TSBReceiveEvent handler = OnReceive;
					if (handler == null)
						break;
					byte[] buffer = new byte[MaxRecordSize];
					int written;
					handler(this, ref buffer, MaxRecordSize, out written);
					if (written <= 0)
						break;
					input.Write(buffer, 0, written);
				}
				if (input.Length > 0 && FActive)
				{
					RunInline(() => FPipe.Feed(input.ToArray()));
					Pump(false);
				}
			}
			finally
			{
				FPumpThread = saved;
			}
		}

		/// <summary>
		/// Encrypts Buffer; the records go out through OnSend before this returns.
		/// </summary>
		public void SendData(byte[] Buffer)
		{
			int saved = FPumpThread;
			FPumpThread = Environment.CurrentManagedThreadId;
			try
			{
				try
				{
					FStream.Write(Buffer, 0, Buffer.Length);
				}
				catch (ObjectDisposedException)
				{
					// The peer has closed: the send is dropped.
					return;
				}
				Pump(true);
			}
			finally
			{
				FPumpThread = saved;
			}
		}

		/// <summary>
		/// Ends the connection. Unless Silent, a close_notify alert is sent first through OnSend.
		/// No event is raised after this call.
		/// </summary>
		public void Close(bool Silent)
		{
			if (!FActive)
				return;
			if (!Silent)
			{
				// The stream is gone when the handshake failed or the peer has closed.
				try
				{
					if (FStream.IsAuthenticated)
						FStream.ShutdownAsync().GetAwaiter().GetResult();
				}
				catch (ObjectDisposedException)
				{
				}
				Pump(true);
			}
			lock (FLock)
			{
				FActive = false;
				FItems.Clear();
				Monitor.PulseAll(FLock);
			}
			RunInline(() => FPipe.CloseInput());
		}

		/// <summary>
		/// The handshake, then reading until the peer closes or an error happens. It moves only
		/// as the owner's data reaches the pipe.
		/// </summary>
		private async Task Run()
		{
			TSBCloseReason reason = TSBCloseReason.crError;
			SslStream stream = FStream;
			try
			{
				SslClientAuthenticationOptions options = new SslClientAuthenticationOptions();
				options.TargetHost = "";
				options.RemoteCertificateValidationCallback = ValidateServerCertificate;
				await stream.AuthenticateAsClientAsync(options).ConfigureAwait(false);
				Post(new TItem() { Kind = TItemKind.Open });
				byte[] buffer = new byte[MaxRecordSize];
				int count;
				while ((count = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
				{
					byte[] data = new byte[count];
					System.Buffer.BlockCopy(buffer, 0, data, 0, count);
					Post(new TItem() { Kind = TItemKind.Data, Buffer = data });
				}
				reason = TSBCloseReason.crClean;
			}
			catch (Exception)
			{
				reason = TSBCloseReason.crError;
			}
			lock (FLock)
			{
				Post(new TItem() { Kind = TItemKind.Close, Reason = reason });
				FFinished = true;
				Monitor.PulseAll(FLock);
			}
			stream.Dispose();
		}

		private bool ValidateServerCertificate(object Sender, X509Certificate Certificate, X509Chain Chain, SslPolicyErrors Errors)
		{
			SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate(null);
			if (Certificate != null)
				cert.LoadFromBuffer(Certificate.GetRawCertData());
			TItem item = new TItem() { Kind = TItemKind.Validate, Certificate = cert, Validate = Errors == SslPolicyErrors.None };
			if (!Post(item))
				return false;
			if (Environment.CurrentManagedThreadId == FPumpThread)
				Pump(false, item);
			lock (FLock)
			{
				// The handshake went on to another thread: the owner's thread, waiting in Pump,
				// raises the event and hands the answer back.
				while (!item.Done && FActive)
					Monitor.Wait(FLock);
				return item.Done && item.Validate;
			}
		}

		private bool Post(TItem Item)
		{
			lock (FLock)
			{
				if (!FActive)
					return false;
				FItems.Add(Item);
				Monitor.PulseAll(FLock);
				return true;
			}
		}

		/// <summary>
		/// Runs Action with no synchronization context, so that the SslStream continuations it
		/// releases run on this thread, within the call.
		/// </summary>
		private static void RunInline(Action Action)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				Action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(context);
			}
		}

		/// <summary>
		/// Raises the queued events in order until the engine waits for input from the peer or
		/// has finished. SendsOnly raises only the ciphertext to send and does not wait; Until
		/// stops once that item has been raised.
		/// </summary>
		private void Pump(bool SendsOnly, TItem Until = null)
		{
			while (true)
			{
				TItem item = null;
				lock (FLock)
				{
					while (true)
					{
						if (!FActive)
							return;
						int index = SendsOnly ? FItems.FindIndex(i => i.Kind == TItemKind.Send) : (FItems.Count > 0 ? 0 : -1);
						if (index >= 0)
						{
							item = FItems[index];
							FItems.RemoveAt(index);
							break;
						}
						if (SendsOnly || Until != null || FFinished || FPipe.Waiting)
							return;
						Monitor.Wait(FLock);
					}
				}
				Raise(item);
				if (item == Until)
					return;
			}
		}

		private void Raise(TItem Item)
		{
			switch (Item.Kind)
			{
				case TItemKind.Send:
					SBSSLCommon.TSBSendEvent send = OnSend;
					if (send != null)
						send(this, Item.Buffer);
					break;
				case TItemKind.Open:
					SBUtils.TNotifyEvent open = OnOpenConnection;
					if (open != null)
						open(this);
					break;
				case TItemKind.Data:
					SBSSLCommon.TSBDataEvent data = OnData;
					if (data != null)
						data(this, Item.Buffer);
					break;
				case TItemKind.Close:
					lock (FLock)
					{
						FActive = false;
						FItems.Clear();
						Monitor.PulseAll(FLock);
					}
					TSBCloseConnectionEvent close = OnCloseConnection;
					if (close != null)
						close(this, Item.Reason);
					break;
				case TItemKind.Validate:
					bool validate = Item.Validate;
					try
					{
						SBSSLCommon.TSBCertificateValidateEvent handler = OnCertificateValidate;
						if (handler != null)
							handler(this, Item.Certificate, ref validate);
					}
					finally
					{
						lock (FLock)
						{
							Item.Validate = validate;
							Item.Done = true;
							Monitor.PulseAll(FLock);
						}
					}
					break;
			}
		}

		/// <summary>
		/// The in-memory stream under the SslStream: what it writes is queued for OnSend, what it
		/// reads is what the owner fed in. A read with nothing fed stays pending until Feed or
		/// CloseInput.
		/// </summary>
		private class TElSSLPipe : Stream
		{
			private readonly TElSSLClient FOwner;
			private byte[] FInput = new byte[0];
			private int FInputOffset;
			private bool FInputClosed;
			private TaskCompletionSource<int> FPendingRead;
			private Memory<byte> FPendingBuffer;

			public TElSSLPipe(TElSSLClient Owner)
			{
				FOwner = Owner;
			}

			/// <summary>
			/// True while the SslStream waits for data from the peer.
			/// </summary>
			public bool Waiting
			{
				get
				{
					return FPendingRead != null;
				}
			}

			private int TakeInput(Span<byte> Target)
			{
				int count = Math.Min(Target.Length, FInput.Length - FInputOffset);
				FInput.AsSpan(FInputOffset, count).CopyTo(Target);
				FInputOffset += count;
				return count;
			}

			public void Feed(byte[] Data)
			{
				TaskCompletionSource<int> pending = null;
				int count = 0;
				lock (FOwner.FLock)
				{
					byte[] input = new byte[FInput.Length - FInputOffset + Data.Length];
					Array.Copy(FInput, FInputOffset, input, 0, FInput.Length - FInputOffset);
					Array.Copy(Data, 0, input, FInput.Length - FInputOffset, Data.Length);
					FInput = input;
					FInputOffset = 0;
					if (FPendingRead != null)
					{
						pending = FPendingRead;
						count = TakeInput(FPendingBuffer.Span);
						FPendingRead = null;
						FPendingBuffer = default(Memory<byte>);
					}
				}
				if (pending != null)
					pending.SetResult(count);
			}

			public void CloseInput()
			{
				TaskCompletionSource<int> pending;
				lock (FOwner.FLock)
				{
					FInputClosed = true;
					pending = FPendingRead;
					FPendingRead = null;
					FPendingBuffer = default(Memory<byte>);
				}
				if (pending != null)
					pending.SetResult(0);
			}

			public override ValueTask<int> ReadAsync(Memory<byte> Buffer, CancellationToken CancellationToken = default(CancellationToken))
			{
				lock (FOwner.FLock)
				{
					if (FInputOffset < FInput.Length)
						return new ValueTask<int>(TakeInput(Buffer.Span));
					if (FInputClosed)
						return new ValueTask<int>(0);
					FPendingRead = new TaskCompletionSource<int>();
					FPendingBuffer = Buffer;
					Monitor.PulseAll(FOwner.FLock);
					return new ValueTask<int>(FPendingRead.Task);
				}
			}

			public override Task<int> ReadAsync(byte[] Buffer, int Offset, int Count, CancellationToken CancellationToken)
			{
				return ReadAsync(new Memory<byte>(Buffer, Offset, Count), CancellationToken).AsTask();
			}

			public override int Read(byte[] Buffer, int Offset, int Count)
			{
				return ReadAsync(new Memory<byte>(Buffer, Offset, Count)).AsTask().GetAwaiter().GetResult();
			}

			public override void Write(byte[] Buffer, int Offset, int Count)
			{
				byte[] data = new byte[Count];
				System.Buffer.BlockCopy(Buffer, Offset, data, 0, Count);
				FOwner.Post(new TItem() { Kind = TItemKind.Send, Buffer = data });
			}

			public override ValueTask WriteAsync(ReadOnlyMemory<byte> Buffer, CancellationToken CancellationToken = default(CancellationToken))
			{
				FOwner.Post(new TItem() { Kind = TItemKind.Send, Buffer = Buffer.ToArray() });
				return default(ValueTask);
			}

			public override Task WriteAsync(byte[] Buffer, int Offset, int Count, CancellationToken CancellationToken)
			{
				Write(Buffer, Offset, Count);
				return Task.CompletedTask;
			}

			public override void Flush()
			{
			}

			public override Task FlushAsync(CancellationToken CancellationToken)
			{
				return Task.CompletedTask;
			}

			public override bool CanRead
			{
				get
				{
					return true;
				}
			}

			public override bool CanWrite
			{
				get
				{
					return true;
				}
			}

			public override bool CanSeek
			{
				get
				{
					return false;
				}
			}

			public override long Length
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			public override long Position
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public override long Seek(long Offset, SeekOrigin Origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long Value)
			{
				throw new NotSupportedException();
			}
		}
	}
}
