/*
 * Declares the VTP TCP proxy message. ieMessageType picks a client command (Cmd…) or a proxy
 * notification (Notify…), ieCreateConnection gives the address, port and type for a new
 * connection, and ieData carries bytes.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Connections.Vtp.messages
{
    /// <summary>
    /// TCP connection carried through the VTP proxy: commands from the client and notifications
    /// from the proxy.
    /// </summary>
    public class VtpTcpProxyMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;

            public enum EMessageType
            {
                CmdCreateConnection,
                CmdCloseConnection,
                CmdWriteData,
                NotifyConnected,
                NotifyConnectError,
                NotifyClosed,
                NotifyReceivedData,
            }
        }

        public class CreateConnection : CIE
        {
            public CStringField address;
            public CIntField port;
            public CEnumField<ConnectionType> m_eConnectionType;

            /// <summary>
            /// RawSocket is the only connection type declared.
            /// </summary>
            public enum ConnectionType
            {
                RawSocket,
            }
        }

        /// <summary>
        /// A single Data IE serves as the byte payload; no IE is specific to either writing or
        /// receiving.
        /// </summary>
        public class Data : CIE
        {
            public CBinaryField data;
        }

        public MessageType ieMessageType;
        public CreateConnection ieCreateConnection;
        public Data ieData;
    }
}
