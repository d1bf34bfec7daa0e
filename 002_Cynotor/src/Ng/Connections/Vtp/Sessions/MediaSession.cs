/*
 * RTP media session. createSession asks the protocol for an RTP session to the given host and
 * port, with a payload type, samples per frame and payload size. Received RTP packets go to the
 * IMedia client together with their sequence number and timestamp. A refusal, connect error or end
 * of session is reported once as Failed, and the interface is then cleared. There is no connect
 * notification, and cancel clears the interface before sending the cancel request, so the client
 * receives nothing afterwards.
 */
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp.Sessions
{
    public class MediaSession : VtpSession
    {
        private VtpPrivate _vtpPrivate;
        private IMedia _Interface;
        private object _ClientReference;
        private string _host;
        /// <summary>
        /// Destination for the RTP session request. The host stays a string here, unlike the
        /// integer endpoints of the DNS-based sessions.
        /// </summary>
        private int _port;

        private byte _payloadType;
        private int _samplesPerFrame;
        /// <summary>
        /// These three media parameters are passed unchanged to txSessionStartRtpRequest and are
        /// not checked here.
        /// </summary>
        private int _payloadSize;

        internal MediaSession(
            VtpPrivate vtpPrivate,
            bool encryptionRequired,
            IMedia interFace,
            object clientReference,
            string ip,
            int port,
            byte payloadType,
            int samplesPerFrame,
            int payloadSize)
            : base( vtpPrivate, null, encryptionRequired )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, ".ctor" ) )
            {
                _vtpPrivate = vtpPrivate;
                _Interface = interFace;
                _ClientReference = clientReference;
                _host = ip;
                _port = port;

                _payloadType = payloadType;
                _samplesPerFrame = samplesPerFrame;
                _payloadSize = payloadSize;
            }
        }

        //--------------------------------------------------------------------------------
        protected override ChannelInfo createSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "createSession" ) )
            {
                // Unlike the TCP sessions, there is no DNS lookup. A null channel from the
                // protocol makes createVtpSession return false.
                return VtpClientProtocol.txSessionStartRtpRequest ( ConnectionReference,  _host, _port, _payloadType, _samplesPerFrame, _payloadSize );
            }
        }

        //--------------------------------------------------------------------------------
        public override void cancelVtpSession ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "cancelVtpSession" ) )
            {
                _Interface = null;
                base.cancelVtpSession ();
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnected ()
        {
            // If the returned channel is an RTP type, createVtpSession calls this straight away.
            // The client first hears from the session through RtpData or Failed.
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnected" ) )
            {
                //no need for notification
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionConnectError ( string error )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectError" ) )
            {
                if ( _Interface != null )
                {
                    _Interface.Failed ( this, _ClientReference, error );
                    _Interface = null;
                }
            }
        }

        public override void vtpSessionConnectRefused ()
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionConnectRefused" ) )
            {
                if ( _Interface != null )
                {
                    _Interface.Failed ( this, _ClientReference, "Connection refused" );
                    _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void vtpSessionEnded ( string reason )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "vtpSessionEnded" ) )
            {
                if ( _Interface != null )
                {
                    _Interface.Failed ( this, _ClientReference, reason );
                    // Cleared after the report, so the client sees at most one Failed, whichever
                    // event comes first.
                    _Interface = null;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public override void handleRtpData ( byte [] buffer, int offset, int length, short sequenceNumber, int timestamp )
        {
            using ( CLogTrace.FwFunctionEntry ( Activity.Vtp, this, "handleRtpData" ) )
            {
                if ( _Interface != null )
                {
                    // Offset and length pass through unchanged, so the client reads the buffer
                    // from offset, not from 0.
                    _Interface.RtpData ( this, _ClientReference, buffer, offset, length, sequenceNumber, timestamp );
                }
            }
        }
    }
}
