/*
 * Keeps a single TCP link for streaming trace text and reconnects it on its own. Start saves host
 * and port, cancels any pending client, live connection or retry timer, and then opens a new
 * client. IClient.Success stores the connection handle and raises StateChange with true.
 * IClient.Failed and IConnection.Stopped arm a 1000 ms timer whose expiry starts another client,
 * so the link keeps retrying until Stop cancels all three handles. Send writes UTF-8 text plus
 * CRLF under a shared lock, and only while a connection handle is held; otherwise the text is
 * dropped.
 */
using System;
using System.IO;
using System.Text;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.Synchronization1;


namespace Cynotor.Ng.LogTrace
{
    public class NetworkTrace: ITimers, IClient, IConnection
    {
        #region internal
        /// <summary>
        /// Created when the type loads; every static member forwards to this one object.
        /// </summary>
        private static NetworkTrace _instance = new NetworkTrace();
        #endregion
        #region Events
        public static event EventHandler<StateChangeEventArgs> StateChange;
        #endregion 


        #region Public

        #region Properties
        /// <summary>
        /// True only from IClient.Success until Stopped, Stop or Start clears the handle; a client
        /// attempt that is still pending does not count.
        /// </summary>
        public static bool Connected { get { return Instance._SystemReferenceConnection != null; } }

        #endregion 

        
        public static void Start(string host, int port) 
        { Instance._Start(host, port); }
        public static void Stop() 
        { Instance._Stop(); }
        #endregion 


        /// <summary>
        /// Callers cannot await this. Each line reaches the network only if a connection is up when
        /// it is sent, because Send drops text otherwise.
        /// </summary>
        public static async void SendStoredTraceFile()
        {
            using (new TraceDisabler())
            {
                Windows.Storage.IStorageFolder localFolder = Windows.Storage.ApplicationData.Current.LocalFolder;
                Windows.Storage.IStorageFile storageFile = await localFolder.GetFileAsync(cynotor.ng.ApplicationName + ".trc");
                var randomAccessStream = await storageFile.OpenReadAsync();
                // The whole file size is passed as the read buffer size.
                using (Stream stream = randomAccessStream.AsStreamForRead((Int32)randomAccessStream.Size))
                {
                    NetworkTrace.Instance.Send("******************************************");
                    // Length here is the file's size in bytes, not its number of lines.
                    NetworkTrace.Instance.Send("* sending {0} bytes", stream.Length);
                    var reader = new StreamReader(stream);
                    var line = null as string;
                    // ReadLine strips each line ending, and Send appends CRLF again, so the
                    // receiver gets one CRLF per line.
                    while ((line = reader.ReadLine()) != null)
                    {
                        NetworkTrace.Instance.Send(line);
                    }
                    NetworkTrace.Instance.Send("##########################################");
                }
            }
        }

        #region Internal 
        internal static NetworkTrace Instance { get { return _instance; } }

