/*
 * Declares the web gateway message: one message kind, the Url, a CIEArray of key/value string
 * pairs, the HTTP result code and a binary body.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Connections.Vtp.messages
{
    /// <summary>
    /// Web request through the VTP web gateway: url and parameters out, HTTP result code and body
    /// back.
    /// </summary>
    public class WebGatewayMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;

            public enum EMessageType
            {
                WebRequestData,
            }
        }

        public class Url : CIE
        {
            public CStringField url;
        }

        /// <summary>
        /// KeyValuePair is declared inside the message, so within it the name means this IE and not
        /// System.Collections.Generic.KeyValuePair.
        /// </summary>
        public class KeyValuePair : CIE
        {
            public CStringField key;
            public CStringField value;
        }

        public class HttpResultCode : CIE
        {
            public CIntField resultCode;
        }

        public class BinaryData : CIE
        {
            public CBinaryField data;
        }

        public MessageType ieMessageType;
        public Url ieUrl;
        public CIEArray<KeyValuePair> ieKeyValuePair;
        public HttpResultCode ieHttpResultCode;
        public BinaryData ieBinaryData;
    }
}
