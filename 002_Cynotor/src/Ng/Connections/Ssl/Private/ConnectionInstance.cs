/*
 * Wraps an established TCP connection, held as an opaque handle, in a SecureBlackbox SSL client
 * and connects the two. The constructor registers this object as the TCP connection's interface
 * and subscribes to the client's data and close events. Outgoing payloads get a protocol header in
 * front and go to the SSL client. Incoming plaintext is either split into messages by a
 * StreamDecoder, which calls back through IDataProcessor, or passed raw to the registered
 * IConnection. For the Cynotor protocol, a timer and a response flag form a watchdog that drops
 * the connection when a request goes unanswered. Cancel, an SSL close, a TCP close or a watchdog
 * timeout each clear the shared references.
 */
using System;

namespace Cynotor.Ng.Connections.Ssl.Private
{
    /// <summary>
    /// SSL connection built on a TCP connection reference and a SecureBlackbox client; frames
    /// outgoing data by protocol and runs a watchdog for the Cynotor protocol.
    /// </summary>
    class ConnectionInstance : SslBase, TimersV2.ITimers, IConnection, IDataProcessor
    {
        #region Connection methods

        #region Implementation of IConnection

        /// <summary>
        /// Target for Data and Stopped callbacks. The close and timeout paths report Stopped only
        /// while this is non-null, so once it is cleared no further Stopped report is made.
        /// </summary>
        internal IConnection _ItfConnection = null;
        /// <summary>
        /// Opaque value belonging to the connection's user, passed back unchanged with every Data
        /// and Stopped callback.
        /// </summary>
        internal Object _ClientReference = null;

        /// <summary>
        /// Decides both whether Send writes a header and whether received data goes through the
        /// decoder.
        /// </summary>
        private DataProtocol _DataProtocol = DataProtocol.TwoByteLength;
        /// <summary>
        /// Number of bytes reserved in front of each outgoing payload, set once in the constructor
        /// from DataProtocolHeader.Size.
        /// </summary>
        private int _HeaderSize = 0;
        /// <summary>
        /// Handle of the running watchdog timer; null when there is no watchdog or after it has
        /// been cancelled.
        /// </summary>
        private object _SystemReferenceWatchdogTimer = null;
        /// <summary>
        /// Set by WatchdogResponse and cleared at each timer expiry; if it is still false at an
        /// expiry, the peer let a whole interval pass without answering and the connection is
        /// dropped.
        /// </summary>
        private bool _WatchdogResponseReceived = false;
        /// <summary>
        /// Decoder for Cynotor and Tpkt streams; it reports decoded messages and watchdog frames
        /// back through this object's IDataProcessor methods.
        /// </summary>
        private StreamDecoder _DataProcessor = null;

        /// <summary>
        /// Frames the whole array by shifting the payload right by the header size and writing the
        /// header in front. For example, a header size of 2 and 5 payload bytes give a 7-byte array
        /// with the payload at indexes 2 to 6.
        /// </summary>
        public void Send(byte[] data)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Send"))
            {
                int length = data.Length;
                if (data.Length != _HeaderSize + length)
                {
                    // Array.Resize allocates a new array, so the caller's buffer is left unchanged
                    // whenever a header is added; with a header size of 0, the caller's own array
                    // is sent.
                    Array.Resize<byte>(ref data, _HeaderSize + length);
                }
                // Buffer.BlockCopy copies correctly when source and destination overlap, so the
                // payload moves intact before the header overwrites its first bytes.
                Buffer.BlockCopy(data, 0, data, _HeaderSize, length);
                if (_DataProtocol == DataProtocol.Tpkt || _DataProtocol == DataProtocol.TwoByteLength || _DataProtocol == DataProtocol.Cynotor)
                {
                    // The header is built from the payload length, not from the framed length.
                    Buffer.BlockCopy(DataProtocolHeader.Message(_DataProtocol, length), 0, data, 0, _HeaderSize);
                }
                _secureclient.SendData(data);
            }
        }

