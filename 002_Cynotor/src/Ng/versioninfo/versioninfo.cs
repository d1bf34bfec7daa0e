namespace Cynotor.Ng.versioninfo
{
    class VersionInfo
    {
        // VersionInfo must be kept updated to reflect the correct version
        // of the framework, the server does not accept too old versions.
        public static readonly int iFrameWorkVersion = 725;
    }

}
