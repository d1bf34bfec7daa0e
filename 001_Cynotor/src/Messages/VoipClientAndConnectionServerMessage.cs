using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// The envelope of everything the client and the connection server exchange: each part holds
    /// one message of its kind, plus keep-alive and version.
    /// </summary>
    public class VoipClientAndConnectionServerMessage : CMessage
    {
        public static readonly VoipClientAndConnectionServerMessage Instance = new VoipClientAndConnectionServerMessage();

        public class AckRequest : CIE
        {
        }

        public class AckResponse : CIE
        {
        }

        public class VCCBVersion : CIE
        {
            public CIntField m_iVersionMax;
            public CIntField m_iVersionMin;
        }

        public class ErrorServerPart : CIE
        {
            public CMessageField<ErrorServerMessage> mMessage;
        }

        public class UserAccountPart : CIE
        {
            public CMessageField<UserAccountMessage> Message;
        }

        public class CallControlPart : CIE
        {
            public CMessageField<CallControlMessage> Message;
        }

        public class Phone2PhonePart : CIE
        {
            public CMessageField<Phone2PhoneMessage> Message;
        }

        /// <summary>
        /// The local access part carries the GSM proxy messages.
        /// </summary>
        public class LocalAccessPart : CIE
        {
            public CMessageField<GsmProxyMessage> Message;
        }

        public class SmsPart : CIE
        {
            public CMessageField<SmsMessage> Message;
        }

        public class PortalPart : CIE
        {
            public CMessageField<PortalMessage> Message;
        }

        public AckRequest ieAckRequest;
        public AckResponse ieAckResponse;
        public VCCBVersion ieALVIZAVersion;
        // The debug panel (VtpControl) names the same element so.
        public VCCBVersion ieVCCBVersion { get { return ieALVIZAVersion; } }
        public ErrorServerPart ieErrorServerMessage;
        public UserAccountPart ieUserAccountMessage;
        public CallControlPart ieCallControlMessage;
        public Phone2PhonePart iePhone2PhoneMessage;
        public LocalAccessPart ieLocalAccessMessage;
        public SmsPart ieSmsMessage;
        public PortalPart iePortalMessage;
    }
}
