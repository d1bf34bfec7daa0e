/*
 * Drives one outgoing SSL connection over a raw TCP client. Start stores the caller's interface
 * and options and opens a TCP client with the Raw protocol. When TCP connects, Success makes this
 * object the TCP connection's receiver, creates the TElSSLClient, hooks its events and opens it.
 * SslBase feeds the TCP bytes to the SSL client and sends its output back over TCP. When the SSL
 * session opens, a ConnectionInstance takes over and the caller's Success is called. A TCP failure
 * or close reports Failed, and Cancel tears everything down. Once RemoveReferences runs, this
 * object makes no further calls to the caller.
 */
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Ssl.Private
{
    public class ClientInstance : SslBase, Tcp.IClient
    {
        /// <summary>
        /// Each new instance copies the current _Counter into TheCounter and then increments it, so
        /// the first instance gets 0.
        /// </summary>
        internal static int _Counter;
        internal int TheCounter;
        private Cynotor.Ng.Connections.Ssl.IClient _iClient;

        private object _ClientReference;

        private DataProtocol _DataProtocol;

        private object _SystemReferenceTcpClient;

        /// <summary>
        /// Lets RemoveEventHandlers unsubscribe only after AddEventHandlers has run, and only once.
        /// </summary>
        private bool _EventHandlersAdded;

        private bool _AllowUntrustedServerCertificate;
        
        internal ClientInstance()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                this.TheCounter = _Counter++;
            }
        }

        public void Start(Cynotor.Ng.Connections.Ssl.IClient itfClient, object ClientReference, string host, int port, DataProtocol dataprotocol, bool allowUntrustedServerCertificate, string displayName, string useClientCertificateWithName)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                this._iClient = itfClient;
                this._ClientReference = ClientReference;
                this._DataProtocol = dataprotocol;
                this._AllowUntrustedServerCertificate = allowUntrustedServerCertificate;

                // The TCP layer is started with Raw, so it hands over unframed bytes for the SSL
                // engine. The caller's dataprotocol is kept in _DataProtocol and applied by
                // ConnectionInstance.
                cynotor.ng.connections.tcp.client.Start(this, ClientReference, out _SystemReferenceTcpClient, host, port, DataProtocol.Raw, "");
            }
        }
        
        public void Cancel()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                // Before TCP connects only the TCP client reference is set. After Success only the
                // connection reference is set, so in each phase exactly one branch applies.
                if (this._SystemReferenceTcpClient != null)
                {
                    cynotor.ng.connections.tcp.client.Cancel(this._SystemReferenceTcpClient);
                    this._SystemReferenceTcpClient = null;
                }

                if (this._SystemReferenceConnection != null)
                {
                    cynotor.ng.connections.tcp.connection.Cancel(this._SystemReferenceConnection);
                    this._SystemReferenceConnection = null;
                }

                this.RemoveEventHandlers();
                this.RemoveReferences();
            }
        }

        /// <summary>
        /// Called by the TCP client once the socket connects. From here the TCP connection delivers
        /// its data and stop events to this object through SslBase.
        /// </summary>
        void Tcp.IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interfaceConnection, ref object clientReferenceConnection)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                // The TCP client has finished, so clearing it keeps Cancel from cancelling it
                // again.
                this._SystemReferenceTcpClient = null;

                interfaceConnection = this;   // Pass this's interface for the connection object
                this._SystemReferenceConnection = systemReferenceConnection;

                this._secureclient = new SBSSLClient.TElSSLClient();

                // Handlers must be attached before Open so that the handshake's sends, receives
                // and certificate check reach this object.
                this.AddEventHandlers();

                this._secureclient.Open();
            }
        }

        /// <summary>
        /// When untrusted certificates are not allowed, Validate is left at the value the SSL
        /// library passed in.
        /// </summary>
        private void OnCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate, ref bool Validate)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
                {
                    if (this._AllowUntrustedServerCertificate)
                    {
                        Validate = true;
                    }
                }
            }
        }

        private void _SecureClient_OnOpenConnection(object Sender)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
                {

                    // A null _iClient means the attempt was already reported or cancelled, so the
                    // late event is ignored.
                    if (this._iClient != null)
                    {
                        // This object's handlers are removed before ConnectionInstance takes over
                        // the same _secureclient.
                        RemoveEventHandlers();

                        ConnectionInstance connectionInstance = new ConnectionInstance(this._SystemReferenceConnection, this._DataProtocol, this._secureclient);

                        // The caller's Success fills the new ConnectionInstance's interface and
                        // client reference through the out and ref arguments.
                        this._iClient.Success(this, this._ClientReference, connectionInstance, out connectionInstance._ItfConnection, ref connectionInstance._ClientReference);

                        // Releases the secure client and TCP connection, which now belong to the
                        // ConnectionInstance.
                        this.RemoveReferences();
                    }
                }
            }
        }

        public void RemoveReferences()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                this._iClient = null;
                this._ClientReference = null;
                this._secureclient = null;
                this._SystemReferenceConnection = null;
                this._SystemReferenceTcpClient = null;
            }
        }

        private void AddEventHandlers()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                _secureclient.OnOpenConnection += _SecureClient_OnOpenConnection;
                _secureclient.OnSend += _SecureClient_OnSend;
                _secureclient.OnReceive += _SecureClient_OnReceive;
                _secureclient.OnCertificateValidate += OnCertificateValidate;
                this._EventHandlersAdded = true;
            }
        }

        public void RemoveEventHandlers()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                if (this._EventHandlersAdded)
                {
                    this._secureclient.OnOpenConnection -= this._SecureClient_OnOpenConnection;
        			this._secureclient.OnSend -= this._SecureClient_OnSend;
        			this._secureclient.OnReceive -= this._SecureClient_OnReceive;
        			this._secureclient.OnCertificateValidate -= this.OnCertificateValidate;
                    this._EventHandlersAdded = false;
                }
            }
        }

        /// <summary>
        /// The TCP connect attempt failed. This is reported to the caller only while the attempt is
        /// still pending, and the references are then dropped so it is reported once.
        /// </summary>
        void Tcp.IClient.Failed(object systemReferenceClient, object clientReferenceSender, string description)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                if (this._iClient != null)
                {
                    this._iClient.Failed(this, this._ClientReference, description);

                    this.RemoveReferences();
                }
            }
        }

        /// <summary>
        /// Reached from SslBase when the TCP connection stops before the SSL session opens. The
        /// caller is told first, then the SSL client is closed and unhooked.
        /// </summary>
        protected override void TcpConnectionClosed()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                if (this._iClient != null)
                {
                    this._iClient.Failed(this, this._ClientReference, "The connection was closed");
                    this._secureclient.Close(true);

                    this.RemoveEventHandlers();
                    this.RemoveReferences();
                }
            }
        }
    }
}
