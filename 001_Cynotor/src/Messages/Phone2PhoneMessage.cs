/*
 * Defines the callback-session message. MessageType lists session start and stop, ring back, and
 * ringing and answer for each side, with B-side calling. CallId identifies the call and ANr and
 * BNr the two sides. Each side has its own charge element, and EndCause and CEndLocation report
 * how and where a session ended.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// A callback session: the server calls the A side, then connects it to the B side.
    /// </summary>
    public class Phone2PhoneMessage : CMessage
    {
        public static readonly Phone2PhoneMessage Instance = new Phone2PhoneMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                /// <summary>
                /// Values run 0 to 7 in order: SESSION_START is 0, RING_BACK 2, A_SIDE_ANSWER 4 and
                /// B_SIDE_ANSWER 7.
                /// </summary>
                PMP2P_TYPE_SESSION_START,
                PMP2P_TYPE_SESSION_STOP,
                PMP2P_TYPE_RING_BACK,
                PMP2P_TYPE_A_SIDE_RINGING,
                PMP2P_TYPE_A_SIDE_ANSWER,
                PMP2P_TYPE_B_SIDE_CALLING,
                PMP2P_TYPE_B_SIDE_RINGING,
                PMP2P_TYPE_B_SIDE_ANSWER,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class CallId : CIE
        {
            public CUIntField m_uiId;
        }

        public class ANr : CIE
        {
            public CStringField m_sNumber;
        }

        public class BNr : CIE
        {
            public CStringField m_sNumber;
        }

        /// <summary>
        /// The caller ID is its own string, separate from the A number.
        /// </summary>
        public class CallerID : CIE
        {
            public CStringField m_sCallerID;
        }

        /// <summary>
        /// Has no fields; only its presence carries meaning.
        /// </summary>
        public class CallerIDPresentationRestricted : CIE
        {
        }

        public class ServiceProcessor : CIE
        {
            public CStringField m_sServiceProcessor;
        }

        /// <summary>
        /// ChargeInfoA and ChargeInfoB have the same fields but are separate classes, so each
        /// side's charge is its own element. Their amounts are CUInt64Field, unlike the CInt64Field
        /// charges of the signaling message.
        /// </summary>
        public class ChargeInfoA : CIE
        {
            public CUInt64Field m_ui64SetupCharge;
            public CUInt64Field m_ui64Tariff;
        }

        public class ChargeInfoB : CIE
        {
            public CUInt64Field m_ui64SetupCharge;
            public CUInt64Field m_ui64Tariff;
        }

        public class EndCause : CIE
        {
            public enum EEndCause
            {
                /// <summary>
                /// NORMAL is 0, BUSY 1 and SERVICE_NOT_ALLOWED_IN_LABEL 7.
                /// </summary>
                PMP2P_END_CAUSE_NORMAL,
                PMP2P_END_CAUSE_BUSY,
                PMP2P_END_CAUSE_NO_ANSWER,
                PMP2P_END_CAUSE_SYSTEM_FAILURE,
                PMP2P_END_CAUSE_NOT_FOUND,
                PMP2P_END_CAUSE_BALANCE_TOO_LOW,
                PMP2P_END_CAUSE_INVALID_NUMBER,
                PMP2P_END_CAUSE_SERVICE_NOT_ALLOWED_IN_LABEL,
            }

            public CEnumField<EEndCause> m_eEndCause;
        }

        public class CEndLocation : CIE
        {
            public enum EEndLocation
            {
                /// <summary>
                /// UNUSED is 0 and A_SIDE 1.
                /// </summary>
                PMP2P_END_LOCATION_UNUSED,
                PMP2P_END_LOCATION_A_SIDE,
            }

            public CEnumField<EEndLocation> m_eEndLocation;
        }

        public MessageType ieMessageType;
        public CallId ieCallId;
        public ANr ieANr;
        public BNr ieBNr;
        public CallerID ieCallerID;
        public CallerIDPresentationRestricted ieCallerIDPresentationRestricted;
        public ServiceProcessor ieServiceProcessor;
        public ChargeInfoA ieChargeInfoA;
        public ChargeInfoB ieChargeInfoB;
        public EndCause ieEndCause;
        public CEndLocation ieEndLocation;
    }
}