        /// <summary>
        /// Only the count bytes from offset are framed; they are copied out first, so the
        /// caller's array is left as it is.
        /// </summary>
        public void Send(byte[] data, int offset, int count)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Send"))
            {
                // ArraySegment throws ArgumentException if offset and count fall outside the
                // array. The copy has exactly count bytes, so the resize below runs only when the
                // header size is not 0.
                data = new ArraySegment<byte>(data, offset, count).ToArray();
                if (data.Length != _HeaderSize + count)
                {
                    Array.Resize<byte>(ref data, _HeaderSize + count);
                }
                if (_DataProtocol == DataProtocol.Tpkt || _DataProtocol == DataProtocol.TwoByteLength || _DataProtocol == DataProtocol.Cynotor)
                {
                    // The shift and the header write happen only for the three framed protocols.
                    Buffer.BlockCopy(data, 0, data, _HeaderSize, count);
                    Buffer.BlockCopy(DataProtocolHeader.Message(_DataProtocol, count), 0, data, 0, _HeaderSize);
                }
                _secureclient.SendData(data);
            }
        }

        public void Cancel()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Cancel"))
            {
                // The interface is cleared before anything is torn down, so the close handlers
                // that may follow make no Stopped report to the caller who cancelled.
                _ItfConnection = null;
                if (_SystemReferenceWatchdogTimer != null)
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceWatchdogTimer);
                    _SystemReferenceWatchdogTimer = null;
                }
                // Dropping the TCP handle makes RemoteEndPoint return the "null" string from now
                // on.
                cynotor.ng.connections.tcp.connection.Cancel(_SystemReferenceConnection);
                _SystemReferenceConnection = null;
            }
        }

        public void Stop()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Stop"))
            {
                // Only the TCP layer is told to stop; this object's fields, including the handle,
                // stay set.
                cynotor.ng.connections.tcp.connection.Stop(_SystemReferenceConnection);
            }
        }

        public void DisableWatchdog()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "DisableWatchdog"))
            {
                // Watchdogs exist only on the Cynotor protocol; the peer is told to stop expecting
                // requests before the local timer is cancelled.
                if (_DataProtocol == DataProtocol.Cynotor)
                {
                    _secureclient.SendData(DataProtocolHeader.WatchdogDisable);
                    if (_SystemReferenceWatchdogTimer != null)
                    {
                        cynotor.ng.timersv2.Cancel(_SystemReferenceWatchdogTimer);
                        _SystemReferenceWatchdogTimer = null;
                    }
                }
                else
                {
                    throw new System.Exception("Only the Cynotor protocol supports watchdogs");
                }
            }
        }
        #endregion

        /// <summary>
        /// Order matters: the header size must be known before any Send, and this object must be
        /// registered with the TCP connection before events can be routed here. For Cynotor, the
        /// first watchdog request goes out at once, so the first timer expiry checks for a response
        /// to it.
        /// </summary>
        internal ConnectionInstance(Object systemReferenceConnection,
                                    DataProtocol Type,
                                    SBSSLClient.TElSSLClient SecureClient)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, ".ctor"))
            {
                _SystemReferenceConnection = systemReferenceConnection;
                _secureclient = SecureClient;

                _DataProtocol = Type;
                _HeaderSize = DataProtocolHeader.Size(_DataProtocol);


                // Makes the TCP layer call back into this object for this connection.
                cynotor.ng.connections.tcp.connection.SetInterface(
                    systemReferenceConnection, this);

                // Hook up events
                _secureclient.OnData += new SBSSLCommon.TSBDataEvent(_secureclient_OnData);
                _secureclient.OnCloseConnection += new SBSSLClient.TSBCloseConnectionEvent(_secureclient_OnCloseConnection);
                _secureclient.OnSend += new SBSSLCommon.TSBSendEvent(_SecureClient_OnSend);
                _secureclient.OnReceive += new SBSSLCommon.TSBReceiveEvent(_SecureClient_OnReceive);

                if (DataProtocol.Cynotor == _DataProtocol)
                {
                    this.SendWatchdog();
                    // Each expiry of this timer arrives in ITimers.Expired, with a null client
                    // reference.
                    cynotor.ng.timersv2.Start(10000, true, this,
                                    null, out _SystemReferenceWatchdogTimer);
                }

                // The decoder gets this object and calls back into it through IDataProcessor.
                _DataProcessor = new StreamDecoder(Type, this);
            }
        }

        private void SendWatchdog()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "SendWatchdog"))
            {
                // The prebuilt request frame goes straight to the SSL client, without Send's
                // framing.
                _secureclient.SendData(DataProtocolHeader.WatchdogRequest);
            }
        }

        /// <summary>
        /// Handles the SSL client's close under the global lock. It releases the TCP connection. If
        /// a caller is still registered, it reports Stopped with the close reason as text, then
        /// closes and releases the SSL client.
        /// </summary>
        void _secureclient_OnCloseConnection(object Sender, SBSSLClient.TSBCloseReason CloseReason)
        {
            lock (cynotor.ng.synchronization)
            {
                using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "_secureclient_OnCloseConnection"))
                {
                    if (_SystemReferenceConnection != null)
                    {
                        cynotor.ng.connections.tcp.connection.Cancel(_SystemReferenceConnection);
                        _SystemReferenceConnection = null;
                    }
                    if (_ItfConnection != null)
                    {
                        _ItfConnection.Stopped(this, _ClientReference, true, CloseReason.ToString());
                        _ClientReference = null;
                        _ItfConnection = null;
                        _SystemReferenceConnection = null;
                        _secureclient.Close(true);
                        _secureclient = null;
                    }
                }
            }
        }

        /// <summary>
        /// Holding the global lock keeps decoding and the callbacks it triggers from interleaving
        /// with other handlers that take the same lock.
        /// </summary>
        public void _secureclient_OnData(object Sender, byte[] Buffer)
        {
            lock (cynotor.ng.synchronization)
            {
                using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "_secureclient_OnData"))
                {
                    // Cynotor and Tpkt streams are split into messages by the decoder; other
                    // protocols pass raw chunks straight to the caller.
                    if (DataProtocol.Cynotor == _DataProtocol ||
                        DataProtocol.Tpkt == _DataProtocol)
                    {
                        _DataProcessor.Decode(Buffer, 0, Buffer.Length);
                    }
                    else
                    {
                        _ItfConnection.Data(this, _ClientReference, Buffer, 0, Buffer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the TCP layer's endpoint text, or the literal string "null" once the TCP handle
        /// has been released.
        /// </summary>
        internal string RemoteEndPoint
        {
            get
            {
                if (_SystemReferenceConnection != null)
                {
                    return cynotor.ng.connections.tcp.connection.RemoteEndPoint(_SystemReferenceConnection);
                }
                else
                {
                    return "null";
                }
            }
        }

        #endregion

        #region Implementation of Cynotor.Ng.TimersV2

        /// <summary>
        /// Runs at each watchdog expiry. If a response arrived since the last expiry, a new request
        /// is sent. Otherwise the timer and TCP connection are cancelled and the caller gets
        /// Stopped with "Watchdog timeout". Example: a request goes out at start and is answered,
        /// so the first expiry sends a second request; if that one gets no answer, the second
        /// expiry drops the connection.
        /// </summary>
        void TimersV2.ITimers.Expired(object systemReference, object clientReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Expired"))
            {
                if (_WatchdogResponseReceived)
                {
                    // The flag is cleared before the next request, so only a response arriving
                    // after this point can keep the connection alive.
                    _WatchdogResponseReceived = false;
                    this.SendWatchdog();
                }
                else
                {
                    cynotor.ng.timersv2.Cancel(_SystemReferenceWatchdogTimer);
                    _SystemReferenceWatchdogTimer = null;
                    cynotor.ng.connections.tcp.connection.Cancel(_SystemReferenceConnection);
                    _SystemReferenceConnection = null;
                    if (_ItfConnection != null)
                    {
                        _ItfConnection.Stopped(this, _ClientReference, true, "Watchdog timeout");
                        _ItfConnection = null;
                    }
                }
            }
        }
        #endregion

        #region Implementation of SslBase
        /// <summary>
        /// Called when the TCP connection closes. It reports Stopped with false and an empty
        /// reason, whereas the SSL close and watchdog paths pass true and a reason text.
        /// </summary>
        protected override void TcpConnectionClosed()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "TcpConnectionClosed"))
            {
                if (_ItfConnection != null)
                {
                    _ItfConnection.Stopped(this, _ClientReference, false, "");
                    _ClientReference = null;
                    _ItfConnection = null;
                    _SystemReferenceConnection = null;
                    _secureclient.Close(true);
                    _secureclient = null;
                }
            }
        }
        #endregion

        #region Implementation of IDataProcessor

        void IDataProcessor.WatchdogDisable()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "WatchdogDisable"))
            {
                throw new NotImplementedException();
            }
        }

        void IDataProcessor.WatchdogRequest()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "WatchdogRequest"))
            {
                throw new NotImplementedException();
            }
        }

        void IDataProcessor.WatchdogResponse()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "WatchdogResponse"))
            {
                // Read and reset by the timer handler in Expired.
                _WatchdogResponseReceived = true;
            }
        }

        void IDataProcessor.Error(string description)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Error"))
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Forwards each message the decoder has split out to the registered caller with its client
        /// reference.
        /// </summary>
        void IDataProcessor.Data(byte[] Data, int Offset, int Count)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.SslConnection, this, "Data"))
            {
                _ItfConnection.Data(this, _ClientReference, Data, Offset, Count);
            }
        }
        #endregion
    }
}
