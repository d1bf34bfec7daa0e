/*
 * Defines the messages of a VoIP call as nested element types. CallControlMessage is a container
 * whose three parts each hold one whole inner message: simple call control, bearer, or operator
 * signaling. Each inner message declares its elements as nested CIE subclasses and exposes one
 * public field per element. The simple control and signaling messages name their kind through a
 * MessageType element. Enum members take implicit values from 0 in declaration order, so only
 * appending a member keeps the existing numbers.
 */
using Cynotor.Ng.Codecs;
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// A VoIP call's control traffic: the simple call control, and the signaling and bearer parts
    /// that go with it.
    /// </summary>
    public class CallControlMessage : CMessage
    {
        /// <summary>
        /// Wraps a complete SimpleCallControlMessage, with all its own elements, as one element of
        /// the outer message.
        /// </summary>
        public class SimpleCallControlPart : CIE
        {
            public CMessageField<SimpleCallControlMessage> Message;
        }

        public class AdditionalCallControlVoipBearerPart : CIE
        {
            public CMessageField<AdditionalCallControlVoipBearerMessage> Message;
        }

        public class AdditionalCynotorVoipSignalingPart : CIE
        {
            public CMessageField<AdditionalCynotorVoipSignalingMessage> Message;
        }

        /// <summary>
        /// Each part is its own field, so the simple, bearer and signaling contents are set and
        /// read independently.
        /// </summary>
        public SimpleCallControlPart ieSimpleCallControlMessage;
        public AdditionalCallControlVoipBearerPart ieAdditionalCallControlVoipBearerMessage;
        public AdditionalCynotorVoipSignalingPart ieAdditionalCynotorVoipSignalingMessage;
    }

    /// <summary>
    /// Call start, ringing, connect and end.
    /// </summary>
    public class SimpleCallControlMessage : CMessage
    {
        /// <summary>
        /// Created once and shared by every caller, so filling it in one place changes what every
        /// other user of Instance sees.
        /// </summary>
        public static readonly SimpleCallControlMessage Instance = new SimpleCallControlMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                /// <summary>
                /// CallStart is 0, CallRinging 1, CallConnected 2 and CallEnd 3; inserting a member
                /// shifts the numbers of all that follow.
                /// </summary>
                CallStart,
                CallRinging,
                CallConnected,
                CallEnd,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class ANumber : CIE
        {
            public CStringField m_sNumber;
        }

        public class BNumber : CIE
        {
            public CStringField m_sNumber;
        }

        /// <summary>
        /// Has no fields, so the element can mean something only by its presence.
        /// </summary>
        public class ANumberPresentationNotAllowed : CIE
        {
        }

        public class EndCause : CIE
        {
            public enum EEndCause
            {
                /// <summary>
                /// Unknown is 0 and TooLowBalance 4 here, while the signaling message's own
                /// EndCause puts TooLowBalance at 0; the enums are separate types, and mapping one
                /// to the other by number gives a different member.
                /// </summary>
                Unknown,
                NormalClearing,
                Busy,
                NoAnswer,
                TooLowBalance,
            }

            public CEnumField<EEndCause> m_eEndCause;
        }

        public MessageType ieMessageType;
        public ANumber ieANumber;
        public BNumber ieBNumber;
        public ANumberPresentationNotAllowed ieANumberPresentationNotAllowed;
        public EndCause ieEndCause;
    }

    /// <summary>
    /// The operator's signaling of a VoIP call: call reference, DTMF, charges and end cause.
    /// </summary>
    public class AdditionalCynotorVoipSignalingMessage : CMessage
    {
        public static readonly AdditionalCynotorVoipSignalingMessage Instance = new AdditionalCynotorVoipSignalingMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                /// <summary>
                /// Dtmf is 0, ChargeInfo 1 and CallSummary 2.
                /// </summary>
                Dtmf,
                ChargeInfo,
                CallSummary,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class Reference : CIE
        {
            /// <summary>
            /// The ownership flag and the reference number share one element, so both are set and
            /// read together.
            /// </summary>
            public CBoolField m_bReferenceOwner;
            public CUIntField m_uiReference;
        }

        public class ServiceProcessor : CIE
        {
            public CStringField m_sServiceProcessor;
        }

        public class Dtmf : CIE
        {
            public CStringField m_sDtmf;
        }

        /// <summary>
        /// Has no fields; only its presence carries meaning.
        /// </summary>
        public class DtmfGenerationBSideOnly : CIE
        {
        }

        public class TotalChargeForCall : CIE
        {
            public CUIntField m_uiCallDuration;
            /// <summary>
            /// The charges here are CInt64Field, while Phone2PhoneMessage holds its charges in
            /// CUInt64Field, so copying between them crosses two field types.
            /// </summary>
            public CInt64Field m_i64Charge;
        }

        public class ChargeInfo : CIE
        {
            public CInt64Field m_i64SetupCharge;
            public CInt64Field m_i64Tariff;
        }

        public class CurrencyDetails : CIE
        {
            public CStringField m_sCurrency;
            public CInt64Field m_i64CurrencyConversion;
        }

        public class EndCause : CIE
        {
            public enum EEndCause
            {
                /// <summary>
                /// TooLowBalance is 0 and CALL_BACK_END_INVALID_NUMBER 4; the field holding it is
                /// m_eValue, not m_eEndCause as in SimpleCallControlMessage.
                /// </summary>
                TooLowBalance,
                WrongNumber,
                CALL_BACK_END_NOT_FOUND,
                CALL_BACK_END_BALANCE_TOO_LOW,
                CALL_BACK_END_INVALID_NUMBER,
            }

            public CEnumField<EEndCause> m_eValue;
        }

        public MessageType ieMessageType;
        public Reference ieReference;
        public ServiceProcessor ieServiceProcessor;
        public Dtmf ieDtmf;
        public DtmfGenerationBSideOnly ieDtmfGenerationBSideOnly;
        public TotalChargeForCall ieTotalChargeForCall;
        public ChargeInfo ieChargeInfo;
        public CurrencyDetails ieCurrencyDetails;
        public EndCause ieEndCause;
    }

    /// <summary>
    /// The media of a VoIP call: the codecs offered and the address to send to.
    /// </summary>
    public class AdditionalCallControlVoipBearerMessage : CMessage
    {
        public static readonly AdditionalCallControlVoipBearerMessage Instance = new AdditionalCallControlVoipBearerMessage();

        public class PayLoadInfo : CIE
        {
            /// <summary>
            /// ECodec is the one type taken from Cynotor.Ng.Codecs.
            /// </summary>
            public CEnumField<ECodec> m_eCodec;
            public CByteField m_btPayloadType;
            public CUIntField m_uiFrameSize;
        }

        public class MediaAddress : CIE
        {
            public CIpAddressField m_cIPAddress;
            public CUIntField m_uiPort;
        }

        /// <summary>
        /// A CIEArray, so several codecs can be offered, each with its payload type and frame size,
        /// against a single media address.
        /// </summary>
        public CIEArray<PayLoadInfo> iePayLoadInfo;
        public MediaAddress ieMediaAddress;
    }
}
