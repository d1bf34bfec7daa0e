/*
 * Adds the number typed in TheNewCallerIdControl to the signed-in account's caller ids through
 * AddPhoneNr, one request at a time. The click builds a PhoneNrInfo and starts the request. The
 * matching callback clears the pending handle. On success it adds the number to
 * vccb.account.PhoneNrs, marked verified or not, and then, on the UI thread, either opens
 * CallerIdVerificationSelectionPage with it or goes back. A failure only shows the server's
 * description in tbStatus.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;
using Cynotor.Vccb.Portal.ConnectionServer.UserServer;
using WinRTBase.Code;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// Adds a number to the account's caller ids. A number the server does not take as verified
    /// goes on to the choice of how to verify it.
    /// </summary>
    public sealed partial class AddCallerIdPage : LayoutAwarePage, IAddPhoneNr
    {
        /// <summary>
        /// Handle of the pending AddPhoneNr request, and the page's busy flag: it is non-null from
        /// Start until a callback clears it.
        /// </summary>
        private object _SystemReference = null;
        private PhoneNrInfo _PhoneNrInfo = null;

        public AddCallerIdPage()
        {
            this.InitializeComponent();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    if (!vccb.account.IsLoggedOn)
                    {
                        Misc.MessageBoxRT("Not signed in", "Please sign in first in order to add a caller ID.");
                        return;
                    }

                    // A request is still pending, so a second click is ignored instead of starting
                    // another add.
                    if (_SystemReference != null)
                    {
                        return;
                    }

                    // Kept in a field because the success callback records this same object and
                    // passes it on to the verification choice.
                    _PhoneNrInfo = new PhoneNrInfo() { PhoneNr = TheNewCallerIdControl.PhoneNr, PhoneNrType = TheNewCallerIdControl.PhoneNrType };
                    tbStatus.Text = "Adding " + _PhoneNrInfo.PhoneNr;
                    AddPhoneNr.Start(this, null, out _SystemReference, Settings.Username, _PhoneNrInfo.PhoneNr, (Messages.UserServerMessage.EPhoneNrType)_PhoneNrInfo.PhoneNrType, Messages.UserServerMessage.EPlatform.WINRT);
                }
            }
        }

        /// <summary>
        /// The server tells whether the number needs verifying (it sent a verify type).
        /// </summary>
        void IAddPhoneNr.IAddPhoneNrSuccess(object systemReference, object clientReference, string phoneNumber, bool needsVerification)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // Cleared first so that Add can be pressed again whatever happens next.
                _SystemReference = null;
                // The account's list is what the caller id choice and SetVerified read.
                _PhoneNrInfo.Verified = !needsVerification;
                vccb.account.PhoneNrs.Add(_PhoneNrInfo);
                // Navigation and GoBack are queued through UIDispatcher, as every UI change in
                // these callbacks is.
                UIDispatcher.ExecuteAsync(() =>
                {
                    if (needsVerification)
                    {
                        Misc.Navigate(typeof(CallerIdVerificationSelectionPage), _PhoneNrInfo);
                    }
                    else
                    {
                        // The number is already verified, so the page goes back one page in the
                        // frame if the frame can go back.
                        GoBack(this, null);
                    }
                });
            }
        }

        void IAddPhoneNr.IAddPhoneNrFailed(object systemReference, object clientReference, string description, int resultCode)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // Cleared so the user can retry; the number stays in TheNewCallerIdControl, since
                // the click reads it from there.
                _SystemReference = null;
                UIDispatcher.ExecuteAsync(() => tbStatus.Text = description);
            }
        }
    }
}
