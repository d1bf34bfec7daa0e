/*
 * Describes the message exchanged with the version server. A type field marks a message as a
 * request (1) or a response (2). VersionInfo carries the application's identity, its three version
 * numbers, the framework version and descriptive strings. VersionResponse carries the server's
 * verdict as an EResponse. Encoding comes from the CMessage base class.
 */
using Cynotor.Ng.Messaging;



namespace Cynotor.Ng.versionserver.Internal
{
    class VersionServerMessage : CMessage
    {
        public enum EMessageType
        {
            /// <summary>
            /// These explicit values, 1 and 2, are what eMesType holds to tell a request from a
            /// response.
            /// </summary>
            mtVersionRequest = 1,
            mtVersionResponse = 2
        }
        

        public enum EResponse
        {
            /// <summary>
            /// eUnknown is 0, and the members that follow take 1 to 5 in declaration order.
            /// </summary>
            eUnknown = 0,

            eVersionNotConfigured,
            eVersionLessThanRequiredVersion,
            /// <summary>
            /// The verdicts run from below the required version up to newer than the current
            /// version.
            /// </summary>
            eVersionGreaterOrEqualRequiredAndLessThanCurrent,
            eVersionGreaterOrEqualRequiredAndEqualToCurrent,
            eVersionGreaterOrEqualRequiredAndNewerThanCurrent
        }


        public class MessageType : CIE
        {
            public CEnumField<EMessageType> eMesType;
        }



        public class VersionInfo : CIE
        {
            public CStringField sApplicationName;
            public CStringField sSpecifier;
            public CStringField sHostName;
            public CIntField iMajorVersion;
            public CIntField iMinorVersion;
            public CIntField iBuildVersion;
            public CIntField iFrameworkVersion;
            public CStringField sApplicationLanguage;
            public CStringField sAppType;
            public CStringField sOsSpecificInfo;
            public CStringField sAppSpecificInfo;
        }




        public class VersionResponse : CIE
        {
            public CEnumField<EResponse> eResponse;
        }





        public VersionServerMessage()
        {
            // Don't touch, please leave it as it is
            DisableSharedEncodeBuffer = true;
        }




        public MessageType CMessageType;
        public VersionInfo CVersionInfo;
        public VersionResponse CVersionResponse;
    }
}
