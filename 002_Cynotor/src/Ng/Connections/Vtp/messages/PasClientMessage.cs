/*
 * Declares the PAS message as nested CIE classes, each a group of typed fields (strings, integers,
 * enums, decimals, booleans). At the end it holds one public field per information element, either
 * a single IE or a CIEArray list of them. ieMessageType says whether the message is a request, a
 * response or a reject. Nothing in this class ties the other IEs to a particular kind.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Connections.Vtp.messages
{
    /// <summary>
    /// Exchange with the proxy address server (PAS): the client identifies itself and reports its
    /// statistics, the PAS answers with the proxy, emergency, DNS and option lists or a rejection.
    /// </summary>
    public class PasClientMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;

            public enum EMessageType
            {
                PasInfoRequest,
                PasInfoResponse,
                PasReject,
            }
        }

        /// <summary>
        /// The client version is three integers plus free text. VtpClientMessage declares an IE of
        /// the same shape as a separate type, with lower-case field names.
        /// </summary>
        public class ClientIdentification : CIE
        {
            public CIntField MajorVersion;
            public CIntField MinorVersion;
            public CIntField Build;
            public CStringField Description;
        }

        public class ClientInfo : CIE
        {
            public CStringField UniqueKey;
        }

        public class RejectReason : CIE
        {
            public CStringField Reason;
        }

        /// <summary>
        /// Proxy, EmergencyProxy and FailedProxy have the same two string fields but are distinct
        /// types, one for each of ieProxyList, ieEmergencyList and ieFailedList.
        /// </summary>
        public class Proxy : CIE
        {
            public CStringField Address;
            public CStringField ServiceName;
        }

        public class EmergencyProxy : CIE
        {
            public CStringField Address;
            public CStringField ServiceName;
        }

        public class FailedProxy : CIE
        {
            public CStringField Address;
            public CStringField ServiceName;
        }

        public class Option : CIE
        {
            public CStringField Name;
            public CStringField Value;
        }

        /// <summary>
        /// One DNS answer: the Name that was looked up and its Addresses, each an IP address as a
        /// string plus a port number.
        /// </summary>
        public class CDnsResponse : CIE
        {
            public CStringField Name;
            public CIEArray<Address> Addresses;

            public class Address : CIE
            {
                public CStringField IpAddress;
                public CIntField Port;
            }
        }

        /// <summary>
        /// Statistics for one proxy: which proxy it is (Address, ServiceName), how the connection
        /// ended (ConnectStatus), the thresholds and probe sizes applied, and the roundtrip and
        /// delay measured. Units follow the field-name suffixes (Ms, Bytes); the average and
        /// standard deviation are decimals, the rest integers.
        /// </summary>
        public class ProxyStatisticsRecord : CIE
        {
            public CStringField Address;
            public CStringField ServiceName;
            public CEnumField<EConnectStatus> ConnectStatus;
            public CStringField AdditionalInfo;
            public CIntField SocketError;
            public CIntField AppliedMaxRoundtripThresholdMs;
            public CIntField AppliedMaxDelayThresholdMs;
            public CIntField AppliedNrOfProbePackets;
            public CIntField AppliedPayloadSizeBytes;
            public CIntField MeasuredRoundtripMs;
            public CIntField MeasuredDelayMs;
            public CDecimalField AverageDelayMs;
            public CDecimalField DelayStdDeviation;

            public enum EConnectStatus
            {
                NeverUsed,
                CannotConnect,
                ConnectError,
                DisconnectedByClient,
                DisconnectedInPasSession,
                DisconnectedWhileProbing,
                EmergencyConnect,
                ProbeFailed,
                ProbedAndConnected,
            }
        }

        public class ProxyStatistics : CIE
        {
            public CBoolField Truncated;
            public CIEArray<ProxyStatisticsRecord> RecordList;
        }

        public class AddressRetrieverStatisticsRecord : CIE
        {
            /// <summary>
            /// ProxyRetriever reports Fixed for an emergency proxy taken from the settings, and Dns
            /// for an address found by a DNS lookup of a service name.
            /// </summary>
            public CEnumField<EType> Type;
            public CEnumField<EStatus> Status;
            public CStringField Address;
            public CStringField Description;

            /// <summary>
            /// Where the proxy address came from.
            /// </summary>
            public enum EType
            {
                Unspecified,
                Fixed,
                Dns,
            }

            public enum EStatus
            {
                Unspecified,
                Success,
                Failed,
            }
        }

        public class AddressRetrieverStatistics : CIE
        {
            public CIEArray<AddressRetrieverStatisticsRecord> RecordList;
        }

        /// <summary>
        /// Each field is named ie plus its IE class; the CIEArray fields hold lists, the rest a
        /// single IE each.
        /// </summary>
        public MessageType ieMessageType;
        public ClientIdentification ieClientIdentification;
        public ClientInfo ieClientInfo;
        public RejectReason ieRejectReason;
        public CIEArray<Proxy> ieProxyList;
        public CIEArray<EmergencyProxy> ieEmergencyList;
        public CIEArray<FailedProxy> ieFailedList;
        public CIEArray<Option> ieOptionsList;
        public CIEArray<CDnsResponse> ieDnsResponse;
        public ProxyStatistics ieProxyStatistics;
        public AddressRetrieverStatistics ieAddressRetrieverStatistics;
    }
}
