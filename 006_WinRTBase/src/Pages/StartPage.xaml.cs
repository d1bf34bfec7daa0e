using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using WinRTBase.Code;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// The hub of the app: sign-in and account, the dialer, the recently contacted parties and the
    /// contacts. A contact tile or protocol activation that arrives before the sign-in is kept and
    /// carried out once the account is signed in.
    /// </summary>
    public sealed partial class StartPage : LayoutAwarePage
    {
        // Static: the version info page can come first, and going back to this page makes a new one.
        private static LaunchActivatedEventArgs _PendingTile = null;
        private static ProtocolActivatedEventArgs _PendingProtocol = null;

        public StartPage()
        {
            this.InitializeComponent();

            // SettingsControl focuses the dial button after a sign-in, so it needs the dialer
            // before any sign-in can arrive.
            TheSettingsControl.TheCallControl = TheCallControl;
        }

        /// <summary>
        /// Screen rectangle of an element, e.g. for placing a flyout or a tile request next to it.
        /// </summary>
        public static Rect GetElementRect(FrameworkElement element)
        {
            GeneralTransform transform = element.TransformToVisual(null);
            Point point = transform.TransformPoint(new Point());
            return new Rect(point, new Size(element.ActualWidth, element.ActualHeight));
        }

        /// <summary>
        /// The parameter is the launch arguments (a contact tile when Arguments is "contacttile"),
        /// protocol activation arguments, or nothing. It is taken on a new navigation only
        /// (pageState null): coming back to this page brings the same parameter again, and the
        /// request it holds has been carried out already.
        /// </summary>
        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    if (pageState != null)
                    {
                        return;
                    }

                    LaunchActivatedEventArgs launchArgs = navigationParameter as LaunchActivatedEventArgs;
                    if (launchArgs != null && launchArgs.Arguments.ToLower() == "contacttile")
                    {
                        _PendingTile = launchArgs;
                    }

                    IActivatedEventArgs args = navigationParameter as IActivatedEventArgs;
                    if (args != null && args.Kind == ActivationKind.Protocol)
                    {
                        _PendingProtocol = args as ProtocolActivatedEventArgs;
                    }
                }
            }
        }

        /// <summary>
        /// A contact tile was clicked while this page shows and nobody is signed in.
        /// </summary>
        public void FromContactTileNotification(LaunchActivatedEventArgs args)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    _PendingTile = args;
                    HandlePending();
                }
            }
        }

        /// <summary>
        /// A tel: or other protocol link arrived while this page shows and nobody is signed in.
        /// </summary>
        public void FromPeopleHubNotification(IActivatedEventArgs args)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    _PendingProtocol = args as ProtocolActivatedEventArgs;
                    HandlePending();
                }
            }
        }

        private void pageRoot_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    pageTitle.Text = cynotor.ng.ApplicationName;

                    vccb.account.SignedInEvent += account_SignedInEvent;
                    ContactList.Instance.LastContactReceived += ContactList_LastContactReceived;

                    TheRecentlyCalledContactsControl.BindHistory();

                    // A call still running when the user came back here stays in view in the popup.
                    if (ActiveCalls.Instance.ActiveVoipCall != null)
                    {
                        Controls.ActiveCallPopupControl.Instance.Show(ActiveCalls.Instance.ActiveVoipCall);
                    }
                    else if (ActiveCalls.Instance.ActiveCallBackCall != null)
                    {
                        Controls.ActiveCallPopupControl.Instance.Show(ActiveCalls.Instance.ActiveCallBackCall);
                    }

                    // The changes of a new version are shown once, unless the user turned that off.
                    if (Settings.ShowVersionInfoOnStartUp && Settings.LastStartedVersion != cynotor.ng.ApplicationVersion)
                    {
                        Settings.LastStartedVersion = cynotor.ng.ApplicationVersion;
                        Misc.Navigate(typeof(VersionInfoPage), null);
                        return;
                    }

                    HandlePending();
                }
            }
        }

        private void pageRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    vccb.account.SignedInEvent -= account_SignedInEvent;
                    ContactList.Instance.LastContactReceived -= ContactList_LastContactReceived;
                    TheRecentlyCalledContactsControl.UnBindHistory();
                }
            }
        }

        private void account_SignedInEvent(object sender, EventArgs e)
        {
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry(0))
                    {
                        // The history database is per user, so it is read again for the new user.
                        TheRecentlyCalledContactsControl.BindHistory();
                        HandlePending();
                    }
                }
            });
        }

        private void ContactList_LastContactReceived(object sender)
        {
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    using (CLogTrace.FunctionEntry(0))
                    {
                        HandlePending();
                    }
                }
            });
        }

        /// <summary>
        /// Carries out a kept tile or protocol request once the account is signed in. A tile needs
        /// the contact list as well, so it waits for the last contact.
        /// </summary>
        private void HandlePending()
        {
            if (!vccb.account.IsLoggedOn)
            {
                return;
            }

            if (_PendingTile != null && ContactList.Instance.LastContactHasBeenReceived)
            {
                LaunchActivatedEventArgs tile = _PendingTile;
                _PendingTile = null;

                Contact contact = ContactList.Instance.Get(tile.TileId);
                if (contact != null)
                {
                    List<object> arguments = new List<object>();
                    arguments.Add(contact);
                    arguments.Add("");
                    Misc.Navigate(typeof(ContactDetailsPage), arguments);
                }
                else
                {
                    CLogTrace.Instance.Log("No contact belongs to the clicked tile");
                }
                return;
            }

            if (_PendingProtocol != null)
            {
                ProtocolActivatedEventArgs protocolArgs = _PendingProtocol;
                _PendingProtocol = null;

                // Split the same way as App.OnActivated: a three-letter scheme, a colon, the number.
                string protocol = protocolArgs.Uri.AbsoluteUri.Substring(0, 3).ToLower();
                string phone = protocolArgs.Uri.AbsoluteUri.Substring(4);
                if (String.IsNullOrEmpty(phone))
                {
                    CLogTrace.Instance.Log("The number we are supposed to call is empty.");
                    return;
                }

                Contact contact = ContactList.Instance.GetByPhoneNr(phone);
                if (protocol == "tel")
                {
                    if ((ActiveCalls.Instance.ActiveVoipCall == null) && (ActiveCalls.Instance.ActiveCallBackCall == null))
                    {
                        AskAndCall(contact, phone);
                    }
                    else
                    {
                        Misc.MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
                    }
                }
                else if (contact != null)
                {
                    List<object> arguments = new List<object>();
                    arguments.Add(contact);
                    arguments.Add(phone);
                    Misc.Navigate(typeof(ContactDetailsPage), arguments);
                }
                else
                {
                    Misc.Navigate(typeof(NonContactDetailsPage), phone);
                }
            }
        }

        /// <summary>
        /// The question App.MakeCall asks before a tel: link dials; Cancel places no call. The
        /// account may have signed out while it was open.
        /// </summary>
        private async void AskAndCall(Contact contact, string phone)
        {
            MessageDialog messageDialog = new MessageDialog(phone + " will be called, are you sure?", "Other program initiated a call");
            messageDialog.Commands.Add(new UICommand("OK"));
            messageDialog.Commands.Add(new UICommand("Cancel"));
            IUICommand response = await messageDialog.ShowAsync();
            lock (cynotor.ng.synchronization)
            {
                if ((response != null) && (response.Label == "OK") && vccb.account.IsLoggedOn)
                {
                    Misc.Navigate(typeof(ActiveCallPage), new ActiveCallPage.NavigationParameter() { Contact = contact, Destination = phone });
                }
            }
        }

        private void TheSettingsControl_LoginAttempted(object sender, RoutedEventArgs e)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // The result arrives through SignedInEvent; until then the sign-in form shows its
                // own progress.
            }
        }

        private void TheSettingsControl_CallerIdHyperlinkClick(object sender)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // The caller id is chosen on the options page.
                Misc.Navigate(typeof(OptionsPage), null);
            }
        }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            Misc.Navigate(typeof(HistoryPage), null);
        }

        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            Misc.Navigate(typeof(OptionsPage), null);
        }
    }
}
