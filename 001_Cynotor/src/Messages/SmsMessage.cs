/*
 * Defines the SMS exchange. A request (0) carries ANr, BNr, the text and its character count. The
 * response (1) carries the guid and a Result with an ESmsResult code and an optional error text.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// Sending an SMS through the operator; the reply carries the request's guid.
    /// </summary>
    public class SmsMessage : CMessage
    {
        public static readonly SmsMessage Instance = new SmsMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                MESSAGE_SEND_SMS_REQUEST,
                MESSAGE_SEND_SMS_RESPONSE,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class ANr : CIE
        {
            public CStringField m_sNumber;
        }

        public class BNr : CIE
        {
            public CStringField m_sNumber;
        }

        public class Text : CIE
        {
            public CStringField m_sText;
        }

        /// <summary>
        /// The count is carried as its own CUIntField beside the text, not computed from it in this
        /// class.
        /// </summary>
        public class CharacterCount : CIE
        {
            public CUIntField m_uiCharacterCount;
        }

        /// <summary>
        /// Inside SmsMessage the name Guid resolves to this nested class, so System.Guid must be
        /// written out in full here.
        /// </summary>
        public class Guid : CIE
        {
            public CStringField m_sGuid;
        }

        public class Result : CIE
        {
            public enum ESmsResult
            {
                /// <summary>
                /// RESULT_OK is 0 and the 16 error codes follow as 1 to 16; for example,
                /// RESULT_ERROR_BALANCE_TOO_LOW is 6 and RESULT_ERROR_CARRIER_NOT_SUPPORTED is 15.
                /// </summary>
                RESULT_OK,
                RESULT_ERROR_SYSTEM,
                RESULT_ERROR_EXTRACT_RESULT,
                RESULT_ERROR_DATABASE,
                RESULT_ERROR_MISSING_MANDATORY_PARAMETER,
                RESULT_ERROR_SERVER_ERROR,
                RESULT_ERROR_BALANCE_TOO_LOW,
                RESULT_ERROR_CONNECTION_FAIL,
                RESULT_ERROR_OPERATOR_FAIL,
                RESULT_ERROR_UNSUPPORTED_OPERATOR,
                RESULT_ERROR_NO_ROUTE,
                RESULT_ERROR_OPERATOR_DELIVERY_REPORT_FAIL,
                RESULT_ERROR_SYSTEM_IN_MAINTENANCE,
                RESULT_ERROR_INVALID_TIMEZONE,
                RESULT_ERROR_MAX_SCHEDULE_TIME_EXCEEDED,
                RESULT_ERROR_CARRIER_NOT_SUPPORTED,
                RESULT_ERROR_SERVICE_NOT_ALLOWD_FOR_THIS_LABEL,
            }

            public CEnumField<ESmsResult> m_eResult;
            /// <summary>
            /// A free text held beside the code in the same element.
            /// </summary>
            public CStringField m_sOptionalError;
        }

        public MessageType ieMessageType;
        public ANr ieANr;
        public BNr ieBNr;
        public Text ieText;
        public CharacterCount ieCharacterCount;
        public Guid ieGuid;
        public Result ieResult;
    }
}
