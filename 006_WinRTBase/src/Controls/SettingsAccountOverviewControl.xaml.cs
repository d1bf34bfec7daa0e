/*
 * Shows the signed-in account's name, credit balance and caller id, and handles the buy-credit,
 * sign-out and caller-id actions. Buying credit starts an AutoLogin request; when it completes, a
 * non-empty web address is opened in the system browser and an empty one shows an error dialog.
 * Signing out ends active calls, clears the shown fields, logs the account off and wipes the
 * stored password hash. The click handlers run under the shared cynotor.ng.synchronization lock,
 * and a static field exposes the most recently constructed instance to other code.
 */
using System;
using System.Linq;
using Cynotor.Ng.Connections.AutoLogin;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

using WinRTBase.Code;
using Cynotor.Ng.Connections;

namespace WinRTBase.Controls
{
    public sealed partial class SettingsAccountOverviewControl : UserControl
    {
        /// <summary>
        /// Set by the constructor, so it always refers to the last instance created, in the same
        /// way this class reaches SettingsSignInControl.settingsSignInControl.
        /// </summary>
        public static SettingsAccountOverviewControl settingsAccountOverViewControl = null;

        public delegate void CallerIdHyperlinkClickHandler(object sender);
        public event CallerIdHyperlinkClickHandler CallerIdHyperlinkClick;



        public string UserName
        {
            get { return tbAccountName.Text; }
            set { tbAccountName.Text = value; }
        }

        public string AccountBalance
        {
            get { return tbAccountBalance.Text; }
            set { tbAccountBalance.Text = value; }
        }

        /// <summary>
        /// Write-only: an empty string shows the "no caller id" text instead of an empty value.
        /// </summary>
        public string CurrentCallerId
        {
            set
            {
                if (value != "")
                    hbCurrentCallerId.Content = string.Format(@"Caller id: {0}", value);
                else
                    hbCurrentCallerId.Content = string.Format(@"Caller id: no caller id");
            }
        }

        public SettingsAccountOverviewControl()
        {
            InitializeComponent();
            settingsAccountOverViewControl = this;
        }


        /// <summary>
        /// The balance is formatted with the account's currency symbol and the argument 2 on the
        /// calling thread; only the TextBlock assignment is queued to the UI thread through
        /// UIDispatcher.
        /// </summary>
        public void account_BalanceChangedEvt(decimal balance)
        {
            using (var log = CLogTrace.FunctionEntry(0, null, "account_BalanceChangedEvt"))
            {
                string Balance = vccb.account.CurrencyToString(vccb.account.CurrencySymbol, balance, 2);

                UIDispatcher.ExecuteAsync(() => {
                    tbAccountBalance.Text = string.Format("Current credit: {0}", Balance);
                });
            }
        }


        private void autologin_AutoLoginCompleted(object sender, AutoLogin.AutoLoginEventArgs e)
        {
            using (var log = CLogTrace.FunctionEntry(0))
            {
                // A non-empty address must be absolute, or the Uri constructor throws
                // UriFormatException.
                if (e.AutoLoginUrl != string.Empty)
                {
                    Uri loginUri = new Uri(string.Format(e.AutoLoginUrl), UriKind.Absolute);
                    OpenBrowserForBuyCredits(loginUri);
                }
                else
                {
                    MessageBoxRT("Error", "The 'buy credit' web address could not be resolved. Please try again later.");
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance; a second message requested while one dialog
        /// is open is dropped rather than queued.
        /// </summary>
        private static bool isVisible = false;
        private async void MessageBoxRT(string Title, string Content)
        {
            if (isVisible) return;   //Don't show twice

            isVisible = true;
            var messageDialog = new MessageDialog(Content, Title);

            bool? result = null;
            messageDialog.Commands.Add(new UICommand("OK", cmd => result = true));

            try
            {
                await messageDialog.ShowAsync();
            }
            catch (Exception)
            {
                // Reset on failure as well, otherwise no later message could ever be shown.
                isVisible = false;
                return;
            }

            isVisible = false;
        }

        public void ContactList_Changed(object sender, EventArgs e)
        {
            using (var log = CLogTrace.FunctionEntry(0))
            {
                int c = ContactList.Instance.Collection.Count();

                UIDispatcher.ExecuteAsync(() =>
                {
                });
            }
        }


        /// <summary>
        /// The handler is attached before Start, so it is in place whenever AutoLoginCompleted
        /// fires; the result is handled in autologin_AutoLoginCompleted.
        /// </summary>
        private void BuyCredit_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var log = CLogTrace.FunctionEntry(0))
                {
                    AutoLogin autologin = new AutoLogin(Settings.Username, Settings.PasswordHash, vccb.account.WxxProductNr); 
                    autologin.AutoLoginCompleted += autologin_AutoLoginCompleted;
                    autologin.Start();
                }
            }
        }

        private async void OpenBrowserForBuyCredits(Uri loginUri)
        {
            await Windows.System.Launcher.LaunchUriAsync(loginUri);
        }
        
        private void SignOut_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var log = CLogTrace.FunctionEntry(0))
                {
                    // Calls are ended before the account is logged off and the fields are cleared.
                    ActiveCalls.Instance.EndAllActiveCalls();

                    tbAccountName.Text = "";
                    tbAccountBalance.Text = "";
                    vccb.account.Logoff();


                    // The in-memory password on the sign-in control is cleared too, but only if
                    // that control has been created.
                    Settings.PasswordHash = string.Empty;//delete stored password
                    if (SettingsSignInControl.settingsSignInControl != null)
                        SettingsSignInControl.settingsSignInControl.UserPassword = string.Empty;
                }
            }
        }

        

        private void hbCurrentCallerId_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (var log = CLogTrace.FunctionEntry(0))
                {
                    // Forwards the click to subscribers under the shared lock, passing the
                    // hyperlink as sender.
                    CallerIdHyperlinkClick(sender);
                }
            }
        }
    }
}
