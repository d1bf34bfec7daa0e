using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// Addressed to the connection server through a portal session; the payload is the message for
    /// the server it names (error, local access or user server).
    /// </summary>
    public class ConnectionServerMessage : CMessage
    {
        public static readonly ConnectionServerMessage Instance = new ConnectionServerMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                ErrorServer,
                LocalAccessServer,
                UserServer,
                MESSAGE_RELAY_REQUEST,
                ENABLE_CONNECTION,
                TEST_CONNECTION,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class Payload : CIE
        {
            public CBinaryField Data;
        }

        public class Result : CIE
        {
            public CBoolField m_bSuccess;
            public CStringField m_sDescription;
        }

        public MessageType ieMessageType;
        public Payload iePayload;
        public Result ieResult;
    }
}
