/*
 * Base class that tunnels one raw TCP connection through a VTP TCP proxy and turns the proxy's
 * notifications into calls on abstract tcpSession methods. connect starts the VTP session, and
 * createSession looks up the proxy endpoint under the DNS record name vtptcpproxy. Once the
 * session is up, vtpSessionConnected asks the proxy to open a raw socket to the stored address and
 * port. Proxy notifications arrive in handleData, while write and disconnect send data and close
 * commands through the reused txMessage. Connected tracks whether the link has been reported open,
 * so subclasses get tcpSessionConnected once per opening and tcpSessionDisconnected only after it.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;
using Cynotor.Ng.Connections.Vtp.messages;

namespace Cynotor.Ng.Connections.Vtp.Sessions
{
    public abstract class TcpSession : VtpSession
    {
        /// <summary>
        /// Target of the tunneled TCP connection, sent in the create-connection command. It is not
        /// the proxy's own address.
        /// </summary>
        string address;
        int port;
        VtpPrivate vtpPrivate;

        VtpTcpProxyMessage txMessage = new VtpTcpProxyMessage();
        VtpTcpProxyMessage rxMessage = new VtpTcpProxyMessage();

        /// <summary>
        /// No session interface is passed to the base, and encryptionRequired is forwarded
        /// unchanged.
        /// </summary>
        protected TcpSession(VtpPrivate vtpPrivate, string address, int port, bool encryptionRequired) : base(vtpPrivate, null, encryptionRequired)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Start state: nothing has been reported to the subclass yet.
                Connected = false;
                this.address = address;
                this.port = port;
                this.vtpPrivate = vtpPrivate;
            }
        }

        protected override ChannelInfo createSession()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Retrieve vtp proxy tcp end point from dns 
                VtpSettings.Dns dns = vtpPrivate.getDnsRecord ("vtptcpproxy");
                // A missing DNS record, or a record without an endpoint, makes createSession
                // return null instead of a channel.
                if (dns != null) {
                    VtpSettings.Dns.EndPoint endpoint = dns.Endpoint;
                    if (endpoint != null) {
                        // The proxy address is stored as an integer and converted to text, and the
                        // channel is started as TYPE_TCP.
                        return VtpClientProtocol.txSessionStart (ConnectionReference, Cynotor.Ng.Connections.Vtp.Private.IpAddress.IntToString (endpoint.Address), endpoint.Port, ChannelInfo.ChannelTypeEnum.TYPE_TCP);
                    }
                }
                return null;
            }
        }

        public override void vtpSessionConnected()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // The VTP session being up does not mean the TCP link is. Connected stays false
                // until NotifyConnected arrives in handleData.
                txMessage.Clear();
                // message type
                txMessage.ieMessageType.Present = true;
                txMessage.ieMessageType.m_eMessageType = VtpTcpProxyMessage.MessageType.EMessageType.CmdCreateConnection;
                // create connection
                txMessage.ieCreateConnection.Present = true;
                txMessage.ieCreateConnection.address = address;
                txMessage.ieCreateConnection.port = port;
                txMessage.ieCreateConnection.m_eConnectionType = VtpTcpProxyMessage.CreateConnection.ConnectionType.RawSocket;
                // send it
                sendMessage(txMessage);
            }
        }

        /// <summary>
        /// Called when NotifyConnected arrives while Connected is false.
        /// </summary>
        public abstract void tcpSessionConnected ();

        public override void vtpSessionConnectError (string error)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // The error reaches the subclass only if the TCP link had not yet been reported
                // as connected. An error after that point is not passed on.
                if (!Connected) {
                    tcpSessionConnectError (error);
                }
                // Resetting lets a later NotifyConnected be reported through tcpSessionConnected
                // again.
                Connected = false;
            }
        }

        public abstract void tcpSessionConnectError (string error);

        /// <summary>
        /// A disconnect is reported to the subclass only while Connected is true. After that, the
        /// state is reset either way.
        /// </summary>
        public void vtpSessionDisconnected() 
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                if (Connected) {
                    tcpSessionDisconnected ();
                }
                Connected = false;
            }
        }

        public abstract void tcpSessionDisconnected();

        public abstract void tcpSessionData(byte[] buffer, int length);

        /// <summary>
        /// Ending the VTP session also ends the tunneled link. The reason text is not passed on.
        /// </summary>
        public override void vtpSessionEnded (string reason)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                if (Connected) {
                    tcpSessionDisconnected ();
                }
                Connected = false;
            }
        }

        public override void handleData(byte[] buffer, int length)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                cynotor.ng.logtrace.Trace("Length = {0}", length);
                // A buffer that fails to decode is dropped without a log entry. A decoded message
                // without a type is logged.
                if (rxMessage.Decode(buffer, length))
                {
                    cynotor.ng.logtrace.Trace("Received VtpTcpProxyMessage:\n{0}", rxMessage.ToString ());

                    if (rxMessage.ieMessageType.Present)
                    {
                        switch (rxMessage.ieMessageType.m_eMessageType.Value)
                        {
                            case VtpTcpProxyMessage.MessageType.EMessageType.NotifyConnected:
                                // Stops a repeated NotifyConnected from calling
                                // tcpSessionConnected twice.
                                if (!Connected)
                                {
                                    tcpSessionConnected ();
                                }
                                Connected = true;
                                break;
                            case VtpTcpProxyMessage.MessageType.EMessageType.NotifyConnectError:
                                // A connect error after the link was reported open is not passed
                                // on. It still clears Connected, without calling
                                // tcpSessionDisconnected.
                                if (!Connected)
                                {
                                    tcpSessionConnectError("");
                                }
                                Connected = false;
                                break;
                            case VtpTcpProxyMessage.MessageType.EMessageType.NotifyClosed:
                                if (Connected)
                                {
                                    tcpSessionDisconnected();
                                }
                                Connected = false;
                                break;
                            case VtpTcpProxyMessage.MessageType.EMessageType.NotifyReceivedData:
                                if (rxMessage.ieData.Present)
                                {
                                    // Payload bytes and their length come from the data element.
                                    // Data is forwarded whatever the value of Connected.
                                    tcpSessionData(rxMessage.ieData.data.Value, rxMessage.ieData.data.BufferLength);
                                }
                                else
                                {
                                    cynotor.ng.logtrace.Log("Missing IE: Data");
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        cynotor.ng.logtrace.Log("Missing IE: MessageType");
                    }
                }
            }
        }

        /// <summary>
        /// Has a public setter, so code outside this class can also change the state the
        /// notification checks rely on.
        /// </summary>
        public bool Connected { get; set; }

        public bool connect()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Returns whatever createVtpSession reports. The TCP link itself counts as open
                // only after NotifyConnected.
                return createVtpSession ();
            }
        }

        public void disconnect()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Only asks the proxy to close. Connected is left as is until NotifyClosed or a
                // session end arrives.
                txMessage.Clear();
                // message type
                txMessage.ieMessageType.Present = true;
                txMessage.ieMessageType.m_eMessageType = VtpTcpProxyMessage.MessageType.EMessageType.CmdCloseConnection;
                // send it
                sendMessage(txMessage);
            }
        }

        public void write(byte[] buffer, int length)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                txMessage.Clear();
                // message type
                txMessage.ieMessageType.Present = true;
                txMessage.ieMessageType.m_eMessageType = VtpTcpProxyMessage.MessageType.EMessageType.CmdWriteData;
                // write data
                txMessage.ieData.Present = true;
                // The first length bytes of buffer go into the data element before sending.
                txMessage.ieData.data.Set(buffer, length);
                // send it
                sendMessage(txMessage);
            }
        }
    }
}
