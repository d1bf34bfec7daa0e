/*
 * Starts and routes a WinRT application. The product name and the file version are read once from
 * the assembly's attributes and then cached. On a launch or activation where the app was not
 * already running, they are passed to winrtbase.Init. The app reuses or creates a root Frame and
 * then routes the request. A contact tile opens that contact's details, a "tel" link asks the user
 * to confirm and then opens the active call page, and any other protocol link opens a details
 * page. While the account is not signed in, each of these is sent to the StartPage instead.
 * Sign-in checks and navigation for protocol links and confirmed calls run while holding a lock on
 * cynotor.ng.synchronization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Capture;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using System.Threading;
using WinRTBase.Pages;
using System.Reflection;
using Cynotor.Vccb;
using WinRTBase.Code;
using WinRTBase;
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Synchronization1;

namespace TheApp
{
    public sealed partial class App : Application
    {
        /// <summary>
        /// Holds the first three dot-separated parts of the assembly file version; any fourth
        /// (revision) part is dropped.
        /// </summary>
        public class Version
        {
            public int Major;
            public int Minor;
            public int Build;
        }

        /// <summary>
        /// Null means the name has not been read yet; the first get fills it and later gets return
        /// the cached string.
        /// </summary>
        private static string _AppName = null;
        public static string AppName
        {
            get
            {
                if (_AppName == null)
                {
                    Assembly assembly = typeof(App).GetTypeInfo().Assembly;
                    // The assembly must carry an AssemblyProductAttribute, because aa.Product is
                    // read without a null check.
                    var aa = (AssemblyProductAttribute)assembly.GetCustomAttribute(typeof(AssemblyProductAttribute));

                    _AppName = aa.Product;
                }
                return _AppName;
            }
        }

        /// <summary>
        /// Filled on the first read of AppVersion and reused afterwards, so every caller sees the
        /// same Version instance.
        /// </summary>
        private static Version _Version = null;
        public static Version AppVersion
        {
            get
            {
                if (_Version == null)
                {
                    Assembly assembly = typeof(App).GetTypeInfo().Assembly;
                    var aa = (AssemblyFileVersionAttribute)assembly.GetCustomAttribute(typeof(AssemblyFileVersionAttribute));
                    string[] strs = aa.Version.Split('.');
                    _Version = new Version();
                    _Version.Major = Convert.ToInt32(strs[0]);
                    _Version.Minor = Convert.ToInt32(strs[1]);
                    _Version.Build = Convert.ToInt32(strs[2]);
                }
                return _Version;
            }
        }

        public App()
        {
            // The handlers are attached here, before any launch or activation callback, so errors
            // and suspension are caught from the first page on.
            this.InitializeComponent();
            this.UnhandledException += App_UnhandledException;
            this.Suspending += OnSuspending;
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Initialisation is skipped when the app was already running, so a tile tap on a live
            // app does not initialise winrtbase a second time.
            if (args.PreviousExecutionState != ApplicationExecutionState.Running)
            {
                winrtbase.Init(AppName, AppVersion.Major, AppVersion.Minor, AppVersion.Build);
            }

            // The existing Frame is reused if the window already has one, which keeps the back
            // stack that the GoBack calls below depend on.
            Frame rootFrame = Window.Current.Content as Frame;

            if (rootFrame == null)
            {
                rootFrame = new Frame();

                Window.Current.Content = rootFrame;
            }

            // An empty frame means a fresh start, so the splash page gets the raw launch args and
            // no tile routing is done here.
            if (rootFrame.Content == null)
            {
                if (!rootFrame.Navigate(typeof(SplashPage), args))
                {
                    throw new Exception("Failed to create initial page");
                }
            }
            else
            {
                // The comparison is case-insensitive through ToLower, and the tile's TileId is
                // used as the key for ContactList. Any other argument falls through to
                // Window.Current.Activate.
                if (args.Arguments.ToLower() == "contacttile")
                {
                    if (vccb.state.AccountState == State.AccountStateEnum.SignedIn)
                    {
                        Contact contact = ContactList.Instance.Get(args.TileId);
                        if (contact != null)
                        {
                            // The details page receives a two-item list: the contact, then a
                            // destination string. It is empty here, while the protocol path passes
                            // the dialed number.
                            List<object> arguments = new List<object>();
                            arguments.Add(contact);
                            arguments.Add("");

                            // If the same contact's details are already on screen, the app steps
                            // back first, so the new navigation replaces that page instead of
                            // stacking a duplicate.
                            if ((rootFrame.CurrentSourcePageType == typeof(WinRTBase.Pages.ContactDetailsPage)) &&
                                (((ContactDetailsPage)rootFrame.Content).CurrentContact == contact))
                            {
                                rootFrame.GoBack();
                            }

                            if ((rootFrame.CurrentSourcePageType == typeof(WinRTBase.Pages.NonContactDetailsPage)) &&
                                 (((NonContactDetailsPage)rootFrame.Content).CurrentContact == contact))
                            {
                                rootFrame.GoBack();
                            }

                            if (!rootFrame.Navigate(typeof(ContactDetailsPage), arguments))
                            {
                                throw new Exception("Failed to create contact detail page");
                            }
                        }
                        else
                        {
                            CLogTrace.Instance.Log("No contact belongs to the clicked tile");
                            return;
                        }
                    }
                    else
                    {
                        // When not signed in, the tile args go to an existing StartPage through
                        // FromContactTileNotification, or a new StartPage is opened with them.
                        StartPage sp = rootFrame.Content as StartPage;
                        if (sp != null)
                        {
                            sp.FromContactTileNotification(args);
                        }
                        else if (!rootFrame.Navigate(typeof(StartPage), args))
                        {
                            throw new Exception("Failed to create start page");
                        }
                    }
                    // Tile launches, like an unknown tile contact, return here without calling
                    // Window.Current.Activate.
                    return;
                }
            }
            Window.Current.Activate();
        }

        /// <summary>
        /// Handled is set before the first await, because the handler only counts while it runs
        /// synchronously; the dialog is then shown and the app keeps running.
        /// </summary>
        async void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            e.Handled = true;

            MessageDialog messageDialog = new MessageDialog(
                "We are very sorry to see this but it seems something went wrong.\n" +
                "We are working hard to fix all problems.\n" +
                "If the problem persist, please take a minute to contact the helpdesk of your VoIP provider.",
                "Oops, the application ran into a problem");
            await messageDialog.ShowAsync();
        }

        private void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral is completed at once, so suspension proceeds with nothing saved here.
            var deferral = e.SuspendingOperation.GetDeferral();
            deferral.Complete();
        }

        protected override void OnActivated(IActivatedEventArgs args)
        {
            // This mirrors OnLaunched: init on a fresh start, and the splash page when the frame
            // is empty.
            if (args.PreviousExecutionState != ApplicationExecutionState.Running)
            {
                winrtbase.Init(AppName, AppVersion.Major, AppVersion.Minor, AppVersion.Build);
            }

            Frame rootFrame = Window.Current.Content as Frame;

            if (rootFrame == null)
            {
                rootFrame = new Frame();

                Window.Current.Content = rootFrame;
            }

            if (rootFrame.Content == null)
            {
                if (!rootFrame.Navigate(typeof(SplashPage), args))
                {
                    throw new Exception("Failed to create initial page");
                }
            }
            else
            {
                // Only protocol activations are routed. Every other kind, with content present,
                // reaches the return below without activating the window.
                if (args.Kind == ActivationKind.Protocol)
                {
                    ProtocolActivatedEventArgs protocolArgs = args as ProtocolActivatedEventArgs;
                    if (protocolArgs != null)
                    {
                        // The scheme is taken as the first three characters and the number as
                        // everything after index 4. For example "tel:+3110" gives protocol "tel"
                        // and phone "+3110".
                        string protocol = protocolArgs.Uri.AbsoluteUri.Substring(0, 3).ToLower();
                        string phone = protocolArgs.Uri.AbsoluteUri.Substring(4);
                        if (!String.IsNullOrEmpty(phone))
                        {
                            ContactList.Instance.GetByPhoneNr(phone);

                            if (protocol == "tel")
                            {
                                // This is a call request.
                                lock (cynotor.ng.synchronization)
                                using (CLogTrace.FunctionEntry(EBTrace.Always))
                                {
                                    // The sign-in state is read while holding the shared
                                    // synchronization lock, so it cannot change between the check
                                    // and the call or navigation that depends on it.
                                    if (vccb.state.AccountState == State.AccountStateEnum.SignedIn)
                                    {
                                        string NumberToDial = protocolArgs.Uri.AbsoluteUri.Substring(4);
                                        if (!String.IsNullOrEmpty(NumberToDial))
                                        {
                                            Contact contact = ContactList.Instance.GetByPhoneNr(NumberToDial);
                                            // MakeCall does not navigate by itself; it shows a
                                            // confirmation dialog, and the call page opens only
                                            // after OK.
                                            MakeCall(contact, NumberToDial);
                                        }
                                        else
                                        {
                                            CLogTrace.Instance.Log("The number we are supposed to call is empty.");
                                        }
                                    }
                                    else
                                    {
                                        // When not signed in, the activation args go to an
                                        // existing StartPage through FromPeopleHubNotification, or
                                        // a new StartPage is opened with them.
                                        StartPage sp = rootFrame.Content as StartPage;
                                        if (sp != null)
                                        {
                                            sp.FromPeopleHubNotification(args);
                                        }
                                        else if (!rootFrame.Navigate(typeof(StartPage), args))
                                        {
                                            throw new Exception("Failed to create start page");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                lock (cynotor.ng.synchronization)
                                using (CLogTrace.FunctionEntry(EBTrace.Always))
                                {
                                    // Non-"tel" schemes open a details page for the number instead
                                    // of starting a call.
                                    if (vccb.state.AccountState == State.AccountStateEnum.SignedIn)
                                    {
                                        string NumberToDial = protocolArgs.Uri.AbsoluteUri.Substring(4);
                                        Contact contact = null;
                                        if (!String.IsNullOrEmpty(NumberToDial))
                                        {
                                            contact = ContactList.Instance.GetByPhoneNr(NumberToDial);
                                        }
                                        else
                                        {
                                            CLogTrace.Instance.Log("The number we are supposed to call is empty.");
                                        }

                                        // When the number matches no contact, contact is null
                                        // here, so these checks compare the shown page's
                                        // CurrentContact with null.
                                        if ((rootFrame.CurrentSourcePageType == typeof(WinRTBase.Pages.ContactDetailsPage)) &&
                                             (((ContactDetailsPage)rootFrame.Content).CurrentContact == contact))
                                        {
                                            rootFrame.GoBack();
                                        }

                                        if ((rootFrame.CurrentSourcePageType == typeof(WinRTBase.Pages.NonContactDetailsPage)) &&
                                             (((NonContactDetailsPage)rootFrame.Content).CurrentContact == contact))
                                        {
                                            rootFrame.GoBack();
                                        }

                                        // A known contact opens ContactDetailsPage with the
                                        // contact and the number; otherwise NonContactDetailsPage
                                        // receives the raw phone string.
                                        if (contact != null)
                                        {
                                            List<object> arguments = new List<object>();
                                            arguments.Add(contact);
                                            arguments.Add(NumberToDial);
                                            if (!rootFrame.Navigate(typeof(ContactDetailsPage), arguments))
                                            {
                                                throw new Exception("Failed to create contact detail page");
                                            }
                                        }
                                        else if (!rootFrame.Navigate(typeof(NonContactDetailsPage), phone))
                                        {
                                            throw new Exception("Failed to create contact detail page");
                                        }
                                    }
                                    else
                                    {
                                        StartPage sp = rootFrame.Content as StartPage;
                                        if (sp != null)
                                        {
                                            sp.FromPeopleHubNotification(args);
                                        }
                                        else if (!rootFrame.Navigate(typeof(StartPage), args))
                                        {
                                            throw new Exception("Failed to create start page");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Every activation that finds the frame already holding content returns here, so
                // only the splash path calls Window.Current.Activate.
                return;
            }
            Window.Current.Activate();
        }

        /// <summary>
        /// An unknown number becomes a temporary Contact named after the number, with one phone
        /// entry of type Other. The method returns before the user answers, because the dialog
        /// method is async void.
        /// </summary>
        public void MakeCall(Contact contact, string NumberToDial)
        {
            Frame rootFrame = Window.Current.Content as Frame;

            using (CLogTrace.FunctionEntry(EBTrace.Always))
            {
                if (contact == null)
                {
                    contact = new Contact();
                    contact.eContactType = EContactType.Contact;
                    contact.ltPhoneNumber.Add(new ContactPhoneNumber(EPhoneNumberType.Other, NumberToDial));
                    contact.Name = NumberToDial;
                }

                string Title = "Other program initiated a call";
                string Content = NumberToDial + " will be called, are you sure?";
                MessageBoxRT_protocolStartCall(Title, Content, contact, NumberToDial);
            }
        }

        /// <summary>
        /// The lock is taken only after the dialog has closed, so it is never held across the
        /// await. Sign-in is checked again because it may have changed while the dialog was open.
        /// </summary>
        private async void MessageBoxRT_protocolStartCall(string Title, string Content, Contact contact, string NumberToDial)
        {
            MessageDialog messageDialog = new MessageDialog(Content, Title);
            messageDialog.Commands.Add(new UICommand("OK"));
            messageDialog.Commands.Add(new UICommand("Cancel"));

            var AwaitResponse = await messageDialog.ShowAsync();
            // A null response, meaning no command was chosen, is treated the same as Cancel by the
            // check below.
            IUICommand response = AwaitResponse as IUICommand;

            Frame rootFrame = Window.Current.Content as Frame;

            bool locked = false;
            try
            {
                // Monitor.Enter with a ref flag is used instead of lock so that the finally block
                // releases the monitor only if it was actually acquired.
                Monitor.Enter(cynotor.ng.synchronization, ref locked);
                using (CLogTrace.FunctionEntry(EBTrace.Always))
                {
                    // Only the command labelled exactly "OK" starts the call; "Cancel" and a
                    // missing response do nothing.
                    if ((response != null) && (response.Label == "OK") &&
                         (vccb.state.AccountState == State.AccountStateEnum.SignedIn))
                    {
                        // The navigation is wrapped in an action and handed to
                        // UIDispatcher.ExecuteAsync, so the Frame is driven through that
                        // dispatcher rather than directly from this continuation.
                        Action action = () =>
                        {
                            if (!rootFrame.Navigate(typeof(ActiveCallPage), new ActiveCallPage.NavigationParameter { Contact = contact, Destination = NumberToDial }))
                            {
                                throw new Exception("Failed to create active call page");
                            }
                        };
                        UIDispatcher.ExecuteAsync(action);
                    }
                }
            }
            finally
            {
                // The locked flag guards against calling Exit on a monitor this thread never
                // entered.
                if (locked)
                {
                    Monitor.Exit(cynotor.ng.synchronization);
                }
            }
        }

        /// <summary>
        /// Shows a dialog with a single OK button; the await only waits for it to close, and the
        /// result is ignored.
        /// </summary>
        private async void MessageBoxRT(string Title, string Content)
        {
            MessageDialog messageDialog = new MessageDialog(Content, Title);
            messageDialog.Commands.Add(new UICommand("OK"));

            var AwaitResponse = await messageDialog.ShowAsync();
        }
    }
}
