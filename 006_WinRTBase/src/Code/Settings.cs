/*
 * Persists app preferences in the local application data settings store, exposing each one as a
 * static property that reads or writes a named key on every access, with nothing cached in memory.
 * Getters turn a missing key into a default: an empty string for text, 443 for the port, Ssl for
 * the connection type, true for the version-info flag and false for the other flags. Username also
 * names a child container, and reading or writing it creates that container. LastDialed, CallerId
 * and LastCallbackSelected read and write their values inside it, so each user keeps separate
 * values. The nested ConnectionServer class groups the server address, port and type with flags
 * that say whether each custom value is used.
 */
using System;
using static Cynotor.Vccb.Connection;
using VCCB = Cynotor.Vccb;
using Windows.Storage;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;

namespace WinRTBase.Code
{
    /// <summary>
    /// Holds no instance state, since every access goes straight to
    /// ApplicationData.Current.LocalSettings. A value set through one property is therefore seen by
    /// any later read, and nothing has to be initialised before use.
    /// </summary>
    class Settings
    {
        public static string Username
        {
            get
            {
                // A stored name is returned only after CreateContainer with Always, which opens
                // the container if it exists and creates it if not. This side effect lets the
                // per-user properties below find a container whenever a name has been saved, even
                // a name saved before that container existed.
                if (ApplicationData.Current.LocalSettings.Values["Username"] != null)
                {
                    ApplicationData.Current.LocalSettings.CreateContainer(ApplicationData.Current.LocalSettings.Values["Username"].ToString(), ApplicationDataCreateDisposition.Always);
                    return ApplicationData.Current.LocalSettings.Values["Username"].ToString();
                }
                else
                    return "";
            }
            set
            {
                // The container is created before the name is stored, so per-user writes that
                // follow find it ready. The previous user's container is not removed, so switching
                // back to that name brings back its values.
                ApplicationData.Current.LocalSettings.CreateContainer(value, ApplicationDataCreateDisposition.Always);
                ApplicationData.Current.LocalSettings.Values["Username"] = value;
            }
        }
        public static string PasswordHash
        {
            get
            {
                if (ApplicationData.Current.LocalSettings.Values["PasswordHash"] != null)
                    return ApplicationData.Current.LocalSettings.Values["PasswordHash"].ToString();
                else
                    return "";
            }
            set
            {
                // The text is stored as given, in one top-level key shared by all users rather
                // than inside the per-user container.
                ApplicationData.Current.LocalSettings.Values["PasswordHash"] = value;
            }
        }
        public static bool ShowVersionInfoOnStartUp
        {
            get
            {
                // Unset counts as true, so the flag stays on until false is written. A stored
                // value that is not a bool makes the cast throw InvalidCastException.
                if (ApplicationData.Current.LocalSettings.Values["ShowVersionInfoOnStartUp"] == null)
                    return true;
                else
                    return (bool)ApplicationData.Current.LocalSettings.Values["ShowVersionInfoOnStartUp"];
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["ShowVersionInfoOnStartUp"] = value;
            }
        }
        public static string LastStartedVersion
        {
            get
            {
                // Top-level and shared across users; empty until something is written.
                if (ApplicationData.Current.LocalSettings.Values["LastStartedVersion"] != null)
                    return ApplicationData.Current.LocalSettings.Values["LastStartedVersion"].ToString();
                else
                    return "";
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["LastStartedVersion"] = value;
            }
        }
        public static string LastDialed
        {
            get
            {
                // Lookup order is the current user's container, then a top-level value under the
                // same key, then an empty string. Each Username call here runs its getter's
                // CreateContainer, so once a name is stored ContainsKey is true, and only a
                // missing value inside the container falls through.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username) &&
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["LastDialed"] != null)
                    return ApplicationData.Current.LocalSettings.Containers[Username].Values["LastDialed"].ToString();
                else if (ApplicationData.Current.LocalSettings.Values["LastDialed"] != null)
                    return ApplicationData.Current.LocalSettings.Values["LastDialed"].ToString();
                else
                    return "";
            }
            set
            {
                // Writes go only into the current user's container. When ContainsKey is false the
                // value is dropped without an error, and the top-level key used as a read fallback
                // is never written here.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username))
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["LastDialed"] = value;
            }
        }
        public static string CallerId
        {
            get
            {
                // Same three-step lookup as LastDialed, keyed per user by the Username value.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username) &&
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["CallerId"] != null)
                    return ApplicationData.Current.LocalSettings.Containers[Username].Values["CallerId"].ToString();
                else if (ApplicationData.Current.LocalSettings.Values["CallerId"] != null)
                    return ApplicationData.Current.LocalSettings.Values["CallerId"].ToString();
                else
                    return "";
            }
            set
            {
                // As with LastDialed, the value is kept only when the user's container exists.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username))
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["CallerId"] = value;
            }
        }
        /// <summary>
        /// Device ids are kept at top level, not per user, so every user shares the chosen output
        /// device.
        /// </summary>
        public static string RenderDeviceId
        {
            get
            {
                if (ApplicationData.Current.LocalSettings.Values["RenderDeviceId"] != null)
                    return ApplicationData.Current.LocalSettings.Values["RenderDeviceId"].ToString();
                else
                    return "";
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["RenderDeviceId"] = value;
            }
        }
        /// <summary>
        /// Shared across users like RenderDeviceId; empty until something is written.
        /// </summary>
        public static string CaptureDeviceId
        {
            get
            {
                if (ApplicationData.Current.LocalSettings.Values["CaptureDeviceId"] != null)
                    return ApplicationData.Current.LocalSettings.Values["CaptureDeviceId"].ToString();
                else
                    return "";
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["CaptureDeviceId"] = value;
            }
        }
        public static string LastCallbackSelected
        {
            get
            {
                // Per-user value with a top-level fallback, read the same way as LastDialed.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username) &&
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["LastCallbackSelected"] != null)
                    return ApplicationData.Current.LocalSettings.Containers[Username].Values["LastCallbackSelected"].ToString();
                else if (ApplicationData.Current.LocalSettings.Values["LastCallbackSelected"] != null)
                    return ApplicationData.Current.LocalSettings.Values["LastCallbackSelected"].ToString();
                else
                    return "";
            }
            set
            {
                // Stored only inside the current user's container, like the other per-user
                // setters.
                if (ApplicationData.Current.LocalSettings.Containers.ContainsKey(Username))
                    ApplicationData.Current.LocalSettings.Containers[Username].Values["LastCallbackSelected"] = value;
            }
        }
        /// <summary>
        /// The proxy text is stored apart from its UseCustomVTPProxy switch, so turning the switch
        /// off keeps the entered text for later.
        /// </summary>
        public static string CustomVTPProxy
        {
            get
            {
                if (ApplicationData.Current.LocalSettings.Values["CustomVTPProxy"] != null)
                    return ApplicationData.Current.LocalSettings.Values["CustomVTPProxy"].ToString();
                else
                    return "";
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["CustomVTPProxy"] = value;
            }
        }
        public static bool UseCustomVTPProxy
        {
            get
            {
                // Returns false when unset. The && short-circuits, so the bool cast runs only on a
                // stored value.
                return ApplicationData.Current.LocalSettings.Values["UseCustomVTPProxy"] != null &&
                    (bool)ApplicationData.Current.LocalSettings.Values["UseCustomVTPProxy"];
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["UseCustomVTPProxy"] = value;
            }
        }
        public static string CustomServiceProcessor
        {
            get
            {
                // Kept apart from UseCustomServiceProcessor, like the proxy text and its switch.
                if (ApplicationData.Current.LocalSettings.Values["CustomServiceProcessor"] != null)
                    return ApplicationData.Current.LocalSettings.Values["CustomServiceProcessor"].ToString();
                else
                    return "";
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["CustomServiceProcessor"] = value;
            }
        }
        public static bool UseCustomServiceProcessor
        {
            get
            {
                // Same default-false pattern as UseCustomVTPProxy.
                return ApplicationData.Current.LocalSettings.Values["UseCustomServiceProcessor"] != null &&
                    (bool)ApplicationData.Current.LocalSettings.Values["UseCustomServiceProcessor"];
            }
            set
            {
                ApplicationData.Current.LocalSettings.Values["UseCustomServiceProcessor"] = value;
            }
        }

        /// <summary>
        /// Nested only for grouping. Its keys carry a ConnectionServer_ prefix because they share
        /// the one flat LocalSettings.Values store with the top-level keys of Settings.
        /// </summary>
        public class ConnectionServer
        {
            public static bool UseCustomAddress
            {
                get
                {
                    // Each UseCustom flag defaults to false and is stored apart from its value, so
                    // Address, Port and Type can keep values while switched off.
                    return ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomAddress"] != null &&
                        (bool)ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomAddress"];
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomAddress"] = value;
                }
            }
            public static bool UseCustomPort
            {
                get
                {
                    return ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomPort"] != null &&
                        (bool)ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomPort"];
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomPort"] = value;
                }
            }
            public static bool UseCustomType
            {
                get
                {
                    return ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomType"] != null && 
                        (bool)ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomType"];
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_UseCustomType"] = value;
                }
            }
            public static string Address
            {
                get
                {
                    // Empty when no address has been stored.
                    if (ApplicationData.Current.LocalSettings.Values["ConnectionServer_Address"] != null)
                        return ApplicationData.Current.LocalSettings.Values["ConnectionServer_Address"].ToString();
                    else
                        return "";
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_Address"] = value;
                }
            }
            public static int Port
            {
                get
                {
                    // Convert.ToInt32 accepts the int the setter writes and also a numeric string;
                    // a non-numeric string throws FormatException. With no key, 443 is returned.
                    if (ApplicationData.Current.LocalSettings.Values["ConnectionServer_Port"] != null)
                        return Convert.ToInt32(ApplicationData.Current.LocalSettings.Values["ConnectionServer_Port"]);
                    else
                        return 443;
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_Port"] = value;
                }
            }
            /// <summary>
            /// Stored as the enum name text, not its number, so renaming a member of
            /// ConnectionTypeEnum makes Enum.Parse throw on values saved under the old name.
            /// Defaults to Ssl when unset.
            /// </summary>
            public static ConnectionTypeEnum Type
            {
                get
                {
                    // Enum.Parse in this form is case-sensitive. It also accepts a numeric string
                    // and returns that number as the enum, even when no member has that value.
                    if (ApplicationData.Current.LocalSettings.Values["ConnectionServer_Type"] != null)
                        return (ConnectionTypeEnum)Enum.Parse(typeof(ConnectionTypeEnum), ApplicationData.Current.LocalSettings.Values["ConnectionServer_Type"].ToString());
                    else
                        return ConnectionTypeEnum.Ssl;
                }
                set
                {
                    ApplicationData.Current.LocalSettings.Values["ConnectionServer_Type"] = value.ToString();
                }
            }
        }
    }
}
