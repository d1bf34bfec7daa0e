using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Connections.Vtp.messages
{
    /// <summary>
    /// Data of one VTP session (channel): end point data, plain or encrypted, and its
    /// acknowledgement.
    /// </summary>
    public class VtpSessionMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;

            public enum EMessageType
            {
                EndPointData,
                EncryptedEndPointData,
                EndPointDataAck,
            }
        }

        public class EndPointData : CIE
        {
            public CBinaryField binData;
        }

        public class EndPointAckSize : CIE
        {
            public CIntField size;
        }

        public MessageType ieMessageType;
        public EndPointData ieEndPointData;
        public EndPointAckSize ieEndPointAckSize;
    }
}
