/*
 * Describes the version 2 portal message layout, built like the first one: a CMessage subclass
 * with one field per CIE element and enums numbered from 1. It adds a second message-type element
 * with its own enum, a language in PortalVersion, a priority in ProcessInfo, an unsigned id plus a
 * flag in Query, and an InstanceSpecifier element. Two static instances, RxMsg and TxMsg, are
 * created once when the type is initialised and are shared by every caller.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.PortalV2.Private
{
    public class PortalMessage : CMessage
    {
        /// <summary>
        /// Each property returns the same object on every call, so whatever one caller writes into
        /// RxMsg or TxMsg is what the next caller of that property sees.
        /// </summary>
        private static readonly PortalMessage _rx = new PortalMessage();
        public static PortalMessage RxMsg { get { return _rx; } }
        private static readonly PortalMessage _tx = new PortalMessage();
        public static PortalMessage TxMsg { get { return _tx; } }

        public MessageType m_cMessageType;
        public MessageTypeV2 m_cMessageTypeV2;
        public PortalVersion m_cPortalVersion;
        public ProcessInfo m_cProcessInfo;
        public State m_cState;
        public Query m_cRequest;
        public EndPointMsg m_cEndPointMsg;
        public Reason m_cReason;
        public NotTheLastResponse m_cNotTheLastResponse;
        public InstanceSpecifier m_cInstanceSpecifier;

        public enum ELanguage
        {
          lCPlusPlus = 1,
          lCSharp = 2
        };
        public enum EMessageType
        {
          mtIdentification = 1,
          mtStateChange = 2,
          mtNotificationForServer = 3,
          mtMessageFromClient = 4,
          mtSessionFailedAtServer = 5,
          mtMessageFromServer = 6,
          mtObsolete = 7,
          mtNotificationForClient = 8,
          mtSessionFailedAtClient = 9
        };
        /// <summary>
        /// This enum is numbered separately from EMessageType. Value 3 means mtStartSession here
        /// but mtNotificationForServer there, so how a value reads depends on whether it sits in
        /// m_cMessageType or m_cMessageTypeV2.
        /// </summary>
        public enum EMessageTypeV2 
        { 
          mtIdentification = 1,
          mtStateChange = 2,
          mtStartSession = 3,
          mtStopSession = 4,
          mtFailSession = 5,
          mtSessionMessage = 6
        };
        
        public enum EReserved
        {
          eReservedValue = 1
        };
        public enum EState
        {
          stUp = 1,
          stDown = 2,
          stRequestDown = 3,
          stAckDown = 4
        };
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;
        };
        public class MessageTypeV2 : CIE
        {
            public CEnumField<EMessageTypeV2> m_eMessageType;
        };
        public class PortalVersion : CIE
        {
            public CIntField m_iVersion;
            /// <summary>
            /// Adds a language alongside the version number; ELanguage has the two values 1 and 2.
            /// </summary>
            public CEnumField<ELanguage> m_eLanguage;
        };
        public class ProcessInfo : CIE
        {
            public CStringField m_sName;
            public CIntField m_iInstanceNumber;
            public CIntField m_iDistributionNumber;
            public CStringField m_sVersion;
            public CIntField m_iDistributionSize;
            public CStringField m_sInstanceString;
            public CStringField m_sComputerName;
            /// <summary>
            /// Priority is the field that ProcessInfo adds over the first portal layout.
            /// </summary>
            public CIntField m_iPriority;
        };
        public class State : CIE
        {
            public CEnumField<EState> m_eState;
        };
        public class Query : CIE
        {
            public CEnumField<EReserved> m_eReserved;
            /// <summary>
            /// Unlike the Query layout in Cynotor.Ng.Portal.Private, the id here is unsigned 64-bit
            /// and is followed by a boolean field.
            /// </summary>
            public CUInt64Field m_uiId;
            public CBoolField m_bIdCreatedBySender;
        };
        public class EndPointMsg : CIE 
        {
            public CBinaryField m_cMessage;
        };
        public class Reason : CIE
        {
            public CStringField m_sReason;
        };
        public class NotTheLastResponse : CIE { };
        public class InstanceSpecifier : CIE
        {
          public CStringField m_sValue;
        };
    };
}
