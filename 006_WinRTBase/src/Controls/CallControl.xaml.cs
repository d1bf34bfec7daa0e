/*
 * Dial pad for a signed-in user: it starts a VoIP call, a callback call or an SMS to the number
 * typed into tbPhoneNumber. On load and on every account state change, it restores the last dialed
 * number, rebuilds the verified callback numbers from the account and re-evaluates which buttons
 * are enabled. Most handlers take the shared cynotor.ng.synchronization lock, and state-change
 * work is pushed to the UI thread before controls are touched. The StateChanged subscription made
 * in Loaded is removed in Unloaded. A successful action saves LastDialed and navigates to a page,
 * and each rejected action shows a dialog instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;

using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;

using Cynotor.Ng.LogTrace;

using WinRTBase.Code;
using WinRTBase.Controls;
using WinRTBase.Pages;

namespace WinRTBase.Controls
{
    public partial class CallControl : UserControl
    {
        /// <summary>
        /// Verified numbers taken from the account, rebuilt by UpdateVerifiedNumberList. The list
        /// decides whether the callback selector can be enabled and whether the saved callback
        /// number is still usable.
        /// </summary>
        List<string> VerifiedNumbers = new List<string>();

		public CallControl()
		{
			this.InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
            // The number box is restored before the buttons are evaluated, because UpdateUIButtons
            // enables them only when the text is not empty.
            tbPhoneNumber.Text = Settings.LastDialed;
            UpdateUIButtons();
            UpdateVerifiedNumberList();

            // Subscribed under the shared lock and removed again in UserControl_Unloaded, so the
            // account does not keep calling into an unloaded control.
            lock (cynotor.ng.synchronization)
                vccb.account.StateChanged += account_StateChanged;
		}

		/// <summary>
		/// Runs the same refresh as Loaded, so sign-in, sign-out and phone number changes on the
		/// account are reflected in the dial pad.
		/// </summary>
		void account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
		{
			using (CLogTrace.FunctionEntry())
			{
                // make sure it is the UI thread that is doing the updating.
                UIDispatcher.ExecuteAsync(() =>
                {
                    tbPhoneNumber.Text = Settings.LastDialed;
                    UpdateUIButtons();
                    UpdateVerifiedNumberList();
                });
			}
		}

        private void UpdateVerifiedNumberList()
        {
            // recalculate the list of verified phonenumbers
            VerifiedNumbers.Clear();
            // Only entries flagged Verified are kept. For example, an account with three numbers
            // of which one is verified yields a one-item list.
            foreach (PhoneNrInfo pnInfo in vccb.account.PhoneNrs)
            {
                if (pnInfo.Verified)
                {
                    VerifiedNumbers.Add(pnInfo.PhoneNr);
                }
            }

            // we have verified numbers
            if (VerifiedNumbers.Count > 0)
            {
                lvPhoneNumbers.IsEnabled = true;
                // Called after VerifiedNumbers is rebuilt, so the callback selector is enabled
                // from the new count rather than the old one.
                UpdateUIButtons();

                // The list view is cleared before refilling, so repeated refreshes do not pile up
                // duplicate entries.
                lvPhoneNumbers.Items.Clear();
                foreach (string number in VerifiedNumbers)
                {
                    lvPhoneNumbers.Items.Add(number);
                }
            }
            else
            {
                UpdateUIButtons();
            }

            // refresh UI with potentially different callback number
            if ((Settings.LastCallbackSelected != "") && 
                VerifiedNumbers.Contains(Settings.LastCallbackSelected))
            {
                // The saved callback number is shown only while it is still verified. If a saved
                // number disappears from the verified list, the subtitle falls back to "No
                // number".
                btnCallback.SubTitle = Settings.LastCallbackSelected;
            }
            else
            {
                btnCallback.SubTitle = "No number";
            }
        }

        /// <summary>
        /// Each keypad tap appends its key string and re-checks the buttons, since the box may have
        /// gone from empty to non-empty.
        /// </summary>
        private void KeyPadControl_KeyClick(object sender, string key)
        {
            tbPhoneNumber.Text += key;
            UpdateUIButtons();
        }

        /// <summary>
        /// A held key is handled exactly like a tap: the key string from the keypad is appended.
        /// </summary>
        private void KeyPadControl_KeyHold(object sender, string key)
        {
            tbPhoneNumber.Text += key;
            UpdateUIButtons();
        }

        private void CallButton_Click(object sender, RoutedEventArgs e)
        {
            // StartCall takes no lock itself, so this caller and the Enter-key path wrap it in the
            // shared lock.
            lock (cynotor.ng.synchronization)
                using (CLogTrace.FunctionEntry())
                {
                    StartCall();
                }
        }

        /// <summary>
        /// The checks run in a fixed order: empty text first, then sign-in state, then no active
        /// VoIP or callback call. Each failure shows a dialog and stops. On success the number is
        /// saved as LastDialed and the app navigates to ActiveCallPage.
        /// </summary>
        public void StartCall()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (tbPhoneNumber.Text == "")
                {
                    MessageBoxRT("Phonenumber empty", "Please enter a phonenumber.");
                    return;
                }

                if (vccb.state.AccountState == Cynotor.Vccb.State.AccountStateEnum.SignedIn)
                {
                    if ((ActiveCalls.Instance.ActiveVoipCall == null) && (ActiveCalls.Instance.ActiveCallBackCall == null))
                    {
                        Settings.LastDialed = tbPhoneNumber.Text;

                        // The contact may be null for an unknown number and is passed on as is,
                        // unlike the callback path, which builds a placeholder.
                        Contact contact = ContactList.Instance.GetByPhoneNr(tbPhoneNumber.Text);
                        Misc.Navigate(typeof(ActiveCallPage), new ActiveCallPage.NavigationParameter() { Contact = contact, Destination = tbPhoneNumber.Text });
                    }
                    else
                    {
                        MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
                    }
                }
                else
                {
                    MessageBoxRT("Not signed in", "Please sign in first in order to make calls.");
                }
            }
        }

        private void CallbackButton_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (vccb.state.AccountState == Cynotor.Vccb.State.AccountStateEnum.SignedIn)
                    {
                        string ANr = "";

                        // A saved callback number counts only if it is still in VerifiedNumbers,
                        // so a number removed from the account is not used for a callback.
                        if ((Settings.LastCallbackSelected != "") && VerifiedNumbers.Contains(Settings.LastCallbackSelected))
                        {
                            ANr = Settings.LastCallbackSelected;
                        }

                        // a number is not selected and the callback selector button is enabled
                        if (string.IsNullOrEmpty(ANr) && CallbackSelector.IsEnabled)
                        {
                            // default
                            lvPhoneNumbers.SelectedItem = null;
                            // With no usable number, the drop-down opens with nothing selected so
                            // the user can pick one. Picking one saves it through
                            // lvPhoneNumbers_SelectionChanged, and the user then presses callback
                            // again to place the call.
                            buttonDropDown.IsOpen = true;
                            CallbackSelector.IsChecked = true;
                            return;
                        }

                        // Reached only when a verified saved callback number exists or the
                        // selector is disabled; without a verified number the callback stops here.
                        if (string.IsNullOrEmpty(ANr))
                        {
                            MessageBoxRT("No callback number", "Please add and verify a callback number first.");
                            return;
                        }
                        // SubTitle is kept equal to the saved verified number by
                        // UpdateVerifiedNumberList and the selection handler, so it normally
                        // matches the ANr checked above.
                        ANr = btnCallback.SubTitle;

                        string BNr = tbPhoneNumber.Text;

                        // For an unknown number, a placeholder contact of type Unknown is created
                        // and named after the number, with a single Home entry. This way
                        // ActiveCallBackPage always receives a contact.
                        Contact contact = ContactList.Instance.GetByPhoneNr(BNr);
                        if (contact == null)
                        {
                            contact = new Contact();
                            contact.eContactType = EContactType.Unknown;
                            contact.ltPhoneNumber.Add(new ContactPhoneNumber(EPhoneNumberType.Home, tbPhoneNumber.Text));
                            contact.Name = tbPhoneNumber.Text;
                        }

                        if ((ActiveCalls.Instance.ActiveVoipCall == null) && (ActiveCalls.Instance.ActiveCallBackCall == null))
                        {
                            // LastDialed is only saved when a call actually starts, not when the
                            // call is refused.
                            Settings.LastDialed = tbPhoneNumber.Text;

                            Misc.Navigate(typeof(ActiveCallBackPage), new ActiveCallBackPage.NavigationParameter() { ANr = ANr, BNr = BNr, contact = contact });
                        }
                        else
                        {
                            // call already in progress
                            MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
                        }
                    }
                    else
                    {
                        MessageBoxRT("Not signed in", "Please sign in first in order to make calls.");
                    }
                }
        }

        /// <summary>
        /// As an async void method it returns to the caller before the dialog closes. Callers can
        /// therefore return, and release the lock, right after showing it.
        /// </summary>
        async private void MessageBoxRT(string Title, string Content)
        {
            MessageDialog dlg = new MessageDialog(Content, Title);

            // A single OK command, so the dialog only acknowledges and offers no choice.
            dlg.Commands.Add(new UICommand("OK"));
            await dlg.ShowAsync();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    // A new delegate over the same target and method compares equal, so this
                    // removes the handler added in UserControl_Loaded.
                    vccb.account.StateChanged -= new CAccount.StateChangedEventHandler(account_StateChanged);
                }
        }

        private void tbPhoneNumber_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            // Enter with an empty box is ignored here, without the "Phonenumber empty" dialog that
            // StartCall would show.
            if ((!string.IsNullOrEmpty(tbPhoneNumber.Text)) && (e.Key == Windows.System.VirtualKey.Enter))
            {
                lock (cynotor.ng.synchronization)
                    using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                    {
                        StartCall();
                    }
            }
        }

        private void tbPhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change, whether typed, from the keypad or set in code, re-evaluates the
            // buttons.
            UpdateUIButtons();
        }

        public void FocusCallButton()
        {
            btnVoipCall.Focus(Windows.UI.Xaml.FocusState.Pointer);
        }

        private void CallerID_Click(object sender, RoutedEventArgs e)
        {
            // Opens the options page without a navigation parameter.
            Misc.Navigate(typeof(OptionsPage), null);
        }

        private void SMS_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (vccb.state.AccountState == Cynotor.Vccb.State.AccountStateEnum.SignedIn)
                    {
                        // SMS is checked against the provider's feature flag before the number, so
                        // an unsupported provider gets the "Not supported" dialog even when the
                        // box is empty.
                        if (vccb.account.SupportedFeatures.SMS)
                        {
                            if (tbPhoneNumber.Text == "")
                            {
                                MessageBoxRT("Phone number empty", "Please enter a phonenumber.");
                                return;
                            }

                            Settings.LastDialed = tbPhoneNumber.Text;

                            Contact contact = ContactList.Instance.GetByPhoneNr(tbPhoneNumber.Text);
                            if (contact != null)
                            {
                                // A known contact's page gets a two-item list, contact first and
                                // then the dialed number. An unknown number goes to
                                // NonContactDetailsPage as a plain string.
                                List<object> list = new List<object>();
                                list.Add(contact);
                                list.Add(tbPhoneNumber.Text);
                                Misc.Navigate(typeof(ContactDetailsPage), list);
                            }
                            else
                            {
                                Misc.Navigate(typeof(NonContactDetailsPage), tbPhoneNumber.Text);
                            }
                        }
                        else
                        {
                            MessageBoxRT("Not supported", "This feature is not supported by your provider.");
                        }
                    }
                    else
                    {
                        MessageBoxRT("Not signed in", "Please sign in first in order to send messages.");
                    }
                }
        }

        /// <summary>
        /// When signed in, the call, callback and SMS buttons need non-empty text, and the selector
        /// additionally needs at least one verified number. When not signed in, the three buttons
        /// stay enabled so that clicks reach the handlers that ask the user to sign in, and the
        /// selector stays off.
        /// </summary>
        private void UpdateUIButtons()
        {
            lock (cynotor.ng.synchronization)
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    if (vccb.state.AccountState == Cynotor.Vccb.State.AccountStateEnum.SignedIn)
                    {
                        bool bEnabled = !string.IsNullOrEmpty(tbPhoneNumber.Text);
                        if (bEnabled)
                        {
                            btnVoipCall.IsEnabled = true;
                            btnCallback.IsEnabled = true;

                            if (VerifiedNumbers.Count > 0)
                            {
                                CallbackSelector.IsEnabled = true;
                            }
                            else
                            {
                                CallbackSelector.IsEnabled = false;
                            }
                            btnSMS.IsEnabled = true;
                        }
                        else
                        {
                            btnSMS.IsEnabled = false;
                            btnVoipCall.IsEnabled = false;
                            btnCallback.IsEnabled = false;
                            CallbackSelector.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // enable all anyway, when the user tries to use a function, we will ask to login
                        btnSMS.IsEnabled = true;
                        btnVoipCall.IsEnabled = true;
                        btnCallback.IsEnabled = true;
                        CallbackSelector.IsEnabled = false;
                    }
                }
        }

        private void CallbackSelector_Click(object sender, RoutedEventArgs e)
        {
            // default
            lvPhoneNumbers.SelectedItem = null;
            // Clearing the selection first means that choosing any number, including the one
            // picked last time, raises SelectionChanged. The handler for that event closes the
            // drop-down, so the drop-down must be opened after the clear, not before.
            buttonDropDown.IsOpen = true;
        }

        private void lvPhoneNumbers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
                using (CLogTrace.FunctionEntry())
                {
                    // The drop-down closes on every selection change, including the clear to null.
                    // In that case no number is saved.
                    buttonDropDown.IsOpen = false;

                    if (lvPhoneNumbers.SelectedItem != null)
                    {
                        // new callback used since it is different
                        string selectedPhonenumber = lvPhoneNumbers.SelectedItem as string;

                        btnCallback.SubTitle = selectedPhonenumber;
                        // Persisting the pick lets later refreshes and callback clicks reuse it
                        // while it stays verified.
                        Settings.LastCallbackSelected = selectedPhonenumber;
                    }
                }
        }

        private void buttonDropDown_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unchecks the selector that CallbackButton_Click checked, so the selector does not
            // stay checked once the drop-down loses focus.
            CallbackSelector.IsChecked = false;
        }
    }
}
