/*
 * Provides an SMS compose area: a text box for the message, a send button, a character counter and
 * a combo box of the other party's phone numbers. The control does not send anything itself.
 * Pressing send hands the text to SendClick subscribers, and choosing a number raises
 * OtherPartySelectionChanged. Each text edit updates the send button state, the counter and the
 * text box length cap, then forwards TextChanged. The UI handlers run under a shared lock object.
 * Callers fill the combo box with InitOtherPartyNumbers before the user picks a number.
 */
using System.Collections.Generic;
using Cynotor.Ng.Synchronization1;
using Cynotor.Ng.LogTrace;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Cynotor.Vccb;
using WinRTBase.Code;
using Windows.ApplicationModel;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;
using ContactPhoneNumber = WinRTBase.Code.ContactPhoneNumber;


namespace WinRTBase.Controls {
    public sealed partial class SmsComposeControl : UserControl {
        /// <summary>
        /// Receives the message text at the moment the user confirms sending.
        /// </summary>
        public delegate void SendClickHandler (string Text);

        /// <summary>
        /// Backing list for SendClick; null until the first subscriber. btnSend_Click calls it
        /// directly, so a handler has to be attached before the send button is used.
        /// </summary>
        private SendClickHandler m_SendClickHandler;

        public event SendClickHandler SendClick {
            // Lock-free subscribe: reads the current list and builds a combined list. The swap
            // happens only if the field still holds the value that was read. If another thread
            // changed it meanwhile, CompareExchange returns that newer value and the loop retries
            // with it.
            add {
                SendClickHandler handler = this.m_SendClickHandler;
                SendClickHandler handler2;
                do {
                    handler2 = handler;
                    SendClickHandler handler3 = (SendClickHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<SendClickHandler>(ref this.m_SendClickHandler, handler3, handler2);
                } while (handler != handler2);
            }
            // Same retry loop, using Delegate.Remove. Removing a handler that was never added
            // leaves the list unchanged, and removing the last one sets the field back to null.
            remove {
                SendClickHandler handler = this.m_SendClickHandler;
                SendClickHandler handler2;
                do {
                    handler2 = handler;
                    SendClickHandler handler3 = (SendClickHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<SendClickHandler>(ref this.m_SendClickHandler, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Receives the selected number as the string stored in the combo box item.
        /// </summary>
        public delegate void OtherPartySelectionChangedHandler (string PhoneNumber);

        private OtherPartySelectionChangedHandler m_OtherPartySelectionChangedHandler;

        /// <summary>
        /// Uses the same compare-and-swap subscribe and unsubscribe loops as SendClick.
        /// </summary>
        public event OtherPartySelectionChangedHandler OtherPartySelectionChanged {
            add {
                OtherPartySelectionChangedHandler handler = this.m_OtherPartySelectionChangedHandler;
                OtherPartySelectionChangedHandler handler2;
                do {
                    handler2 = handler;
                    OtherPartySelectionChangedHandler handler3 = (OtherPartySelectionChangedHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<OtherPartySelectionChangedHandler>(ref this.m_OtherPartySelectionChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
            remove {
                OtherPartySelectionChangedHandler handler = this.m_OtherPartySelectionChangedHandler;
                OtherPartySelectionChangedHandler handler2;
                do {
                    handler2 = handler;
                    OtherPartySelectionChangedHandler handler3 = (OtherPartySelectionChangedHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<OtherPartySelectionChangedHandler>(ref this.m_OtherPartySelectionChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Backing list for TextChanged, which passes on the text box's own TextChangedEventArgs
        /// unchanged.
        /// </summary>
        private System.EventHandler<RoutedEventArgs> m_TextChangedHandler;

        public event System.EventHandler<RoutedEventArgs> TextChanged {
            add {
                System.EventHandler<RoutedEventArgs> handler = this.m_TextChangedHandler;
                System.EventHandler<RoutedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<RoutedEventArgs> handler3 = (System.EventHandler<RoutedEventArgs>)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<RoutedEventArgs>>(ref this.m_TextChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
            remove {
                System.EventHandler<RoutedEventArgs> handler = this.m_TextChangedHandler;
                System.EventHandler<RoutedEventArgs> handler2;
                do {
                    handler2 = handler;
                    System.EventHandler<RoutedEventArgs> handler3 = (System.EventHandler<RoutedEventArgs>)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<RoutedEventArgs>>(ref this.m_TextChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
        }

        private System.ComponentModel.PropertyChangedEventHandler m_PropertyChangedHandler;

        /// <summary>
        /// Raised only from the Text setter, not when the user types, so bindings see programmatic
        /// changes only.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.m_PropertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.m_PropertyChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.m_PropertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.m_PropertyChangedHandler, handler3, handler2);
                } while (handler != handler2);
            }
        }

        public string Text {
            get {
                return this.tbSMSMessage.Text;
            }
            // Assigns straight to the text box, then always reports "Text" as changed, even when
            // the value is the same.
            set {
                this.tbSMSMessage.Text = value;

                if (this.m_PropertyChangedHandler != null) {
                    this.m_PropertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs("Text"));
                }
            }
        }

        public List<string> OtherPartyNumbers = new List<string>();

        public SmsComposeControl () {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the initial send button state so that text already in the box when the control
        /// loads can be sent right away.
        /// </summary>
        private void UserControl_Loaded (object sender, RoutedEventArgs e) {
            lock (cynotor.ng.synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    if (this.tbSMSMessage.Text != string.Empty)
                        this.btnSend.IsEnabled = true;
                    else
                        this.btnSend.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Runs in two phases. The lock block only decides whether a caller id exists, and the flag
        /// carries that decision out. The dialog has to be awaited outside the lock, because C#
        /// does not allow await inside a lock body.
        /// </summary>
        private async void btnSend_Click (object sender, RoutedEventArgs e) {
            bool bSetCallerIdPressed = false;

            lock (cynotor.ng.synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    // With a caller id present, the text goes to the subscriber first. The box is
                    // then cleared, send is disabled until new text arrives, and focus returns for
                    // the next message.
                    if (vccb.account.CallerId.Length > 0) {
                        m_SendClickHandler(this.tbSMSMessage.Text);

                        this.tbSMSMessage.Text = string.Empty;
                        this.btnSend.IsEnabled = false;

                        this.tbSMSMessage.Focus(FocusState.Programmatic);
                    }
                    else {
                        bSetCallerIdPressed = true;
                    }
                }
            }

            // Each dialog command's callback sets its own nullable flag. If the dialog closes any
            // other way, both flags stay null and nothing is sent.
            if (bSetCallerIdPressed) {
                bool? sendanyway = null;
                bool? setcallerid = null;

                MessageDialog mdSetDefaultCallerId =
                    new MessageDialog("You have not selected a proper caller id.\r\nThe recipient of this text message will not be able to reply on this message", "No caller id selected");
                mdSetDefaultCallerId.Commands.Add(new UICommand("Set caller id", (cmd) => {
                    setcallerid = true;
                }));
                mdSetDefaultCallerId.Commands.Add(new UICommand("Send anyway", (cmd) => {
                    sendanyway = true;
                }));
                await mdSetDefaultCallerId.ShowAsync();

                // Takes the lock again because it was released during the await. The text sent is
                // whatever the box holds after the dialog closes.
                if (sendanyway != null && sendanyway == true) {
                    lock (cynotor.ng.synchronization) {
                        using (CLogTrace.FunctionEntry()) {
                            m_SendClickHandler(this.tbSMSMessage.Text);

                            this.tbSMSMessage.Text = string.Empty;
                            this.btnSend.IsEnabled = false;

                            this.tbSMSMessage.Focus(FocusState.Programmatic);
                        }
                    }
                }

                // Leaves the typed text in place and navigates to the options page.
                if (setcallerid != null && setcallerid == true)
                    Misc.Navigate(typeof(Pages.OptionsPage), null);
            }
        }

        /// <summary>
        /// Appends each number to the combo box in list order without clearing existing items. With
        /// an empty phoneNumber, the first Mobile entry is chosen. Otherwise the last entry equal
        /// to phoneNumber wins, because later matches overwrite the index. With no match, index 0
        /// is used. Example: for [Home A, Mobile B, Mobile C], "" selects 1, "C" selects 2 and "X"
        /// selects 0.
        /// </summary>
        public void InitOtherPartyNumbers (List<ContactPhoneNumber> otherPartyNumbers, string phoneNumber) {
            using (CLogTrace.FunctionEntry()) {
                int nPhoneNumberSelected = -1;
                int nIndex = 0;

                foreach (ContactPhoneNumber cpn in otherPartyNumbers) {
                    this.cbOtherPartyNumbers.Items.Add(cpn.sPhoneNumber);

                    // A null phoneNumber is not equal to "", so it takes the matching branch,
                    // finds no match and ends at index 0.
                    if (phoneNumber == "") {
                        if (cpn.ePhoneNumberType == EPhoneNumberType.Mobile &&
                            nPhoneNumberSelected == -1)
                            nPhoneNumberSelected = nIndex;
                    }
                    else {
                        if (cpn.sPhoneNumber == phoneNumber) {
                            nPhoneNumberSelected = nIndex;
                        }
                    }

                    nIndex++;
                }
                // Setting SelectedIndex here normally raises SelectionChanged, so subscribers
                // learn the initial number.
                if (nPhoneNumberSelected > -1)
                    this.cbOtherPartyNumbers.SelectedIndex = nPhoneNumberSelected;
                else
                    this.cbOtherPartyNumbers.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// SelectedItem is null when the selection is cleared. The check skips raising the event in
        /// that case, as well as when nobody is subscribed.
        /// </summary>
        private void cbOtherPartyNumbers_SelectionChanged (object sender, SelectionChangedEventArgs e) {
            lock (cynotor.ng.synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    if (m_OtherPartySelectionChangedHandler != null && this.cbOtherPartyNumbers.SelectedItem != null)
                        m_OtherPartySelectionChangedHandler(this.cbOtherPartyNumbers.SelectedItem.ToString());
                }
            }
        }

        /// <summary>
        /// Order matters here. The send state and the counter are updated before outside
        /// subscribers are told, so they observe a consistent control.
        /// </summary>
        private void tbSMSMessage_TextChanged (object sender, TextChangedEventArgs e) {
            lock (cynotor.ng.synchronization) {
                using (CLogTrace.FunctionEntry()) {
                    if (this.tbSMSMessage.Text != string.Empty)
                        this.btnSend.IsEnabled = true;
                    else
                        this.btnSend.IsEnabled = false;

                    RecalculateMaxChars();

                    if (this.m_TextChangedHandler != null)
                        this.m_TextChangedHandler(this, e);
                }
            }
        }

        /// <summary>
        /// Runs inside the TextChanged handler's lock. Misc.SmsInfo supplies the segment count, the
        /// characters required and the maximum for the current text, and these drive both the label
        /// and the length cap.
        /// </summary>
        private void RecalculateMaxChars () {
            using (CLogTrace.FunctionEntry()) {
                var segments = 0;
                int numCharactersRequired;
                int maxNumChars;
                Misc.SmsInfo(this.tbSMSMessage.Text, out segments, out numCharactersRequired, out maxNumChars);

                // Shows "required/max" for a single segment and prefixes the segment count
                // otherwise. For example, 3 segments gives "3 messages, required/max".
                if (segments == 1)
                    this.smsCharsText.Text = string.Format("{0}/{1}", numCharactersRequired, maxNumChars);
                else
                    this.smsCharsText.Text = string.Format("{0} messages, {1}/{2}", segments, numCharactersRequired, maxNumChars);

                // The gap between the count SmsInfo reports and the raw string length. Subtracting
                // it from the caps keeps MaxLength in text box characters. For example, 12
                // required for a 10 character text gives a gap of 2, so a cap of 100 becomes 98.
                int numCharacterLeftWhenMultipleMessages = numCharactersRequired - this.Text.Length;

                // From four segments on, the cap comes from SmsInfo's own maximum.
                if (segments >= 4) {
                    this.tbSMSMessage.MaxLength = maxNumChars - numCharacterLeftWhenMultipleMessages;
                }
                else {
                    // Below four segments, the cap is Misc.MaxCharacterCount for the
                    // Misc.IsSmSUTF16 result and 4, the same count as the branch threshold.
                    this.tbSMSMessage.MaxLength =
                        Misc.MaxCharacterCount(Misc.IsSmSUTF16(this.Text), 4) - numCharacterLeftWhenMultipleMessages;
                }
            }
        }

        /// <summary>
        /// The combo box items are the number strings added by InitOtherPartyNumbers, so an equal
        /// string selects that entry. Unlike the UI handlers, this runs without the shared lock.
        /// </summary>
        public void SetOtherPartyComboBox (string OtherParty) {
            using (CLogTrace.FunctionEntry()) {
                this.cbOtherPartyNumbers.SelectedItem = OtherParty;
            }
        }
    }
}
