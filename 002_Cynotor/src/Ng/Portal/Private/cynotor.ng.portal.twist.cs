/*
 * Describes the layout of a portal message. PortalMessage derives from CMessage and holds one
 * public field per information element. Each element is a CIE subclass whose own fields are typed
 * field objects: enum, int, 64-bit int, string and binary. The nested enums list the values the
 * enum fields can take.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Portal.Private
{
    public class PortalMessage : CMessage
    {
        public PortalMessage()
        { 
            // Every PortalMessage sets this flag when it is constructed, before any element is
            // filled in.
            DisableSharedEncodeBuffer = true;
        }

        public MessageType CMessageType;
        public PortalVersion iePortalVersion;
        public ProcessInfo CProcessInfo;
        public State CState;
        public Query CQuery;
        public EndPointMsg CEndPointMsg;
        public Reason CReason;
        public NotTheLastResponse CNotTheLastResponse;

        /// <summary>
        /// Values start at 1 in this and the other enums, so an enum field holding 0 matches none
        /// of the named members.
        /// </summary>
        public enum EMessageType
        {
          mtIdentification = 1,
          mtStateChange = 2,
          mtNotificationForServer = 3,
          mtClientMessage = 4,
          mtServerFailed = 5,
          mtServerMessage = 6,
          mtStopSession = 7,
          mtNotificationForClient = 8
        };
        public enum EReserved
        {
          reservedValue = 1
        };
        public enum EState
        {
          mtUp = 1,
          mtDown = 2,
          mtRequestDown = 3,
          mtAckDown = 4
        };
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> eMesType;
        };
        public class PortalVersion : CIE
        {
            public CIntField iVersion;
        };
        public class ProcessInfo : CIE
        {
            public CStringField sName;
            public CIntField iInstanceNumber;
            public CIntField iDistribution;
            public CStringField sVersion;
            public CIntField iDistributionSize;
            public CStringField sInstanceString;
            public CStringField sComputerName;
        };
        public class State : CIE
        {
            public CEnumField<EState> eState;
        };
        public class Query : CIE
        {
            /// <summary>
            /// Query pairs the reserved marker with a signed 64-bit id.
            /// </summary>
            public CEnumField<EReserved> eReserved;
            public CInt64Field i64QueryId;
        };
        public class EndPointMsg : CIE 
        {
            public CBinaryField binMessage;
        };
        public class Reason : CIE
        {
            public CStringField sReason;
        };
        /// <summary>
        /// An element that declares no fields of its own.
        /// </summary>
        public class NotTheLastResponse : CIE { };
    }
}
