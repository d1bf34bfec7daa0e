/*
 * Answers the framework's IMisc queries about the running device: the connection type comes from
 * the internet connection profile, and the device id, manufacturer, model and OS version come from
 * EasClientDeviceInformation. It also reports a fixed WinRT platform and the language settings.
 * Callers use the single Instance. Every member is an explicit interface implementation, so it can
 * be reached only through IMisc. All members except Platform run their work inside a FunctionEntry
 * tracing scope.
 */
using System;
using Windows.System;
using Windows.UI.StartScreen;
using WinRTBase.Pages;
using Windows.Networking.Connectivity;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.UI.Xaml;
using Windows.ApplicationModel.Calls;
using Windows.System.UserProfile;
using VoipCommonCodeBase.Extendable;


namespace WinRTBase.Vccb.Implementation
{
    class Misc : Cynotor.Vccb.IMisc
    {
        /// <summary>
        /// Single shared instance; the private constructor below keeps other code from creating
        /// more.
        /// </summary>
        internal static readonly Misc Instance = new Misc();

        private Misc() { }

    	/// <summary>
    	/// Get connection type
    	/// </summary>
        Messages.UserAccountMessage.ConnectionType.EConnectionType Cynotor.Vccb.IMisc.GetConnectionType(out string Description)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // A null profile means there is no internet connection profile, and the else
                // branch reports that case as Unknown.
                ConnectionProfile connectionprofile = NetworkInformation.GetInternetConnectionProfile();

                if (connectionprofile != null)
                {
                    // The raw interface type is logged before it is mapped, so a trace shows which
                    // value led to the result.
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("IanaInterfaceType", connectionprofile.NetworkAdapter.IanaInterfaceType);
                    // An out parameter must be set on every path; here it records the raw
                    // interface type number for the caller.
                    Description = string.Format("IanaInterfaceType: {0}", connectionprofile.NetworkAdapter.IanaInterfaceType);

                    // Only three interface type numbers are mapped: 6 to Wired, 71 to Wlan and 243
                    // to Wwan. Any other value leaves the switch and returns Unknown, and the
                    // description still names that number.
                    switch (connectionprofile.NetworkAdapter.IanaInterfaceType)
                    {
                        case 6:
                            return Messages.UserAccountMessage.ConnectionType.EConnectionType.Wired;

                        case 71:
                            return Messages.UserAccountMessage.ConnectionType.EConnectionType.Wlan;

                        case 243:
                            return Messages.UserAccountMessage.ConnectionType.EConnectionType.Wwan;
                    }
                }
                else
                {
                    Description = "GetInternetConnectionProfile returned null";
                }

                // Reached both when the profile is null and when the interface type is none of the
                // three mapped values.
                return Messages.UserAccountMessage.ConnectionType.EConnectionType.Unknown;
            }
        }

    	/// <summary>
    	/// Get device identification
    	/// </summary>
    	string Cynotor.Vccb.IMisc.GetDeviceId()
    	{
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // A new EasClientDeviceInformation is built on every call; its Id is a Guid,
                // returned in its default string form.
                EasClientDeviceInformation device = new EasClientDeviceInformation();
                return device.Id.ToString(); 
            }
    	}
        
    	/// <summary>
    	/// Get manufacturer
    	/// </summary>
    	string Cynotor.Vccb.IMisc.GetDeviceManufacturer()
    	{
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // As in GetDeviceId, each call builds a fresh object and returns the value it
                // reports, so nothing is cached between calls.
                EasClientDeviceInformation device = new EasClientDeviceInformation();
                return device.SystemManufacturer;
            }
    	}

    	/// <summary>
    	/// Get model
    	/// </summary>
    	string Cynotor.Vccb.IMisc.GetDeviceModel()
    	{
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                EasClientDeviceInformation device = new EasClientDeviceInformation();
                return device.SystemProductName;
            }
    	}

    	/// <summary>
    	/// Get OS version
    	/// </summary>
    	string Cynotor.Vccb.IMisc.GetOsVersion()
    	{
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                EasClientDeviceInformation device = new EasClientDeviceInformation();
                return device.OperatingSystem;
            }
    	}

    	/// <summary>
    	/// Update Live Time Tile upon logon
    	/// </summary>
    	void Cynotor.Vccb.IMisc.UpdateTileLogon()
    	{
            using (cynotor.ng.logtrace.FunctionEntry()) { }
    	}

    	/// <summary>
    	/// Update Live Time Tile upon logoff
    	/// </summary>
    	void Cynotor.Vccb.IMisc.UpdateTileLogoff()
    	{
            using (cynotor.ng.logtrace.FunctionEntry()) { }
    	}

    	/// <summary>
    	/// Start a phone call using the background task
    	/// </summary>
    	void Cynotor.Vccb.IMisc.StartPhoneCallTask(string displayname, string number)
    	{
            using (cynotor.ng.logtrace.FunctionEntry()) { }
    	}

    	/// <summary>
    	/// Target platform
    	/// </summary>
    	Messages.UserAccountMessage.VersionInformation.EPlatform Cynotor.Vccb.IMisc.Platform
    	{
            // Fixed value: this implementation always reports the WinRT platform.
            get { return Messages.UserAccountMessage.VersionInformation.EPlatform.WinRT; }
    	}

    	/// <summary>
    	/// Returns the current language setting of the operating system
    	/// </summary>
    	void Cynotor.Vccb.IMisc.GetLanguages(out Messages.UserAccountMessage.Language.ELanguageType LanguageType, out string AppLanguage, out string DeviceLanguage)
    	{
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                // The device language is the first preferred language tag in the three-letter
                // format the type announces, for example "en-US" becomes "eng". The app language
                // is always sent empty.
                LanguageType = Messages.UserAccountMessage.Language.ELanguageType.ThreeLetterFormat;
                AppLanguage = "";
                DeviceLanguage = new System.Globalization.CultureInfo(GlobalizationPreferences.Languages[0]).ThreeLetterISOLanguageName;
            }
    	}
    }
}
