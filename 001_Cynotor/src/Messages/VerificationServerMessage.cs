/*
 * Defines the verification-server message for a narrator-call check or for sending and validating
 * a mobile code. Its elements are the user, number, label, code, the calling process's version and
 * the platform. The platform reuses UserAccountMessage.VersionInformation.EPlatform, so this
 * message follows any change to that enum. The element fields here carry the m_ie prefix rather
 * than the ie prefix used by the other messages.
 */
using Cynotor.Ng.Messaging;

namespace Messages
{
    /// <summary>
    /// For the verification server: verifying a phone number by a narrator call or by an SMS code.
    /// </summary>
    public class VerificationServerMessage : CMessage
    {
        public static readonly VerificationServerMessage Instance = new VerificationServerMessage();

        public class MessageType : CIE
        {
            public enum EMessageType
            {
                /// <summary>
                /// CcNarrator_PhonenumberVerification is 0, SEND_MOBILE_VERIFICATION_CODE 1 and
                /// VALIDATE_MOBILE_VERIFICATION_CODE 2.
                /// </summary>
                CcNarrator_PhonenumberVerification,
                SEND_MOBILE_VERIFICATION_CODE,
                VALIDATE_MOBILE_VERIFICATION_CODE,
            }

            public CEnumField<EMessageType> m_eType;
        }

        public class UserName : CIE
        {
            public CStringField m_sUsername;
        }

        public class PhoneNumber : CIE
        {
            public CStringField m_sNumber;
        }

        public class Label : CIE
        {
            public CIntField m_iLabel;
        }

        public class VerificationCode : CIE
        {
            public CStringField m_sCode;
        }

        public class ProcessVersion : CIE
        {
            public enum EProcess
            {
                /// <summary>
                /// CcNarrator is 0 and APPLICATION 1; the version follows in three separate
                /// CUIntField parts.
                /// </summary>
                CcNarrator,
                APPLICATION,
            }

            public CEnumField<EProcess> m_eProcess;
            public CUIntField m_uiMajorVersion;
            public CUIntField m_uiMinorVersion;
            public CUIntField m_uiBuildVersion;
        }

        public class Platform : CIE
        {
            /// <summary>
            /// Through the shared enum, WINDOWS_PHONE_8 is 0 and WinRT 1, while UserServerMessage's
            /// own WINRT is 0.
            /// </summary>
            public CEnumField<UserAccountMessage.VersionInformation.EPlatform> m_ePlatform;
        }

        public class Result : CIE
        {
            public enum EResultCode
            {
                /// <summary>
                /// _e_None is the only result code, with value 0.
                /// </summary>
                _e_None,
            }

            public enum EVerificationResult
            {
                /// <summary>
                /// NOT_MOBILE_NUMBER is 0 and INVALID_CODE 1; Result holds this beside a success
                /// flag, a text and m_eResultCode.
                /// </summary>
                NOT_MOBILE_NUMBER,
                INVALID_CODE,
            }

            public CBoolField m_bSuccess;
            public CStringField m_sDescription;
            public CEnumField<EResultCode> m_eResultCode;
            public CEnumField<EVerificationResult> m_eResult;
        }

        public MessageType m_ieMessageType;
        public UserName m_ieUserName;
        public PhoneNumber m_iePhoneNumber;
        public Label m_ieLabel;
        public VerificationCode m_ieVerificationCode;
        public ProcessVersion m_ieProcessVersion;
        public Platform m_iePlatform;
        public Result m_ieResult;
    }
}
