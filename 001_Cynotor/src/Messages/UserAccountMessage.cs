/*
 * Defines the account message between the client and the connection server as a flat set of
 * elements. A single MessageType element, typed by the class-level EMessageType rather than an
 * enum nested in MessageType, tells the kind of message. Every other element sits beside it as its
 * own field. Contacts, profile numbers and labels are lists held in CIEArray fields. Some enums
 * here are used elsewhere: VoipClientContact.EPhoneNrType by PhoneNrInfo and PhoneNr, and
 * VersionInformation.EPlatform by VerificationServerMessage.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// Account traffic between the client and the connection server: logon, profile, balance,
    /// contacts, labels, verification and feedback.
    /// </summary>
    public class UserAccountMessage : CMessage
    {
        /// <summary>
        /// Shared outgoing message; every sender clears it first.
        /// </summary>
        public static readonly UserAccountMessage Instance = new UserAccountMessage();

        /// <summary>
        /// Values run 0 to 24 in declaration order: UserAccount is 0, eBalanceInformation 5,
        /// CREATE_USER_REQUEST 17 and V2_BE_FE_VERIFY_STOP_IND 24. The V2 members come last, so
        /// appending keeps every earlier value.
        /// </summary>
        public enum EMessageType
        {
            UserAccount,
            eLogRequest,
            eAccessAllowed,
            eLoginAndPasswordResponse,
            eUserResponse,
            eBalanceInformation,
            eVoipClientContact,
            eLastVoipClientContact,
            eCallStateInfo,
            eContact,
            eLabelInfo,
            ePhoneNrVerification,
            eCallerIdInfo,
            eSocialNetworkLogonRequest,
            eSocialNetworkLogonResponse,
            eVERIFY_CURRENT_PHONE_NR,
            eVERIFY_CURRENT_PHONE_NR_RESULT,
            CREATE_USER_REQUEST,
            CREATE_USER_RESPONSE,
            LABEL_INFO_REQUEST,
            V2_BE_FE_SET_PHONE_NR_REQ,
            V2_BE_FE_STORE_FEEDBACK_FORM_REQ,
            V2_BE_FE_VERIFY_START_REQ,
            V2_BE_FE_VERIFY_START_IND,
            V2_BE_FE_VERIFY_STOP_IND,
        }

        public enum EError
        {
            /// <summary>
            /// eVERIFICATION_CODE_INCORRECT is 0 and V2_VERIFY_HANGUP 7. No member stands for
            /// success, so m_eError is read together with m_bSuccess in Result.
            /// </summary>
            eVERIFICATION_CODE_INCORRECT,
            V2_VERIFY_FAILED,
            V2_VERIFY_NO_ANSWER,
            V2_VERIFY_NUMBER_BUSY,
            V2_VERIFY_TOO_MANY_ATTEMPTS,
            V2_VERIFY_MOBILE_ONLY,
            V2_SMS_SENDING_FAILED,
            V2_VERIFY_HANGUP,
        }

        public class MessageType : CIE
        {
            public CEnumField<EMessageType> m_eMessageType;
        }

        public class UserResponse : CIE
        {
            public enum EResponse
            {
                /// <summary>
                /// eOk is 0 and eAccountNameOrPasswordIsInvalid 1; a free description travels
                /// beside the code.
                /// </summary>
                eOk,
                eAccountNameOrPasswordIsInvalid,
            }

            public CEnumField<EResponse> m_eResponse;
            public CStringField m_sDescription;
        }

        public class PasswordNonce : CIE
        {
            /// <summary>
            /// The nonce string and a tick count share one element, so they are set and read
            /// together.
            /// </summary>
            public CStringField m_cNonceValue;
            public CUInt64Field m_uc64TimerTick;
        }

        public class UserInfo : CIE
        {
            public CStringField m_cUserName;
            /// <summary>
            /// The password is held in a CPasswordField, a field type of its own, unlike the
            /// CStringField of the user name.
            /// </summary>
            public CPasswordField m_cPassword;
        }

        public class UserName : CIE
        {
            public CStringField m_sUserName;
        }

        public class DisplayName : CIE
        {
            public CStringField m_sDisplayName;
        }

        public class WxxInfo : CIE
        {
            public CUIntField m_iWxxProductNr;
        }

        public class VoipInNr : CIE
        {
            public CStringField m_sPhoneNr;
        }

        public class Country : CIE
        {
            /// <summary>
            /// The country is a plain int here, while LocalAccessMessage types its country as
            /// NumberPlan.ECountry.
            /// </summary>
            public CIntField m_iCountry;
        }

        public class Options : CIE
        {
            public CBoolField m_bVoipCall;
            public CBoolField m_bLocalAccess;
            public CBoolField m_bPhone2Phone;
            public CBoolField m_bSMS;
            public CBoolField m_bCallerID;
        }

        public class Result : CIE
        {
            public CBoolField m_bSuccess;
            public CStringField m_sError;
            public CEnumField<EError> m_eError;
        }

        public class Balance : CIE
        {
            /// <summary>
            /// The amount is a CInt64Field, and the currency is a separate string in the same
            /// element.
            /// </summary>
            public CInt64Field m_i64Balance;
            public CStringField m_sCurrency;
        }

        public class FacebookAccessProperties : CIE
        {
            public CStringField m_sAccessToken;
            public CStringField m_sUserId;
        }

        public class VersionInformation : CIE
        {
            public enum EPlatform
            {
                /// <summary>
                /// WINDOWS_PHONE_8 is 0 and WinRT 1. VerificationServerMessage.Platform reuses this
                /// enum, so changing it changes that message too.
                /// </summary>
                WINDOWS_PHONE_8,
                WinRT,
            }

            /// <summary>
            /// The version is split into three CUIntField parts beside the application id and
            /// platform.
            /// </summary>
            public CStringField m_sApplicationId;
            public CUIntField m_uiMajor;
            public CUIntField m_uiMinor;
            public CUIntField m_uiBuild;
            public CEnumField<EPlatform> m_ePlatform;
        }

        public class ApplicationInfo : CIE
        {
            public CStringField m_sName;
            public CStringField m_sVersion;
        }

        public class ConnectionType : CIE
        {
            public enum EConnectionType
            {
                /// <summary>
                /// Unknown is 0, Wired 1, Wlan 2 and Wwan 3.
                /// </summary>
                Unknown,
                Wired,
                Wlan,
                Wwan,
            }

            public CEnumField<EConnectionType> m_eConnectionType;
            public CStringField m_sDescription;
        }

        public class DeviceIdentifier : CIE
        {
            public CStringField m_sDeviceIdentifier;
        }

        public class DevicePlatformInformation : CIE
        {
            public CStringField m_sVersion;
        }

        public class DeviceModelInformation : CIE
        {
            public CStringField m_sModel;
        }

        public class Language : CIE
        {
            public enum ELanguageType
            {
                /// <summary>
                /// ThreeLetterFormat, value 0, is the only member, and one type field covers both
                /// the app and the device language strings.
                /// </summary>
                ThreeLetterFormat,
            }

            public CEnumField<ELanguageType> m_eLanguageType;
            public CStringField m_sAppLanguage;
            public CStringField m_sDeviceLanguage;
        }

        public class EmailAddress : CIE
        {
            public CStringField m_sEmailAddress;
        }

        public class ClientReference : CIE
        {
            public CUIntField m_uiRequestNr;
        }

        public class Feedback : CIE
        {
            public enum EApplicationType
            {
                /// <summary>
                /// V2_MOBILEVOIP_CHINESE is 0, V2_SOFTDIALER 1 and V2_MOBICALLS 2.
                /// </summary>
                V2_MOBILEVOIP_CHINESE,
                V2_SOFTDIALER,
                V2_MOBICALLS,
            }

            /// <summary>
            /// Sent as the number the user picked in the feedback form.
            /// </summary>
            public enum EIssueType
            {
            }

            /// <summary>
            /// EIssueType declares no members, so any value in m_eIssueType comes from casting an
            /// int, and C# accepts any int in that cast.
            /// </summary>
            public CEnumField<EApplicationType> m_eApplicationType;
            public CEnumField<EIssueType> m_eIssueType;
            public CStringField m_sUserName;
            public CStringField m_sUserFeedBack;
        }

        public class VerificationCode : CIE
        {
            public CStringField m_sVerificationCode;
        }

        /// <summary>
        /// A contact of the user's calling-service address book.
        /// </summary>
        public class VoipClientContact : CIE
        {
            public enum EPhoneNrType
            {
                /// <summary>
                /// Unspecified is 0 through Fax at 5. UserServerMessage declares its own
                /// EPhoneNrType with the same members in the same order, so the numbers match, yet
                /// the types differ and converting needs a cast.
                /// </summary>
                Unspecified,
                Home,
                Office,
                Mobile,
                Voip,
                Fax,
            }

            public CStringField m_sFirstName;
            public CStringField m_sMiddleName;
            public CStringField m_sLastName;
            public CStringField m_sCompanyName;
            /// <summary>
            /// Each number's type is held in the second array rather than beside the number, so the
            /// two arrays stay in step only through the code that fills them.
            /// </summary>
            public CFieldArray<CStringField> m_asPhoneNumber;
            public CFieldArray<CEnumField<EPhoneNrType>> m_aePhoneNrType;
        }

        /// <summary>
        /// A number of the user's profile, as the server stores it.
        /// </summary>
        public class PhoneNrInfo : CIE
        {
            public CStringField m_sPhoneNr;
            /// <summary>
            /// The verified flag is what PhoneNrInfo has beyond PhoneNr.
            /// </summary>
            public CBoolField m_bVerified;
            public CEnumField<VoipClientContact.EPhoneNrType> m_ePhoneNrType;
        }

        /// <summary>
        /// A number the client asks the server to store or verify.
        /// </summary>
        public class PhoneNr : CIE
        {
            public CStringField m_sPhoneNr;
            public CEnumField<VoipClientContact.EPhoneNrType> m_ePhoneNrType;
        }

        public class LabelInfo : CIE
        {
            /// <summary>
            /// The three ids are CUIntField values; the list of these travels in ieLabelInfo.
            /// </summary>
            public CUIntField m_uiProduct;
            public CUIntField m_uiBrand;
            public CUIntField m_uiWxxProduct;
            public CStringField m_sDescription;
        }

        public MessageType ieMessageType;
        public UserResponse ieUserResponse;
        public PasswordNonce iePasswordNonce;
        public UserInfo ieUserInfo;
        public UserName ieUserName;
        public DisplayName ieDisplayName;
        public WxxInfo ieWxxInfo;
        public VoipInNr ieVoipInNr;
        public Country ieCountry;
        public Options ieOptions;
        public Result ieResult;
        public Balance ieBalance;
        public FacebookAccessProperties ieFacebookAccessProperties;
        public VersionInformation ieVersionInformation;
        public ApplicationInfo ieApplicationInfo;
        public ConnectionType ieConnectionType;
        public DeviceIdentifier ieDeviceIdentifier;
        public DevicePlatformInformation ieDevicePlatformInformation;
        public DeviceModelInformation ieDeviceModelInformation;
        public Language ieLanguage;
        public EmailAddress ieEmailAddress;
        public ClientReference ieClientReference;
        public Feedback ieFeedback;
        public VerificationCode ieVerificationCode;
        /// <summary>
        /// Unlike the single-element fields above, these four fields each hold a list of elements.
        /// </summary>
        public CIEArray<VoipClientContact> ieaVoipClientContact;
        public CIEArray<PhoneNrInfo> iePhoneNrInfo;
        /// <summary>
        /// Both number lists use VoipClientContact.EPhoneNrType; only the PhoneNrInfo entries carry
        /// m_bVerified.
        /// </summary>
        public CIEArray<PhoneNr> iePhoneNrs;
        public CIEArray<LabelInfo> ieLabelInfo;
    }
}
