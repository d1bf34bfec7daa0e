/*
 * Keeps a settings panel in step with the account's sign-in state: it switches between a signed-in
 * and a default visual state and fills the shared account overview control with the display name,
 * caller id and balance and contact-list subscriptions. The constructor shows the signed-in state
 * at once if the account is already logged on. Loaded subscribes to the account's SignedInEvent
 * and SignedOut events and publishes the instance in the static TheSettingsControl, and Unloaded
 * removes those two subscriptions. Overview updates go through UIDispatcher and take locks on
 * cynotor.ng.synchronization. Caller id link clicks and login attempts from child controls are
 * raised again as this control's own events.
 */
#pragma warning disable 1591

using System;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using WinRTBase.Code;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WinRTBase.Controls
{
    public sealed partial class SettingsControl : UserControl
    {
        #region public fields

        /// <summary>
        /// Assigned from outside; account_SignedInEvent calls FocusCallButton on it inside the
        /// dispatched lambda, so it must be set before a sign-in is reported.
        /// </summary>
        public CallControl TheCallControl;

        #endregion

        #region static fields

        /// <summary>
        /// Set in UserControl_Loaded to the most recently loaded instance and not cleared in
        /// UserControl_Unloaded.
        /// </summary>
        public static SettingsControl TheSettingsControl;

        #endregion // static fields

        public SettingsControl()
        {
            InitializeComponent();

            // Covers a sign-in that happened before this control existed, which the SignedInEvent
            // subscription made later in Loaded would never see.
            if (vccb.account.IsLoggedOn)
            {
                ShowLoggedIn();
            }
        }

        private void ShowLoggedIn()
        {
            VisualStateManager.GoToState(this, StateSignedIn.Name, true);

            UIDispatcher.ExecuteAsync(()
                => {
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            SettingsAccountOverviewControl.settingsAccountOverViewControl.UserName = string.Format("Welcome back: {0}", vccb.account.DisplayName);
                            SettingsAccountOverviewControl.settingsAccountOverViewControl.CurrentCallerId = Settings.CallerId;
                            // Removing before adding leaves exactly one subscription even if the
                            // handler was already attached; removing a handler that is not
                            // attached has no effect on a C# event.
                            vccb.account.BalanceChangedEvt -=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.account_BalanceChangedEvt;
                            vccb.account.BalanceChangedEvt +=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.account_BalanceChangedEvt;
                            ContactList.Instance.Changed -=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.ContactList_Changed;
                            ContactList.Instance.Changed +=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.ContactList_Changed;
                        }
                    }
                });
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // Subscribing only on Loaded and unsubscribing on Unloaded ties sign-in
                    // reactions to the control being in the visual tree.
                    vccb.account.SignedInEvent += account_SignedInEvent;
                    vccb.account.SignedOut += account_SignedOut;

                    TheSettingsControl = this;
                }
            }
        }

        #region public definitions

        public event CallerIdHyperlinkClickHandler CallerIdHyperlinkClick;

        #endregion

        public delegate void CallerIdHyperlinkClickHandler(object sender);


        public event LoginAttemptedHandler LoginAttempted;

        public delegate void LoginAttemptedHandler(object sender, RoutedEventArgs e);

        private async void account_SignedInEvent(object sender, EventArgs e)
        {
            // The state change is awaited on the control's own CoreDispatcher, since the account
            // event may be raised off the UI thread.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                                      () => VisualStateManager.GoToState(this, StateSignedIn.Name, true));

            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // The outer lock covers only queuing the work; the lambda takes the lock again
                    // itself because it may run after this lock is released.
                    UIDispatcher.ExecuteAsync(()
                        => {
                            SettingsAccountOverviewControl.settingsAccountOverViewControl.UserName =
                                string.Format("Welcome back: {0}", vccb.account.DisplayName);
                            SettingsAccountOverviewControl.settingsAccountOverViewControl.CurrentCallerId = Settings.CallerId;
                            lock (cynotor.ng.synchronization)
                            {
                                // Unlike ShowLoggedIn, nothing is removed first; these additions
                                // are paired with the removals in account_SignedOut.
                                vccb.account.BalanceChangedEvt +=
                                    SettingsAccountOverviewControl.settingsAccountOverViewControl.account_BalanceChangedEvt;
                                ContactList.Instance.Changed +=
                                    SettingsAccountOverviewControl.settingsAccountOverViewControl.ContactList_Changed;
                            }

                            TheCallControl.FocusCallButton();
                        });
                }
            }
        }

        async void account_SignedOut(object sender, EventArgs e)
        {
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                                      () => VisualStateManager.GoToState(this, StateDefault.Name, true));

            UIDispatcher.ExecuteAsync(()
                => {
                    // Placeholder texts shown in the overview while no account is signed in.
                    SettingsAccountOverviewControl.settingsAccountOverViewControl.UserName = "Welcome back:";
                    SettingsAccountOverviewControl.settingsAccountOverViewControl.AccountBalance = "No balance info available";
                    SettingsAccountOverviewControl.settingsAccountOverViewControl.CurrentCallerId = "Caller id: no caller id";
                    lock (cynotor.ng.synchronization)
                    {
                        using (CLogTrace.FunctionEntry())
                        {
                            vccb.account.BalanceChangedEvt -=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.account_BalanceChangedEvt;
                            ContactList.Instance.Changed -=
                                SettingsAccountOverviewControl.settingsAccountOverViewControl.ContactList_Changed;
                        }
                    }
                });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    vccb.account.SignedInEvent -= account_SignedInEvent;
                    vccb.account.SignedOut -= account_SignedOut;
                }
            }
        }

        #region control

        #region events

        private void SettingsAccountOverviewControl_CallerIdHyperlinkClick(object sender)
        {
            // Needs at least one subscriber to CallerIdHyperlinkClick; with none, invoking the
            // null event throws NullReferenceException.
            CallerIdHyperlinkClick(sender);
        }

        #endregion

        #region properties

        /// <summary>
        /// Forwards directly to the embedded sign-in control and keeps no value of its own.
        /// </summary>
        public bool FocusAllowed
        {
            get { return this.SignInControl.FocusAllowed; }
            set { this.SignInControl.FocusAllowed = value; }
        }

        #endregion

        #region methods

        #region event handlers

        private void SettingsSignInControl_LoginAttempted(object sender, RoutedEventArgs e)
        {
            using (CLogTrace.FunctionEntry())
            {
                // Same as the caller id event: LoginAttempted must have a subscriber or this call
                // throws NullReferenceException.
                LoginAttempted(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Focus goes to the sign-in control, not to this user control.
        /// </summary>
        public void SetFocus()
        {
            using (CLogTrace.FunctionEntry())
            {
                this.SignInControl.SetFocus();
            }
        }

        #endregion
        #endregion
    }
}

#pragma warning restore 1591
