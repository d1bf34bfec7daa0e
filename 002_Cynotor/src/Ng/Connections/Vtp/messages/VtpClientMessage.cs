/*
 * Declares the VTP client control message as nested CIE classes plus one field per IE.
 * ieMessageType names one of fourteen kinds, and the other IEs hold the session number, end
 * reason, destination, RTP parameters, echo payload, identification and preferred WAN.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Connections.Vtp.messages
{
    /// <summary>
    /// Control messages between the VTP client and the proxy: identification, session requests
    /// and their outcome, end of session, echo and WAN preference.
    /// </summary>
    public class VtpClientMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;

            public enum EMessageType
            {
                ClientIdentification,
                EchoDataRequest,
                EchoDataResponse,
                EndSession,
                PasServerSessionRequest,
                PreferredWanUpdate,
                SessionRefused,
                ShutdownRequest,
                StopRequest,
                UdpRtpSessionRequest,
                UdpRtpVarPayloadSessionRequest,
                VtpTcpConnectionEstablished,
                VtpTcpConnectionFailed,
                VtpTcpSessionRequest,
            }
        }

        public class SessionNumber : CIE
        {
            public CIntField sessionNumber;
        }

        /// <summary>
        /// The reason for ending a session is carried both as a numeric code and as text.
        /// </summary>
        public class EndSessionReason : CIE
        {
            public CIntField reasonCode;
            public CStringField reason;
        }

        public class DestinationAddress : CIE
        {
            public CStringField address;
            public CIntField port;
        }

        /// <summary>
        /// RtpSessionInfo carries a frame size and a payload size, while RtpVarPayloadSessionInfo
        /// carries a sample count per frame instead; both carry the payload type.
        /// </summary>
        public class RtpSessionInfo : CIE
        {
            public CIntField payloadType;
            public CIntField frameSize;
            public CIntField payloadSize;
        }

        public class RtpVarPayloadSessionInfo : CIE
        {
            public CIntField payloadType;
            public CIntField samplesPerFrame;
        }

        /// <summary>
        /// A single EchoData IE with a raw byte payload exists for both echo kinds, request and
        /// response.
        /// </summary>
        public class EchoData : CIE
        {
            public CBinaryField payload;
        }

        public class ClientIdentification : CIE
        {
            public CIntField majorVersion;
            public CIntField minorVersion;
            public CIntField build;
            public CStringField description;
        }

        public class PreferredWan : CIE
        {
            public CIntField preferredWan;
        }

        /// <summary>
        /// None of these fields is a CIEArray, so each holds at most one IE of its type.
        /// </summary>
        public MessageType ieMessageType;
        public SessionNumber ieSessionNumber;
        public EndSessionReason ieEndSessionReason;
        public DestinationAddress ieDestinationAddress;
        public RtpSessionInfo ieRtpSessionInfo;
        public RtpVarPayloadSessionInfo ieRtpVarPayloadSessionInfo;
        public EchoData ieEchoData;
        public ClientIdentification ieClientIdentification;
        public PreferredWan iePreferredWan;
    }
}
