/*
 * Defines the geo-call exchange with the GSM proxy. A Request (0) carries GeoRequestInfo with
 * origin, target and an IMSI country code, and may add an ISO country code in its own element. A
 * Response (1) carries the geo number in GeoResponseInfo, and failures are given as a
 * ResponseError.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// Geo call: asks the GSM proxy for a local number through which the destination is reached.
    /// </summary>
    public class GsmProxyMessage : CMessage
    {
        public static readonly GsmProxyMessage Instance = new GsmProxyMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                Request,
                Response,
            }

            public CEnumField<EMessageType> m_eMessageType;
        }

        public class GeoRequestInfo : CIE
        {
            public CStringField m_sOriginationNumber;
            public CStringField m_sTargetDestinationNumber;
            /// <summary>
            /// Two country codes exist, both as CIntField: the IMSI one here and the ISO one in
            /// GeoRequestIsoCountryInfo.
            /// </summary>
            public CIntField m_iImsiCountryCode;
        }

        public class GeoRequestIsoCountryInfo : CIE
        {
            public CIntField m_iIsoCountryCode;
        }

        public class GeoResponseInfo : CIE
        {
            public CStringField m_sGeoNumberToUse;
        }

        public class ResponseError : CIE
        {
            public enum EResponseError
            {
                /// <summary>
                /// The 22 members are valued 0 to 21 in order: ConnectionLost is 0, LowBalance 7,
                /// WebtariffMaxfreecallsReached 12 and GeocallServiceNotAllowedForThisLabel 21.
                /// Because the Webtariff and Geocall groups follow the generic errors, an insertion
                /// anywhere shifts every later value.
                /// </summary>
                ConnectionLost,
                CallDestinationNotSupported,
                HTTPError,
                HTTPTimeout,
                InvalidMccAndSubscribersBillingCountryCombination,
                SystemError,
                UnknownResponseError,
                LowBalance,
                NotFreephoneNumber,
                NumberBlocked,
                NumberNotExists,
                ConditionRed,
                WebtariffMaxfreecallsReached,
                WebtariffDestNotSupported,
                WebtariffLoginFailed,
                WebtariffMaxtariffReached,
                WebtariffTimeout,
                GeocallServerNotAvailable,
                GeocallNoGeonumberForThisArea,
                GeocallServerResponseTimeout,
                GeocallGeonumberNotRecognized,
                GeocallServiceNotAllowedForThisLabel,
            }

            public CEnumField<EResponseError> m_eResponseError;
        }

        public MessageType ieMessageType;
        public GeoRequestInfo ieGeoRequestInfo;
        public GeoRequestIsoCountryInfo ieGeoRequestIsoCountryInfo;
        public GeoResponseInfo ieGeoResponseInfo;
        public ResponseError ieResponseError;
    }
}
