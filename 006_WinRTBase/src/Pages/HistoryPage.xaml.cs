/*
 * Lists the signed-in user's calls and message conversations, reading each from its history
 * database when the page loads. pageRoot_Loaded starts both reads and keeps their handles. Each
 * Success hands the records to its control on the UI thread, each Failed only traces the error,
 * and pageRoot_Unloaded cancels whichever read is still pending. Taps from either control go to
 * ShowDetails, which picks the contact page or the number page; the call image starts a call
 * through ContactDetailsPage.StartCall.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.LogTrace;
using WinRTBase.Code;
using WinRTBase.Common;
using WinRTBase.Controls;

namespace WinRTBase.Pages
{
    /// <summary>
    /// The latest calls and the message conversations of the signed-in user. A tap on an entry
    /// opens the other party's details; the call image calls the number again.
    /// </summary>
    public sealed partial class HistoryPage : LayoutAwarePage, Dbs.History.Call.IGet, Dbs.History.Sms.IGet
    {
        /// <summary>
        /// Handles of the two pending reads. Each becomes null once its callback has run or it has
        /// been cancelled, and that is what Unloaded checks.
        /// </summary>
        private object _SystemReferenceCalls = null;
        private object _SystemReferenceSms = null;

        public HistoryPage()
        {
            this.InitializeComponent();

            // The labels show only while a list is empty.
            TheCallHistoryControl.HistoryChanged += (s, e) => TheCallHistoryControl.isEmpty = TheCallHistoryControl.IsEmpty ? "No calls" : "";
            // The handlers are set once in the constructor, so they stay in place across every
            // load of the page; each recomputes its label from IsEmpty whenever its list changes.
            TheConversationHistoryControl.HistoryChanged += (s, e) => TheConversationHistoryControl.isEmpty = TheConversationHistoryControl.IsEmpty ? "No messages" : "";
        }

        private void pageRoot_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // Set before the reads start, so a failed read leaves these labels showing,
                    // since Failed only traces.
                    TheCallHistoryControl.isEmpty = "No calls";
                    TheConversationHistoryControl.isEmpty = "No messages";
                    // Read when the call items are built, so it is set before any Calls arrive.
                    TheCallHistoryControl.ContactNameVisibility = Visibility.Visible;

                    // Started on every Loaded, so both lists are read again each time the page is
                    // shown.
                    Dbs.History.Call.Get.Start(this, null, out _SystemReferenceCalls);
                    Dbs.History.Sms.Get.Start(null, this, out _SystemReferenceSms);
                }
            }
        }

        private void pageRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // Only a read that is still pending is cancelled; a finished one has already
                    // cleared its handle.
                    if (_SystemReferenceCalls != null)
                    {
                        Dbs.History.Call.Get.Cancel(_SystemReferenceCalls);
                        _SystemReferenceCalls = null;
                    }
                    if (_SystemReferenceSms != null)
                    {
                        Dbs.History.Sms.Get.Cancel(_SystemReferenceSms);
                        _SystemReferenceSms = null;
                    }
                }
            }
        }

        /// <summary>
        /// The details page of a party: the contact's page when it is one, else the number's.
        /// </summary>
        private static void ShowDetails(Contact contact, string otherPartyId)
        {
            // A contact opens ContactDetailsPage with its two-item list, where "" means no number
            // is preselected; any other party opens NonContactDetailsPage with its id.
            if (contact != null)
            {
                List<Object> parameter = new List<Object>();
                parameter.Add(contact);
                parameter.Add("");
                Misc.Navigate(typeof(ContactDetailsPage), parameter);
            }
            else
            {
                Misc.Navigate(typeof(NonContactDetailsPage), otherPartyId);
            }
        }

        private void TheCallHistoryControl_CallImageClickedEvent(CallHistoryControl.CallItem item)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // Calls the record's OtherParty number, while the details use OtherPartyId;
                    // the contact is passed along as it stands and can be null.
                    ContactDetailsPage.StartCall(item.Contact, item.Call.OtherParty);
                }
            }
        }

        private void TheCallHistoryControl_CallInfoClickedEvent(CallHistoryControl.CallItem item)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    ShowDetails(item.Contact, item.Call.OtherPartyId);
                }
            }
        }

        private void TheConversationHistoryControl_ConversationSelected(Contact contact, string otherPartyId)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    ShowDetails(contact, otherPartyId);
                }
            }
        }

        /// <summary>
        /// A selection change needs nothing here; a click is handled by ConversationSelected.
        /// </summary>
        private void TheConversationHistoryControl_ConversationSelectionChanged()
        {
        }

        void Dbs.History.Call.IGet.Failed(object systemReference, object clientReference, string error)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // The call list keeps what it showed, so after a failure with no records the "No
                // calls" label from Loaded stays.
                _SystemReferenceCalls = null;
                cynotor.ng.logtrace.Trace(error);
            }
        }

        void Dbs.History.Call.IGet.Success(object systemReference, object clientReference, List<Dbs.History.Call.Record> historyRecords)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                _SystemReferenceCalls = null;
                // Assigned through UIDispatcher so that the control is changed on the UI thread.
                UIDispatcher.ExecuteAsync(() => TheCallHistoryControl.Calls = historyRecords);
            }
        }

        void Dbs.History.Sms.IGet.Failed(object systemReference, object clientReference, string error)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                // Handled as for the calls: the handle is cleared and the error traced, and the
                // "No messages" label stays.
                _SystemReferenceSms = null;
                cynotor.ng.logtrace.Trace(error);
            }
        }

        void Dbs.History.Sms.IGet.Success(object systemReference, object clientReference, List<Dbs.History.Sms.Record> historyRecords)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                _SystemReferenceSms = null;
                // The handle is cleared first, then the records go to the conversation control on
                // the UI thread.
                UIDispatcher.ExecuteAsync(() => TheConversationHistoryControl.Conversations = historyRecords);
            }
        }
    }
}
