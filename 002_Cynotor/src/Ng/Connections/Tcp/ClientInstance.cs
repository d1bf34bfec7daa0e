/*
 * Opens an outbound TCP socket asynchronously and reports the outcome to an IClient. On failure,
 * Failed is called from a pool thread and the socket is disposed. On success, the socket is
 * wrapped in a ConnectionInstance and handed over through Success. Start's continuation and Cancel
 * share the callback, the client reference and the socket, and a null callback marks an attempt as
 * cancelled.
 */
using System;

using DS = Windows.Networking.Sockets;

namespace Cynotor.Ng.Connections.Tcp
{
    public class ClientInstance
    {
        /// <summary>
        /// Owned here only until Success hands it over; set to null afterwards so that Cancel
        /// cannot dispose a socket the connection is now using.
        /// </summary>
        DS.StreamSocket _socket = null;

        IClient _itfClient = null;
        object _ClientReference = null;
        DataProtocol _DataProtocol = DataProtocol.TwoByteLength;

        /// <summary>
        /// Being async void, Start returns to its caller when the connect is pending, and the
        /// caller cannot await it or observe its exceptions. Keep-alive is set before connecting.
        /// </summary>
        public async void Start(string host, Int32 port,
            DataProtocol dataprotocol,
            IClient itfClient,
            object ClientReference,
            string displayName)
        {


            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Start"))
            {
                _itfClient = itfClient;
                _ClientReference = ClientReference;
                _DataProtocol = dataprotocol;

                _socket = new DS.StreamSocket();
                _socket.Control.KeepAlive = true;
            }
            try
            {
                // The port is passed as a service-name string, the form ConnectAsync takes.
                await _socket.ConnectAsync(
                    new Windows.Networking.HostName(host), 
                    port.ToString());
            }
            catch (Exception ex)
            {
                lock (cynotor.ng.synchronization)
                {
                    // The failure is reported from a separate pool thread, which takes the global
                    // lock itself; the delegate captures the exception.
                    cynotor.ng.threadpool.StartThread("TCPConnectFailThread", delegate
                    {
                        lock (cynotor.ng.synchronization)
                        {
                            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Start"))
                            {
                                if (_itfClient != null)
                                {
                                    _itfClient.Failed(this, _ClientReference, ex.Message);
                                }
                                if (_socket != null)
                                {
                                    _socket.Dispose();
                                    _socket = null;
                                }
                            }
                        }
                    });
                }
                return;
            }

            lock (cynotor.ng.synchronization)
            {
                using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Start"))
                {
                    cynotor.ng.logtrace.FwTrace(LogTrace.Activity.TcpClient, "CONNECTED!!!!!!");
                    if (_itfClient != null)
                    {
                        ConnectionInstance itfConnection = new ConnectionInstance(
                            _socket,
                            _DataProtocol);
                        // Success fills in the connection's interface and client reference through
                        // out and ref, so the connection can reach its caller from the start.
                        _itfClient.Success(this, _ClientReference, itfConnection,
                            out itfConnection._iConnection, ref itfConnection._ClientReference);
                        // Now the client is handling it - no need to catch
                        // exceptions anymore
                        _socket = null;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the callback first makes both continuation paths in Start skip their reports.
        /// Exceptions from disposing the socket are ignored.
        /// </summary>
        public void Cancel()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Cancel"))
            {
                _itfClient = null;
                try
                {
                    if (_socket != null)
                    {
                        _socket.Dispose();
                        _socket = null;
                    }
                }
                catch { }
            }
        }

        private bool Canceled
        {
            get
            {
                return _itfClient == null;
            }
        }

        private void Clear()
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Clear"))
            {
                _itfClient = null;
                _ClientReference = null;
            }
        }
    }
}
