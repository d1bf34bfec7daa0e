/*
 * Starts the app's runtime. Init sets up the UI dispatcher and the framework. Then, while holding
 * the framework's shared lock, it installs the audio extension and the native audio environment,
 * warns about a low Direct3D feature level, works out the connection settings and starts vccb with
 * the platform implementations. It also logs on when a stored user name and password hash are both
 * set, hooks the Settings pane and starts the audio device manager. Exit cancels that manager.
 * NativeAudioEnvironment sends native audio locking and tracing through the same lock and log the
 * framework uses.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.ApplicationSettings;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Media;
using Windows.Storage;
using Windows.System;
using WinRTBase.Vccb.Implementation;
using WinRTBase.Code;
using Cynotor.Vccb;
using VoipCommonCodeBase.Extension;
using WinRTBase.Code.AudioHardware;
using Windows.System;
using WinRTBase.Pages;
using WinRTBase.Flyouts;
using NativeMisc;

namespace WinRTBase
{
	public class winrtbase
	{
        public static void Init(string appName, int major, int minor, int build)
        {
            // Initialize UI Dispatcher
            UIDispatcher.Initialize();

            // Start the CynoTor framework from windows phone silverlight version, hence passing in "" for the second parameter
            cynotor.InitCynotorFramework(appName, "", major, minor, build);

            // All of startup runs under cynotor.ng.synchronization, the same object
            // NativeAudioEnvironment enters. Native audio code on another thread that calls Lock
            // therefore waits until Init releases it. Monitor is reentrant, so this thread may
            // take the lock again.
            lock (cynotor.ng.synchronization)
            {
                using (cynotor.ng.logtrace.FunctionEntry())
                {
                    cynotor.ng.logtrace.TraceEnabled = false;

                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("appName", appName);
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("major  ", major);
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("minor  ", minor);
                    Cynotor.Ng.LogTrace.CLogTrace.TraceFunctionParameter("build  ", build);

                    vccb.extensions.audio = new AudioExtension();

                    NativeAudio.Environment.Start(new NativeAudioEnvironment());

                    // Check the Direct3D version and instruct the user to upgrade if necessary.
                    int featureLevel = Direct3D.GetFeatureLevel();

                    // The feature level is packed in hex digits: the top nibble of the 16-bit
                    // value is the major and the next nibble is the minor, so 0x9100 reads as 9_1.
                    // For example, 0x8000 is below the threshold and is shown as 8_0, while -1
                    // gets the unknown-level text.
                    if (featureLevel < 0x9100)
                    {
                        int featureMajor = (featureLevel & 0xf000) >> 12;
                        int featureMinor = (featureLevel & 0x0f00) >> 8;

                        string s;
                        if (featureLevel != -1)
                        {
                            s = string.Format("Your system provides Direct3D Feature Level {0}_{1}, but this app requires Direct3D Feature Level 9_1 or higher.", featureMajor, featureMinor);
                        }
                        else
                        {
                            s = string.Format("Your system provides an unknown Direct3D Feature Level, but this app requires Direct3D Feature Level 9_1 or higher.", featureMajor, featureMinor);
                        }

                        // MessageBoxRT is async void, so Init does not wait for the dialog and
                        // goes on with startup while it shows.
                        MessageBoxRT("Direct3D warning", s);
                    }

                    // These overrides stay null unless the matching Use setting is on; only the
                    // host always gets a value, either custom or built from the app name.
                    string stunserver = null;
                    string connectionhost = null;
                    int? connectionport = null;
                    string servicevtpproxy = null;
                    Cynotor.Vccb.Connection.ConnectionTypeEnum? connectiontype = null;

                    // Without a custom address, the host name is built from the lower-cased app
                    // name, so "MyApp" and "MYAPP" give the same host.
                    if (Settings.ConnectionServer.UseCustomAddress)
                    {
                        connectionhost = Settings.ConnectionServer.Address;
                    }
                    else
                    {
                        // Hosts per brand (for branding builds)
                        connectionhost = string.Format("ssl.connectionserver.{0}.com", appName.ToLower());
                    }

                    if (Settings.ConnectionServer.UseCustomPort)
                    {
                        connectionport = Settings.ConnectionServer.Port;
                    }

                    if (Settings.ConnectionServer.UseCustomType)
                    {
                        connectiontype = Settings.ConnectionServer.Type;
                    }

                    if (Settings.UseCustomVTPProxy)
                    {
                        // The custom VTP proxy setting is passed on as the stun server argument.
                        stunserver = Settings.CustomVTPProxy;
                    }

                    if (Settings.UseCustomServiceProcessor)
                    {
                        servicevtpproxy = Settings.CustomServiceProcessor;
                    }

                    // Start receives the host and the platform implementations; the optional
                    // overrides are applied only afterwards, through SetConnectionParameters.
                    vccb.Start(connectionhost, Vccb.Implementation.Misc.Instance, Vccb.Implementation.Storage.Instance, Vccb.Implementation.Visual.Instance, Vccb.Implementation.Contacts.Instance, Vccb.Implementation.VTPSettings.Instance);

                    vccb.connection.SetConnectionParameters(connectionhost, connectionport, connectiontype, stunserver, servicevtpproxy);

                    // Automatic logon needs both a stored user name and a password hash; otherwise
                    // no logon is attempted here.
                    if ((Settings.Username != string.Empty) && (Settings.PasswordHash != string.Empty))
                    {
                        vccb.account.Logon(Settings.Username, Settings.PasswordHash);
                    }

                    SettingsPane.GetForCurrentView().CommandsRequested += Settings_CommandsRequested;

                    AudioDeviceManager.Instance.Start();
                }
            }
        }

        private static void Settings_CommandsRequested(SettingsPane sender, SettingsPaneCommandsRequestedEventArgs args)
        {
            SettingsCommand command = null;

            // The pane asks for its commands each time it opens, so the list is cleared and
            // rebuilt to match the current logon state.
            args.Request.ApplicationCommands.Clear();

            // Options appears only while the account is logged on; Feedback, Privacy policy and
            // About are always added.
            if (vccb.account.IsLoggedOn == true)
            {
                command = new SettingsCommand("GeneralOptions", "Options", (command1) =>
                {
                    var rootFrame = Window.Current.Content as Frame;

                    // If the options page is already showing, the window is only activated instead
                    // of navigating to a second copy.
                    if (rootFrame.CurrentSourcePageType == typeof(OptionsPage))
                    {
                        Window.Current.Activate();
                    }
                    else
                    {
                        Code.Misc.Navigate(typeof(OptionsPage), null);
                    }
                });

                args.Request.ApplicationCommands.Add(command);
            }

            command = new SettingsCommand("Feedback", "Feedback", (command1) =>
               {
                   WinRTBase.Flyouts.Flyout.Instance.ShowFeedback();
               });

            args.Request.ApplicationCommands.Add(command);

            command = new SettingsCommand("PrivacyPolicy", "Privacy policy", (command1) =>
            {
                // The privacy page address is built from the framework's application name, in the
                // same way the connection host is built from the brand.
                Uri uri = new Uri(string.Format("http://www.{0}.com/privacy", cynotor.ng.ApplicationName));

                LaunchUrl(uri);
            });

            args.Request.ApplicationCommands.Add(command);

            command = new SettingsCommand("About", "About", (command1) =>
            {
                WinRTBase.Flyouts.Flyout.Instance.ShowAbout();
            });

            args.Request.ApplicationCommands.Add(command);
        }

        /// <summary>
        /// async void: the launch result is not passed back to the settings command.
        /// </summary>
        private async static void LaunchUrl(Uri uri)
        {
            await Windows.System.Launcher.LaunchUriAsync(uri);
        }

		public static void Exit()
		{
            // Counterpart to the AudioDeviceManager.Instance.Start call at the end of Init.
            AudioDeviceManager.Instance.Cancel();
		}

        private async static void MessageBoxRT(string Title, string Content)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                MessageDialog dlg = new MessageDialog(Content, Title);

                bool? result = new bool?();
                dlg.Commands.Add(new UICommand("OK", cmd => { result = true; }));

                await dlg.ShowAsync();
            }
        }

        internal class NativeAudioEnvironment : NativeAudio.IEnvironment
        {
            /// <summary>
            /// Lock and Unlock must be paired on the same thread, because Monitor.Exit requires the
            /// caller to hold the lock.
            /// </summary>
            void NativeAudio.IEnvironment.Lock()
            {
                Monitor.Enter(cynotor.ng.synchronization);
            }

            void NativeAudio.IEnvironment.Unlock()
            {
                Monitor.Exit(cynotor.ng.synchronization);
            }

            void NativeAudio.IEnvironment.Trace(string format, object[] args)
            {
                cynotor.ng.logtrace.Trace(format, args);
            }

            /// <summary>
            /// Push and pop act on the framework's shared trace indent, so native calls must keep
            /// them balanced.
            /// </summary>
            void NativeAudio.IEnvironment.PushIndent()
            {
                cynotor.ng.logtrace.indent.Push();
            }

            void NativeAudio.IEnvironment.PopIndent()
            {
                cynotor.ng.logtrace.indent.Pop();
            }
        }
    }
}
