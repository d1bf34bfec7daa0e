/*
 * A debug panel that lets a logged-on user ask for a verification code by narrator call or SMS,
 * send the received code back, and register a phone number. Each button handler takes the shared
 * synchronization lock, opens a trace scope, checks the logon state and then starts one request.
 * Each request gets the control itself as the callback target, plus the username, the number typed
 * in tbPhoneNr and the account's product number. Results come back through the explicit interface
 * implementations below, and messages to the user go through MessageBoxRT.
 */
using System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;
using Cynotor.Vccb.Portal.ConnectionServer.UserServer;
using Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer;
using Cynotor.Ng.LogTrace;
using Windows.UI.Xaml.Controls;
using WinRTBase.Code;

namespace WinRTBase.Controls.Debug
{
    public sealed partial class VerificationControl : UserControl, IValidateCode, IAddPhoneNr, ISms, INarrator
    {
        public VerificationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The radio buttons choose the request. Narrator wins if both are set, and nothing is sent
        /// if neither is checked. IsChecked is nullable, so each test checks for null before
        /// reading Value.
        /// </summary>
        private void btnRequestCode_Click(object sender, RoutedEventArgs e)
        {
            // Every handler takes the shared cynotor.ng.synchronization lock, so clicks serialize
            // with other code that holds it.
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // Any exception from the start calls, or from converting the product number,
                    // becomes a dialog titled with the exception type name. Only this handler
                    // catches; the other two let exceptions through.
                    try
                    {

                        if (rbNarrator.IsChecked != null && rbNarrator.IsChecked.Value)
                        {
                            // The logon check sits inside each branch, so with neither option
                            // checked a click does nothing at all, even when logged off.
                            if (!vccb.account.IsLoggedOn)
                            {
                                MessageBoxRT("Not logged in", "You are not logged in");
                                // Returning here still disposes the trace scope and releases the
                                // lock, because both are left through their blocks.
                                return;
                            }

                            // The token is passed out but never read after the call, so nothing
                            // here tracks the started request.
                            object narratorCtoken = null;
                            Narrator.Start(this, null, out narratorCtoken, Settings.Username, tbPhoneNr.Text, Convert.ToInt32(vccb.account.WxxProductNr));
                        }
                        else if (rbSms.IsChecked != null && rbSms.IsChecked.Value)
                        {
                            if (!vccb.account.IsLoggedOn)
                            {
                                MessageBoxRT("Not logged in", "You are not logged in");
                                return;
                            }
                            object smsctoken = null;
                            // Takes the same arguments as the narrator request; the full namespace
                            // path selects the Sms type from the verification server namespace.
                            Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer.Sms.Start (this, null, out smsctoken, Settings.Username, tbPhoneNr.Text, Convert.ToInt32(vccb.account.WxxProductNr));
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxRT(ex.GetType().Name, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the code from tbVerificationCode together with whatever number is still in
        /// tbPhoneNr. No try/catch wraps this call.
        /// </summary>
        private void btnValidateCode_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (!vccb.account.IsLoggedOn)
                    {
                        MessageBoxRT("Not logged in", "You are not logged in");
                        return;
                    }

                    // The out token is declared inline and is not used afterwards.
                    Cynotor.Vccb.Portal.ConnectionServer.UserServer.VerificationServer.ValidateCode.Start(this, null, out object ctoken, Settings.Username, tbPhoneNr.Text, Convert.ToInt32(vccb.account.WxxProductNr), tbVerificationCode.Text);
                }
            }
        }

        private void btnAddPhoneNr_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    if (!vccb.account.IsLoggedOn)
                    {
                        MessageBoxRT("Not logged in", "You are not logged in");
                        return;
                    }

                    // The number type is always Home here, whatever number is typed.
                    PhoneNrInfo phoneNrInfo = new PhoneNrInfo() { PhoneNr = tbPhoneNr.Text, PhoneNrType = PhoneNrInfo.EPhoneNrType.Home };
                    // The cast converts by underlying value, so Home arrives as Home only while
                    // both enums give it the same number. The platform is fixed to WINRT.
                    AddPhoneNr.Start(this, null, out object ctoken, Code.Settings.Username, phoneNrInfo.PhoneNr, (Messages.UserServerMessage.EPhoneNrType)phoneNrInfo.PhoneNrType, Messages.UserServerMessage.EPlatform.WINRT);
                }
            }
        }

        /// <summary>
        /// ValidateCode calls this on success; here it only records entry in the trace.
        /// </summary>
        void IValidateCode.IValidateCodeSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }

        void IValidateCode.IValidateCodeFailed(object systemReference, object clientReference, ValidateCode.EError eError, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }

        /// <summary>
        /// As async void, this returns at the first await, so the calling handler finishes and
        /// releases the lock before the dialog closes. MessageDialog takes the content first and
        /// the title second, the reverse of this method's parameter order.
        /// </summary>
        async void MessageBoxRT(string Title, string Content)
        {

            var dialog = new MessageDialog(Content, Title);

            bool? result = null;
            dialog.Commands.Add(new UICommand("OK", cmd => result = true));

            await dialog.ShowAsync();
        }

        /// <summary>
        /// Receives the stored number and its verified flag from AddPhoneNr; only the trace entry
        /// is recorded.
        /// </summary>
        void IAddPhoneNr.IAddPhoneNrSuccess(object systemReference, object clientReference, string phonenumber, bool verified)
        {
            using (CLogTrace.FunctionEntry())
            {

            }
        }

        void IAddPhoneNr.IAddPhoneNrFailed(object systemReference, object clientReference, string description, int error)
        {
            using (CLogTrace.FunctionEntry())
            {
           
            }
        }

        void ISms.ISmsSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }

        /// <summary>
        /// An SMS failure carries both a local error and the server's result code.
        /// </summary>
        void ISms.ISmsFailed(object systemReference, object clientReference, Sms.EError eError, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }

        void INarrator.INarratorSuccess(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }

        /// <summary>
        /// A narrator failure reports only the server result code and a description.
        /// </summary>
        void INarrator.INarratorFailed(object systemReference, object clientReference, Messages.VerificationServerMessage.Result.EResultCode eResultCode, string description)
        {
            using (CLogTrace.FunctionEntry())
            {
                
            }
        }
    }
}
