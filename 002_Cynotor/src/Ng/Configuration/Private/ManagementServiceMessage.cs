/*
 * Defines the element types and enumerations used inside management service messages. Each nested
 * class derives from CIE and groups typed field objects, such as string, integer, boolean and enum
 * fields. CMessage encodes each such group as one element under its own hash number. The enums
 * give the values those enum fields may hold.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Configuration.Private
{
    public partial class ManagementServiceMessage : CMessage
    {
        public class MessageType : CIE
        {
            public CEnumField<EMessageType> eMessageType;
        }

        /// <summary>
        /// eMT_CONFIGURATION is placed two above the first entry, so the numbering runs 0, then 2
        /// through 8, leaving 1 unused. The next group restarts at 100 and 101, and
        /// eMT_GET_APPLICATION_LANGUAGE sits at 110.
        /// </summary>
        public enum EMessageType
        {
            eMT_REGISTER_FOR_CONFIGURATION,

            eMT_CONFIGURATION = (eMT_REGISTER_FOR_CONFIGURATION + 2),
            eMT_INITIAL_CONFIGURATION_REQUEST,
            eMT_INITIAL_CONFIGURATION_ANSWER,
            eMT_STATUS,
            eMT_FUNSTATUS,
            eMT_REGISTER_FOR_STATUS,
            eMT_UNREGISTER_FOR_STATUS,

            eMT_GET_CONFIG = 100,
            eMT_SET_CONFIG,

            eMT_GET_APPLICATION_LANGUAGE = 110,
        }


        public class RegisterElement : CIE
        {
            public CStringField sKey;
            public CStringField sValueName;
            public CBoolField bUnregister;
        }

        public enum EOperation
        {
            eO_INSERT,
            eO_DELETE,
        }
        public class IntDataElement : CIE
        {
            public CEnumField<EOperation> eOperation;
            public CStringField sKey;
            public CStringField sValueName;
            public CIntField iData;
        }

        public class StringDataElement : CIE
        {
            public CEnumField<EOperation> eOperation;
            public CStringField sKey;
            public CStringField sValueName;
            public CStringField sData;
            public CBoolField bEncrypt;
            public CBoolField bHideFromTrace;
            public CBoolField bIsAlreadyEncrypted;
        }

        public class KeyDataElement : CIE
        {
            public CStringField sKey;
        }

        public class Initial : CIE
        {
            public CStringField sKey;
        }

        /// <summary>
        /// The members take 0 and 1 from declaration order, so reordering them changes their
        /// numeric values.
        /// </summary>
        public enum EApplicationLanguage
        {
            eCplusplus,
            eCsharp,
        }

        public class ApplicationInfo : CIE
        {
            public CStringField sApplicationName;
            public CStringField sApplicationVersion;
            public CEnumField<EApplicationLanguage> eApplicationLanguage;
        }

        /// <summary>
        /// eV_VERSION is pinned to 2 explicitly, so adding members before it does not change its
        /// value.
        /// </summary>
        public enum EVersion
        {
            eV_VERSION = 2,
        }

        public class MessageInfo : CIE
        {
            public CEnumField<EVersion> eVersion;
        }

        public class Result : CIE
        {
            public CBoolField bSuccess;
            public CStringField sDescription;
        }

        public class Key : CIE
        {
            public CStringField sKey;
        }

        public class LevelCount : CIE
        {
            public CIntField iValue;
        }
    }
}