        internal NetworkTrace() { }
        /// <summary>
        /// All three handles are cancelled before the new client starts, so a restart never leaves
        /// an older attempt, connection or retry timer running. No StateChange is raised here, even
        /// when a live connection is dropped.
        /// </summary>
        private void _Start(string host, int port)
        {
            // Save information for reconnecting
            _host = host;
            _port = port;
            if (_SystemReferenceClient != null)
            { cynotor.ng.connections.tcp.client.Cancel(_SystemReferenceClient); _SystemReferenceClient = null; }
            if( _SystemReferenceConnection != null )
            { cynotor.ng.connections.tcp.connection.Cancel(_SystemReferenceConnection); _SystemReferenceConnection = null; }
            if (_SystemReferenceTimer != null)
            { cynotor.ng.timersv2.Cancel(_SystemReferenceTimer); _SystemReferenceTimer = null; }

            StartConnection();
        }
        /// <summary>
        /// The new client handle is written through the out argument, and "NetworkTrace" goes with
        /// it as the client reference.
        /// </summary>
        private void StartConnection()
        { cynotor.ng.connections.tcp.client.Start(this, null, out _SystemReferenceClient, _host, _port, DataProtocol.Cynotor, "NetworkTrace"); }
        /// <summary>
        /// Unlike Start, this always raises StateChange with false, even if no connection existed.
        /// </summary>
        private void _Stop()
        {
            // Terminate any pending connection and reconnections
            if (_SystemReferenceClient != null)
            { cynotor.ng.connections.tcp.client.Cancel(_SystemReferenceClient); _SystemReferenceClient = null; }
            if (_SystemReferenceConnection != null)
            { cynotor.ng.connections.tcp.connection.Cancel(_SystemReferenceConnection); _SystemReferenceConnection = null; }
            if (_SystemReferenceTimer != null)
            { cynotor.ng.timersv2.Cancel(_SystemReferenceTimer); _SystemReferenceTimer = null; }

            if (StateChange != null)
            { StateChange(this, new StateChangeEventArgs { Connected = false }); }

        }
        /// <summary>
        /// Locking the shared synchronization object serializes sends with any other code that
        /// takes the same lock.
        /// </summary>
        internal void Send(string TheString)
        {
            lock (cynotor.ng.synchronization)
            using (new TraceDisabler())
            if (_SystemReferenceConnection != null)
            { cynotor.ng.connections.tcp.connection.Send(_SystemReferenceConnection, Encoding.UTF8.GetBytes(TheString + "\r\n")); }
        }
        /// <summary>
        /// For example, Send("* sending {0} bytes", 512) emits "* sending 512 bytes" followed by
        /// CRLF.
        /// </summary>
        internal void Send(string format, params object[] Args)
        { Send(string.Format(format, Args)); }

        #endregion
        #region Private

        /// <summary>
        /// Opaque handles from the timer and TCP layers; a non-null value means that stage is
        /// active, and each is nulled once it ends or is cancelled.
        /// </summary>
        private object _SystemReferenceTimer;
        private object _SystemReferenceClient;
        private object _SystemReferenceConnection;
        /// <summary>
        /// Kept so that timer-driven reconnects reuse the same endpoint.
        /// </summary>
        private string _host;
        private int _port;
        #endregion

        #region ITimers Implementation
        /// <summary>
        /// The timer fires once, so its handle is cleared before the next client attempt starts.
        /// </summary>
        void ITimers.Expired(object SystemReference, object ClientReference)
        { _SystemReferenceTimer = null; StartConnection(); }
        #endregion
        #region IClient Implementation
        /// <summary>
        /// Handing back this object as the connection interface routes Data and Stopped callbacks
        /// to this instance.
        /// </summary>
        void IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interfaceConnection, ref object clientReferenceConnection)
        {
            _SystemReferenceClient = null;
            _SystemReferenceConnection = systemReferenceConnection;
            interfaceConnection = this;
            clientReferenceConnection = "NetworkTrace";

            if (StateChange != null)
            { StateChange(this, new StateChangeEventArgs { Connected = true }); }
        }
        /// <summary>
        /// A failed attempt schedules one retry 1000 ms later through ITimers.Expired.
        /// </summary>
        void IClient.Failed(object systemReferenceClient, object clientReferenceSender, string description)
        { _SystemReferenceClient = null; cynotor.ng.timersv2.Start(1000, this, null, out _SystemReferenceTimer); }
        #endregion
        #region IConnection Implementation
        /// <summary>
        /// Incoming bytes are ignored; the link only carries outbound trace text.
        /// </summary>
        void IConnection.Data(object systemReference, object ClientReference, byte[] Data, int Offset, int Count)
        { }
        /// <summary>
        /// Any drop, normal or abnormal, reports disconnected and retries after 1000 ms.
        /// </summary>
        void IConnection.Stopped(object systemReference, object ClientReference, bool bAbnormal, string abnormalReason)
        {
            _SystemReferenceClient = null;
            _SystemReferenceConnection = null;

            if (StateChange != null)
            { StateChange(this, new StateChangeEventArgs { Connected = false }); }

            cynotor.ng.timersv2.Start(1000, this, null, out _SystemReferenceTimer);
        }
        #endregion

        /// <summary>
        /// Carries the new link state for StateChange; the sender is the singleton instance.
        /// </summary>
        public class StateChangeEventArgs : EventArgs
        {
            public bool Connected { get; set; }
        }

    }
}
