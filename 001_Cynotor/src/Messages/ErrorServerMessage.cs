/*
 * Defines the error-server message. The server's ErrorInfo carries a header, a short text, and a
 * medium and a long text as nested elements. The client's UsedInfo answers with one flag per text.
 * ReportUsage is the only message type, with value 0.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// Error texts the server pushes for the client to show, and the client's report of which of
    /// them it used.
    /// </summary>
    public class ErrorServerMessage : CMessage
    {
        public static readonly ErrorServerMessage Instance = new ErrorServerMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                ReportUsage,
            }

            public CEnumField<EMessageType> eType;
        }

        public class MediumText : CIE
        {
            public CStringField sMediumText;
        }

        public class LongText : CIE
        {
            public CStringField sLongText;
        }

        public class ErrorInfo : CIE
        {
            public enum EErrorType
            {
                Undefined,
            }

            public CStringField sHeader;
            public CStringField sShortText;
            public CEnumField<EErrorType> eErrorType;
            /// <summary>
            /// MediumText and LongText are elements nested inside ErrorInfo rather than plain
            /// string fields like the header and short text.
            /// </summary>
            public MediumText ieMediumText;
            public LongText ieLongText;
        }

        public class UsedInfo : CIE
        {
            /// <summary>
            /// One flag for each of the four texts ErrorInfo can hold.
            /// </summary>
            public CBoolField bHeaderUsed;
            public CBoolField bShortTextUsed;
            public CBoolField bMediumTextUsed;
            public CBoolField bLongTextUsed;
        }

        public class StatisticsInfo : CIE
        {
            public CStringField sUsername;
            /// <summary>
            /// The platform is a plain CIntField, not an enum.
            /// </summary>
            public CIntField iPlatform;
        }

        /// <summary>
        /// Has no fields; only its presence carries meaning.
        /// </summary>
        public class RuleProcessorMessage : CIE
        {
        }

        public MessageType ieMessageType;
        public ErrorInfo ieErrorInfo;
        public UsedInfo ieUsedInfo;
        public StatisticsInfo ieStatisticsInfo;
        public RuleProcessorMessage ieRuleProcessorMessage;
    }
}
