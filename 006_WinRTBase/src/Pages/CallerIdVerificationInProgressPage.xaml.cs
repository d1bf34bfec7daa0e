/*
 * Drives the verification of one caller id in two phases. LoadState reads the PhoneNrInfo and the
 * chosen way from the navigation parameter and starts either an Sms or a Narrator request. The
 * validate button then cancels whatever is still pending and starts ValidateCode with the entered
 * text. One request is tracked at a time in _SystemReference, with _Cancel holding the Cancel of
 * the kind that started it. Each callback clears the handle and shows its outcome on the UI
 * thread; a validated code marks the number verified on the account and leaves two pages back.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;
using Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer;
using WinRTBase.Code;
using WinRTBase.Common;

namespace WinRTBase.Pages
{
    /// <summary>
    /// Verifies a caller id: asks the verification server to send a code by SMS or to read it out
    /// by phone (unless the user already has one), then validates the code the user enters.
    /// The navigation parameter is the two-item list of CallerIdVerificationSelectionPage: the
    /// PhoneNrInfo, then the Misc.EVerificationType.
    /// </summary>
    public sealed partial class CallerIdVerificationInProgressPage : LayoutAwarePage, ISms, INarrator, IValidateCode
    {
        /// <summary>
        /// The number being verified, taken from the navigation parameter; every request and
        /// SetVerified use its PhoneNr.
        /// </summary>
        private PhoneNrInfo _pni;
        private object _SystemReference = null;
        /// <summary>
        /// Set together with _SystemReference before each Start, so CancelRequest always calls the
        /// Cancel that belongs to the request the handle came from.
        /// </summary>
        private Action<object> _Cancel = null;

        public CallerIdVerificationInProgressPage()
        {
            this.InitializeComponent();
        }

        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // LoadState runs on every navigation to this page, going back or forward
                    // included, so a request is started each time the page is entered.
                    List<Object> li = navigationParameter as List<Object>;
                    _pni = li[0] as PhoneNrInfo;
                    Misc.EVerificationType verificationType = (Misc.EVerificationType)li[1];

                    // Hidden first, so a verification type the switch does not handle leaves only
                    // the prompt to enter a code, with no request and no busy bar.
                    pbBusy.Visibility = Visibility.Collapsed;
                    tbStatus.Text = "Enter the verification code for " + _pni.PhoneNr;

                    switch (verificationType)
                    {
                        case Misc.EVerificationType.eVerifySMS:
                            SetBusy("A verification code is sent to " + _pni.PhoneNr + " by SMS");
                            _Cancel = Sms.Cancel;
                            Sms.Start(this, null, out _SystemReference, Settings.Username, _pni.PhoneNr, Convert.ToInt32(vccb.account.WxxProductNr));
                            break;

                        case Misc.EVerificationType.eVerifyNarrator:
                            SetBusy(_pni.PhoneNr + " is called to tell you the verification code");
                            _Cancel = Narrator.Cancel;
                            Narrator.Start(this, null, out _SystemReference, Settings.Username, _pni.PhoneNr, Convert.ToInt32(vccb.account.WxxProductNr));
                            break;
                    }
                }
            }
        }

        private void SetBusy(string status)
        {
            tbStatus.Text = status;
            pbBusy.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the outcome of a request on the UI thread; the request is over.
        /// </summary>
        private void SetDone(string status)
        {
            // Cleared before the UI work is queued, so the handle no longer counts as pending as
            // soon as the callback returns.
            _SystemReference = null;
            UIDispatcher.ExecuteAsync(() =>
            {
                tbStatus.Text = status;
                pbBusy.Visibility = Visibility.Collapsed;
            });
        }

        private void btnValidateCode_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // Only an empty box is refused; any other text goes to the server as it is.
                    if (tbVerificationCode.Text == "")
                    {
                        Misc.MessageBoxRT("Code empty", "Please enter the verification code.");
                        return;
                    }

                    // Must run before _Cancel is replaced, because it cancels a send or call
                    // request that is still pending through that request's own Cancel; after it,
                    // only the validation is tracked.
                    CancelRequest();
                    SetBusy("Verifying the code");
                    _Cancel = ValidateCode.Cancel;
                    ValidateCode.Start(this, null, out _SystemReference, Settings.Username, _pni.PhoneNr, Convert.ToInt32(vccb.account.WxxProductNr), tbVerificationCode.Text);
                }
            }
        }

        /// <summary>
        /// Does nothing when no request is pending, and it nulls the handle afterwards, so calling
        /// it twice cancels only once.
        /// </summary>
        private void CancelRequest()
        {
            if (_SystemReference != null)
            {
                _Cancel(_SystemReference);
                _SystemReference = null;
            }
        }

        private void pageRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // Leaving the page cancels whichever request is still pending, through the
                    // stored _Cancel of its kind.
                    CancelRequest();
                }
            }
        }

        void ISms.ISmsSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                SetDone("Enter the code you received by SMS");
            }
        }

        void ISms.ISmsFailed(object systemReference, object clientReference, Sms.EError eError, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                SetDone("Sending the code failed: " + description);
            }
        }

        void INarrator.INarratorSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                SetDone("Enter the code you were told");
            }
        }

        void INarrator.INarratorFailed(object systemReference, object clientReference, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                SetDone("Calling you failed: " + description);
            }
        }

        void IValidateCode.IValidateCodeSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // Cleared directly rather than through SetDone, because on success the page is
                // left instead of showing a status.
                _SystemReference = null;
                // As the core's VerifyCode does, so the number can be chosen as caller id at once.
                vccb.account.SetVerified(_pni.PhoneNr);
                UIDispatcher.ExecuteAsync(() =>
                {
                    Misc.MessageBoxRT("Caller ID verified", _pni.PhoneNr + " can now be used as caller ID.");

                    // Back past the choice of verification to where it was started from.
                    Frame frame = this.Frame;
                    // The first step leaves this page and the second leaves the verification
                    // choice; CanGoBack is checked each time, so a shorter back stack stops early.
                    if (frame.CanGoBack) frame.GoBack();
                    if (frame.CanGoBack) frame.GoBack();
                });
            }
        }

        void IValidateCode.IValidateCodeFailed(object systemReference, object clientReference, ValidateCode.EError eError, string description)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // The entered code stays in the box, so pressing validate again starts a new
                // request with it.
                SetDone("The code was not accepted: " + description);
            }
        }
    }
}
