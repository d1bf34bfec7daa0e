/*
 * Wraps one SSL client connection to a proxy and reports its life cycle to VtpPrivate. connect
 * starts an SSL client to the proxy address on port 443 and keeps the returned client handle. The
 * Success callback swaps that handle for a connection handle and calls sslConnected, while Failed
 * clears it and calls sslDisconnected(true). Received bytes go to sslData, and a Stopped event for
 * the current connection clears it and reports sslDisconnected(true). reset cancels whichever
 * handle is still held, and disconnect resets and then passes its flag to sslDisconnected.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Ssl;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp
{
    public class SslConnection : Ssl.IClient, IConnection
    {
        VtpPrivate context;
        /// <summary>
        /// Handle of an SSL client that is still connecting. It is set by connect and cleared by
        /// Success, Failed or reset.
        /// </summary>
        object _systemReferenceClient;

        /// <summary>
        /// Handle of the established connection. It is non-null from Success until Stopped or reset
        /// clears it.
        /// </summary>
        public object SystemReferenceConnection { get; private set; }

        public SslConnection(VtpPrivate context)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                this.context = context;
                this.SystemReferenceConnection = null;
            }
        }

        public void reset()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Each handle is cancelled and then dropped, so a second reset call cancels
                // nothing.
                if (this._systemReferenceClient != null)
                {
                    cynotor.ng.connections.ssl.client.Cancel(this._systemReferenceClient);
                    this._systemReferenceClient = null;
                }
                if (this.SystemReferenceConnection != null)
                {
                    cynotor.ng.connections.ssl.connection.Cancel(this.SystemReferenceConnection);
                    this.SystemReferenceConnection = null;
                }
            }
        }

        /// <summary>
        /// The proxy address is held as an integer and turned into text, and the port is fixed at
        /// 443.
        /// </summary>
        public void connect(VtpSettings.Proxy proxy)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Connect
                cynotor.ng.connections.ssl.client.Start(this, null, out _systemReferenceClient, Cynotor.Ng.Connections.Vtp.Private.IpAddress.IntToString(proxy.Address), 443, DataProtocol.Raw, true, "", "");
            }
        }

        public void disconnect(bool SignalState)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                reset();
                // The caller's flag is forwarded unchanged. The Failed and Stopped callbacks pass
                // true.
                context.sslDisconnected (SignalState);
            }
        }

        void Ssl.IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection, out IConnection interFace, ref object clientReferenceConnection)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // The pending client handle is dropped without cancelling, since a connection now
                // exists.
                this._systemReferenceClient = null;
                this.SystemReferenceConnection = systemReferenceConnection;
                interFace = this;
                // Inform parent that we are and stay connected
                context.sslConnected();
            }
        }

        void Ssl.IClient.Failed(object systemReferenceClient, object clientReferenceClient, string description)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                this._systemReferenceClient = null;
                // Inform parent that we are and stay disconnected
                context.sslDisconnected (true);
            }
        }

        void IConnection.Data(object SystemReference, object ClientReference, byte[] Data, int Offset, int Count)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                context.sslData (Data, Count);
            }
        }

        void IConnection.Stopped(object systemReference, object ClientReference, bool bAbnormal, string abnormalReason)
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this)) {
                // Reference comparison on object: a stop for any other connection, or one arriving
                // after reset cleared the handle, is ignored.
                if (systemReference == this.SystemReferenceConnection)
                {
                    this.SystemReferenceConnection = null;
                    // Inform parent that we are now disconnected but try to reconnect
                    context.sslDisconnected(true);
                }
            }
        }
    }
}
