/*
 * Session to the connection server. It resolves the "connectionserver" DNS entry to an address and
 * port, opens a TCP session there, and relays the outcome to an IConnectionServer client together
 * with an opaque client reference. Connected and Data go to the client while the interface is set.
 * A refusal, connect error or end of session is reported once as Failed, after which the interface
 * is dropped and further callbacks are ignored. Cancel drops the interface first, so the client
 * hears nothing after it cancels.
 */
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp.Sessions
{
    public class ConnectionServerSession : VtpSession
    {
        private VtpPrivate _vtpPrivate;
        private IConnectionServer _Interface;
        private object _ClientReference;

        internal ConnectionServerSession(
        VtpPrivate vtpPrivate,
            bool encryptionRequired,
            IConnectionServer interFace,
            object clientReference )
            : base( vtpPrivate, null, encryptionRequired )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, ".ctor" ) )
            {
                _vtpPrivate = vtpPrivate;
                _Interface = interFace;
                _ClientReference = clientReference;
            }
        }

        //--------------------------------------------------------------------------------
        protected override ChannelInfo createSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "createSession" ) )
            {
                // Either a missing record or a record without an endpoint yields null, which makes
                // createVtpSession return false.
                VtpSettings.Dns dnsRecord = _vtpPrivate.getDnsRecord("connectionserver");
                if (dnsRecord != null)
                {
                    VtpSettings.Dns.EndPoint destination = dnsRecord.Endpoint;
                    if (destination != null)
                    {
                        // The endpoint keeps the address as an integer, which is converted to text
                        // for the protocol call; the channel type requested is TCP.
                        return VtpClientProtocol.txSessionStart ( ConnectionReference, IpAddress.IntToString ( destination.Address ), destination.Port, ChannelInfo.ChannelTypeEnum.TYPE_TCP );
                    }
                }
                return null;
            }
        }

        //--------------------------------------------------------------------------------
        public override void cancelVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancelVtpSession" ) )
            {
                // Cleared before the cancel request, so any callback that arrives for this channel
                // afterwards finds no client.
                _Interface = null;
                base.cancelVtpSession ();
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnected ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnected" ) )
            {
                if (_Interface != null)
                {
                  _Interface.Connected(this, _ClientReference);
                }
            }
        }
        
        //--------------------------------------------------------------------------------
        public override void vtpSessionConnectError ( string error )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectError" ) )
            {
                if (_Interface != null)
                {
                  _Interface.Failed(this, _ClientReference, error);
                  // Cleared so the client gets only one failure report, whichever of error,
                  // refusal or end comes first.
                  _Interface = null;
                }
            }
        }

        public override void vtpSessionConnectRefused ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectRefused" ) )
            {
                if (_Interface != null)
                {
                  _Interface.Failed(this, _ClientReference, "Connection refused");
                  _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionEnded(string reason)
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionEnded" ) )
            {
                if (_Interface != null)
                {
                  // The end reason is passed on as a failure, even when the session had connected
                  // successfully.
                  _Interface.Failed(this, _ClientReference, reason);
                  _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void handleData(byte[] buffer, int length)
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "handleData" ) )
            {
                if ( _Interface != null )
                {
                  // The received buffer is handed on unchanged, from offset 0 with the given
                  // length.
                  _Interface.Data(this, _ClientReference, buffer, 0, length);
                }
            }
        }

    }
}
