/*
 * Wraps one StreamSocket for a chosen DataProtocol, writing framed or raw bytes and delivering
 * received bytes to an IConnection. Reading starts in the constructor and re-arms after every
 * non-empty read. For Cynotor, Tpkt and TwoByteLength, received bytes pass through a StreamDecoder
 * that calls back into the IDataProcessor members here; other protocols go straight to
 * IConnection.Data. SendV2 prepends a header for Tpkt and Cynotor before SendBuffer copies the
 * bytes and writes them asynchronously. A null _socket marks the socket as gone, a null
 * _iConnection marks the owner as told or cancelled, and for Cynotor, Start launches a 10000 ms
 * watchdog timer.
 */
using System;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.TimersV2;

namespace Cynotor.Ng.Connections.Tcp
{
    /// <summary>
    /// Owns one accepted TCP socket: reads in a self-rearming loop, frames outgoing messages for
    /// the Tpkt and Cynotor protocols, and for Cynotor runs a watchdog that drops the socket when a
    /// 10 second period passes with no watchdog response.
    /// </summary>
    public class ConnectionInstance : ITimers, IDataProcessor
    {
        internal StreamSocket                       _socket;
        internal IConnection                        _iConnection;
        /// <summary>
        /// Opaque value handed back as the client reference on every Data and Stopped callback.
        /// </summary>
        internal object                             _ClientReference;
        DataProtocol                                _DataProtocol;
        /// <summary>
        /// Header length for _DataProtocol, fixed in the constructor; SendV2 writes only this many
        /// bytes of the header buffer.
        /// </summary>
        int                                         _HeaderSize;
        /// <summary>
        /// Set when a watchdog response arrives from the peer and cleared at each timer expiry, so
        /// each period must see its own response.
        /// </summary>
        bool                                        _WatchdogResponseReceived;
        /// <summary>
        /// Created with this instance as its processor, so decoded results arrive through the
        /// IDataProcessor members below.
        /// </summary>
        StreamDecoder                               _DataProcessor;
        /// <summary>
        /// Handle from timersv2.Start; it is null when no watchdog timer is running, which the stop
        /// helper relies on.
        /// </summary>
        object                                      _SystemReferenceWatchdogTimer;

        #region IConnection

        public void Send(byte[] data)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Send"))
            {
                // Sends the whole array; a null array fails on data.Length before anything is
                // written.
                Send(data, 0, data.Length);
            }
        }

