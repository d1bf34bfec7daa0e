
/*
 * Platform queries: connection type with a description, device and OS identity, languages and
 * platform, plus logon and logoff tile updates and handing a call to the phone.
 */
namespace Cynotor.Vccb
{
    public interface IMisc
    {
        Messages.UserAccountMessage.ConnectionType.EConnectionType GetConnectionType(out string Description);
        string GetDeviceId();
        string GetDeviceManufacturer();
        string GetDeviceModel();
        string GetOsVersion();
        void UpdateTileLogon();
        void UpdateTileLogoff();

        /// <summary>
        /// Returns the language type and both the app and device language strings through out
        /// parameters.
        /// </summary>
        void GetLanguages(out Messages.UserAccountMessage.Language.ELanguageType LanguageType, out string AppLanguage, out string DeviceLanguage);

        Messages.UserAccountMessage.VersionInformation.EPlatform Platform { get;}

        void StartPhoneCallTask(string displayname, string number);
    }
}
