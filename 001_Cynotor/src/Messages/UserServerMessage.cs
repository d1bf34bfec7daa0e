/*
 * Defines the user-server message. Enums declared at class level give the message type, phone
 * number type and platform. The elements carry the user name, a number and its type, the platform,
 * a binary payload, and a Result with a flag, a text and an int code. CcPhonenumbers_Add is 0,
 * CcPhonenumbers_Delete 1 and CcVerification_Verification 2.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// For the user server: the user's phone numbers, and verification (whose payload is a
    /// VerificationServerMessage).
    /// </summary>
    public class UserServerMessage : CMessage
    {
        public static readonly UserServerMessage Instance = new UserServerMessage();

        public enum EMessageType
        {
            CcPhonenumbers_Add,
            CcPhonenumbers_Delete,
            CcVerification_Verification,
        }

        /// <summary>
        /// Same members in the same order as UserAccountMessage.VoipClientContact.EPhoneNrType, so
        /// Unspecified to Fax are 0 to 5 in both; they are still distinct types.
        /// </summary>
        public enum EPhoneNrType
        {
            Unspecified,
            Home,
            Office,
            Mobile,
            Voip,
            Fax,
        }

        public enum EPlatform
        {
            /// <summary>
            /// WINRT is 0 here, while WinRT in UserAccountMessage.VersionInformation.EPlatform is
            /// 1, so a number copied between the two enums names a different member.
            /// </summary>
            WINRT,
        }

        public class MessageType : CIE
        {
            public CEnumField<EMessageType> eMessageType;
        }

        public class UserName : CIE
        {
            public CStringField sUserName;
        }

        public class PhoneNumber : CIE
        {
            public CStringField Number;
        }

        public class PhoneNumberType : CIE
        {
            public CEnumField<EPhoneNrType> Type;
        }

        public class Platform : CIE
        {
            public CEnumField<EPlatform> ePlatform;
        }

        public class Payload : CIE
        {
            /// <summary>
            /// Raw bytes, which a reader decodes as a separate message.
            /// </summary>
            public CBinaryField Data;
        }

        public class Result : CIE
        {
            public CBoolField bSuccess;
            public CStringField sDescription;
            public CIntField iResult;
        }

        /// <summary>
        /// Has no fields; only its presence carries meaning.
        /// </summary>
        public class VerifyType : CIE
        {
        }

        public MessageType ieMessageType;
        public UserName ieUserName;
        public PhoneNumber iePhoneNumber;
        public PhoneNumberType iePhoneNumberType;
        public Platform iePlatform;
        public Payload iePayload;
        public Result ieResult;
        public VerifyType ieVerifyType;
    }
}
