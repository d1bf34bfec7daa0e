/*
 * Defines the local-access query. The client names a phone number and a country, with the country
 * as NumberPlan.ECountry from Cynotor.Ng.Misc. The reply carries Result.Success and
 * LocalAccessAllowed.Allowed. CcLocalAccess_AllowAccess, value 0, is the only message type.
 */
using Cynotor.Ng.Messaging;
using Cynotor.Ng.Misc;

namespace Messages
{
    /// <summary>
    /// For the local access server: may this number be called through local access in this country?
    /// </summary>
    public class LocalAccessMessage : CMessage
    {
        public static readonly LocalAccessMessage Instance = new LocalAccessMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                CcLocalAccess_AllowAccess,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class PhoneNumber : CIE
        {
            public CStringField Value;
        }

        public class IsoCountryCode : CIE
        {
            public CEnumField<NumberPlan.ECountry> Value;
        }

        public class Result : CIE
        {
            public CBoolField Success;
        }

        /// <summary>
        /// Kept apart from Result, so whether the request succeeded and whether access is allowed
        /// are two flags to read separately.
        /// </summary>
        public class LocalAccessAllowed : CIE
        {
            public CBoolField Allowed;
        }

        public MessageType ieMessageType;
        public PhoneNumber iePhoneNumber;
        public IsoCountryCode ieIsoCountryCode;
        public Result ieResult;
        public LocalAccessAllowed ieLocalAccessAllowed;
    }
}