        public void Send(byte[] data, int offset, int count)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Send"))
            {
                SendV2(data, offset, count);
            }
        }

        public void Cancel()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Cancel"))
            {
                // Clearing the owner first means later failure paths that check it no longer
                // report Stopped after a cancel.
                this._iConnection = null;
                StopWatchdogTimerIfItIsRunning();

                if(_socket != null)
                {
                    _socket.Dispose();
                    _socket = null;     // Will cause the Recieve thread to stop
                }
            }
        }

        public void Stop()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Stop"))
            {
            }
        }
        #endregion

        #region IDataProcessor - disable watchdog
        /// <summary>
        /// Sends the disable marker to the peer and stops the local timer; any protocol other than
        /// Cynotor throws instead.
        /// </summary>
        public void DisableWatchdog()        // otherwise all sessions are logged back in and established again due to watchdog
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "DisableWatchdog"))
            {
                if(_DataProtocol == DataProtocol.Cynotor)
                {
                    // Sends the same marker that, when received here, makes WatchdogDisable stop
                    // the local timer.
                    SendBuffer(DataProtocolHeader.WatchdogDisable);
                    StopWatchdogTimerIfItIsRunning();
                }
                else
                {
                    throw new Exception("Only the Cynotor protocol supports watchdogs");
                }
            }
        }
        #endregion

        private void SendV2(byte[] data, int offset, int count)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "SendV2"))
            {
                // The header and payload calls are both made under the shared lock, so another
                // SendV2 cannot start its own writes between them.
                lock(cynotor.ng.synchronization)
                {
                    if(_socket != null)
                    {
                        // Only Tpkt and Cynotor frames carry a length header; any other protocol sends
                        // the raw bytes unframed.
                        if(_DataProtocol == DataProtocol.Tpkt || _DataProtocol == DataProtocol.Cynotor)
                        {
                            // Example: a 200-byte Cynotor payload first sends a _HeaderSize-byte
                            // header built for count 200, then the 200 payload bytes.
                            SendBuffer(DataProtocolHeader.Message(_DataProtocol, count), 0, _HeaderSize);
                        }
                        SendBuffer(data, offset, count);
                    }
                }
            }
        }

        public void SendBuffer(byte[] data)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "SendBuffer"))
            {
                SendBuffer(data, 0, data.Length);
            }
        }

        public async void SendBuffer(byte[] data, int offset, int count)
        {
            DataWriter dataWriter;
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "SendBuffer"))
            {
                // In case the caller decides he can modify the data
                var TempDataBuffer = new Byte[count];
                // Copies only the count bytes starting at offset, so the array written is exactly
                // the range asked for.
                System.Buffer.BlockCopy(data, offset, TempDataBuffer, 0, count);

                // Nothing is written if the socket has already been disposed and cleared.
                var socket = _socket;
                if(socket == null)
                {
                    return;
                }
                // Uses the local copy checked above, so if _socket is cleared elsewhere between
                // the check and here, this access still has a socket and not a null.
                dataWriter = new DataWriter(socket.OutputStream);
                dataWriter.WriteBytes(TempDataBuffer);
            }

            try
            {
                // Store pushes the buffered bytes to the stream and Flush completes the write;
                // detaching afterwards leaves the socket's output stream open when this writer is
                // dropped.
                await dataWriter.StoreAsync();
                await dataWriter.FlushAsync();
                dataWriter.DetachStream();
            }
            catch(Exception ex)
            {
                // A failed write is reported once as Stopped and the socket disposed, but only
                // while an owner is attached; after Cancel the failure is dropped.
                lock(cynotor.ng.synchronization)
                {
                    using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "SendBuffer"))
                    {
                        if(_iConnection != null)
                        {
                            _iConnection.Stopped(this, _ClientReference, true, ex.Message);
                            if(_socket != null)
                            {
                                _socket.Dispose();
                                _socket = null;     // Will cause the Recieve thread to stop
                            }
                        }
                    }
                }
            }
        }

        private void ReadData(int length)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "ReadData"))
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.TcpConnection, "length", length);
                try
                {
                    if(_socket != null)
                    {
                        Windows.Storage.Streams.Buffer buffer = new Windows.Storage.Streams.Buffer((uint)length);
                        // Partial lets the read complete with whatever has arrived, up to length
                        // bytes, rather than waiting to fill the buffer.
                        var ReadOperation = _socket.InputStream.ReadAsync(buffer, (uint)length, Windows.Storage.Streams.InputStreamOptions.Partial);

                        // Runs when the read finishes, not inside this call, so it takes the
                        // shared lock before touching shared fields.
                        ReadOperation.Completed = delegate(Windows.Foundation.IAsyncOperationWithProgress<IBuffer, uint> asyncAction, Windows.Foundation.AsyncStatus asyncStatus)
                        {
                            lock(cynotor.ng.synchronization)
                            {
                                using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "ReadData"))
                                {
                                    cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.TcpConnection, "asyncStatus     ", asyncStatus);

                                    // Only Error and Completed are handled; any other status
                                    // leaves the switch without starting a new read, which ends
                                    // the read loop.
                                    switch(asyncStatus)
                                    {
                                        case Windows.Foundation.AsyncStatus.Error:
                                            if(_iConnection != null)
                                            {
                                                _iConnection.Stopped(this, _ClientReference, true, "async error");
                                                if(_socket != null)
                                                {
                                                    _socket.Dispose();
                                                    _socket = null;
                                                }
                                            }

                                            break;

                                        case Windows.Foundation.AsyncStatus.Completed:
                                            IBuffer receivedBuffer = asyncAction.GetResults();

                                            var bytesRead = receivedBuffer.Length;
                                            cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.TcpConnection, "bytesRead       ", bytesRead);
                                            // A completed read of zero bytes means the peer closed
                                            // its side of the stream, handled in the else branch.
                                            if(bytesRead > 0)
                                            {
                                                Windows.Storage.Streams.DataReader reader = Windows.Storage.Streams.DataReader.FromBuffer(receivedBuffer);
                                                byte[] data = new byte[bytesRead];
                                                reader.ReadBytes(data);

                                                // The three length-prefixed protocols go through the
                                                // decoder; any other protocol's bytes are delivered
                                                // in the chunks they arrive in.
                                                if(_DataProtocol == DataProtocol.Cynotor ||
                                                   _DataProtocol == DataProtocol.Tpkt ||
                                                   _DataProtocol == DataProtocol.TwoByteLength)
                                                {
                                                    _DataProcessor.Decode(data, 0, (int)bytesRead);
                                                }
                                                else
                                                {
                                                    _iConnection.Data(this, _ClientReference, data, 0, (int)bytesRead);
                                                }
                                                // Re-arms the loop with another read of up to 5000
                                                // bytes; since this happens only after a non-empty
                                                // Completed read, every other outcome ends reading.
                                                ReadData(5000);
                                            }
                                            else
                                            {
                                                if(_iConnection != null)
                                                {
                                                    _iConnection.Stopped(this, _ClientReference, true, "No bytes read");
                                                }

                                                if(_socket != null)
                                                {
                                                    _socket.Dispose();
                                                    _socket = null;     // Will cause the Recieve thread to stop
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        };
                    }
                }
                catch(Exception Exception)
                {
                    // Failures raised while starting the read are reported as Stopped with their
                    // message, and the socket is released.
                    if(_iConnection != null)
                    {
                        _iConnection.Stopped(this, _ClientReference, true, Exception.Message);
                    }

                    if(_socket != null)
                    {
                        _socket.Dispose();
                        _socket = null;     // Will cause the Recieve thread to stop
                    }
                }
            }
        }

        internal ConnectionInstance(StreamSocket socket, DataProtocol dataprotocol)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, ".ctor"))
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.TcpConnection, "SocketHashCode", socket.GetHashCode());
                // The decoder is built first with this instance as its processor; reading then
                // begins right away, before Start, in reads of up to 5000 bytes.
                _DataProcessor = new StreamDecoder(dataprotocol, this);

                _socket = socket;
                _DataProtocol = dataprotocol;
                _HeaderSize = DataProtocolHeader.Size(_DataProtocol);
                ReadData(5000);
            }
        }

        internal bool Start()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Start"))
            {
                cynotor.ng.logtrace.FwTrace(Activity.TcpConnection, "Start receiving data");
                StartReceivingData();

                if(_DataProtocol == DataProtocol.Cynotor)
                {
                    SendWatchdog();
                    // Cynotor only: a request goes out at once, and the 10000 ms timer then checks
                    // at each expiry that a response came back; the handle is kept for
                    // cancellation.
                    cynotor.ng.timersv2.Start(10000, true, this, null, out _SystemReferenceWatchdogTimer);
                }
            }
            // Always reports success; no path in this method produces a different result.
            return true;
        }

        internal string RemoteEndPoint
        {
            get
            {
                return "Unknown";
            }
        }

        #region ITimer

        #region Accessors
        /// <summary>
        /// True once the owner has been detached by Cancel, a watchdog timeout or a decoder error.
        /// </summary>
        bool Canceled
        {
            get    { return _iConnection == null; }
        }

        #endregion

        /// <summary>
        /// The watchdog timer has expired.
        /// </summary>
        /// <param name="SystemReference">The system reference provded when the timer was started.</param>
        /// <param name="ClientReference">The client reference provded when the timer was started.</param>
        void ITimers.Expired(object SystemReference, object ClientReference)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Expired"))
            {
                // Example: at 10 s a response had arrived, so the flag is cleared and a new
                // request sent; at 20 s none had, so the timer is cancelled, the socket disposed
                // and Stopped reported with "watchdog timeout".
                if(_WatchdogResponseReceived == true)
                {
                    _WatchdogResponseReceived = false;
                    SendWatchdog();
                }
                else
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceWatchdogTimer);
                    _SystemReferenceWatchdogTimer = null;

                    if(_socket != null)
                    {
                        _socket.Dispose();
                        _socket = null;     // Will cause the Recieve thread to stop
                    }

                    // The owner is notified at most once here, then detached so later failure
                    // paths stay quiet.
                    if(Canceled == false)
                    {
                        _iConnection.Stopped(this, _ClientReference, true, "watchdog timeout");
                        _iConnection = null;
                    }
                }
            }
        }
        #endregion

        private void SendWatchdog()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "SendWatchdog"))
            {
                SendBuffer(DataProtocolHeader.WatchdogRequest);
            }
        }

        private void StartReceivingData()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "StartReceivingData"))
            {
            }
        }

        private void StopWatchdogTimerIfItIsRunning()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "StopWatchdogTimerIfItIsRunning"))
            {
                // The null check makes repeated calls harmless, as when Cancel follows a watchdog
                // disable.
                if(_SystemReferenceWatchdogTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceWatchdogTimer);
                    _SystemReferenceWatchdogTimer = null;
                }
            }
        }

        #region IDataProcessor

        /// <summary>
        /// Called when the peer sends the disable marker; only the local timer stops and the socket
        /// stays open.
        /// </summary>
        void IDataProcessor.WatchdogDisable()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "WatchdogDisable"))
            {
                StopWatchdogTimerIfItIsRunning();
            }
        }

        void IDataProcessor.WatchdogRequest()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "WatchdogRequest"))
            {
                // Answers a peer's watchdog request at once with the response marker, independent
                // of the local timer.
                SendBuffer(DataProtocolHeader.WatchdogResponse);
            }
        }

        void IDataProcessor.WatchdogResponse()
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "WatchdogResponse"))
            {
                // Only records the response; the next timer expiry reads and clears it.
                _WatchdogResponseReceived = true;
            }
        }

        void IDataProcessor.Error(string description)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Error"))
            {
                // Reports a decoder error once and detaches the owner; the socket itself is left
                // as it is.
                if(Canceled == false)
                {
                    _iConnection.Stopped(this, _ClientReference, true, description);
                    _iConnection = null;
                }
            }
        }

        void IDataProcessor.Data(byte[] Data, int Offset, int Count)
        {
            using(CLogTrace.FwFunctionEntry(Activity.TcpConnection, this, "Data"))
            {
                // Decoded payloads are dropped once the owner is detached.
                if(this._iConnection != null)
                {
                    this._iConnection.Data(this, _ClientReference, Data, Offset, Count);
                }
            }
        }
        #endregion
    }
}
