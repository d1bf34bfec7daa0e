using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// A portal session between the client and an agent behind the connection server; the payload
    /// is the encoded message for the agent.
    /// </summary>
    public class PortalMessage : CMessage
    {
        public class MessageType : CIE
        {
            public enum EMessageType
            {
                eSEND_FROM_CLIENT_TO_AGENT,
                RECEIVE,
                RECEIVEFAILED,
                RECEIVESTOPPED,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class SessionId : CIE
        {
            public CBoolField m_bIdCreatedBySender;
            public CUIntField m_uiId;
        }

        public class Payload : CIE
        {
            public CBinaryField Data;
        }

        public class FailDescription : CIE
        {
            public CStringField m_sDescription;
        }

        public MessageType ieMessageType;
        public SessionId ieSessionId;
        public Payload iePayload;
        public FailDescription ieFailDescription;
    }
}
