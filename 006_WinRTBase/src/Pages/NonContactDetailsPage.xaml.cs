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
    /// A number that belongs to no contact: calling it, the messages with it and the calls with it.
    /// The navigation parameter is the number.
    /// </summary>
    public sealed partial class NonContactDetailsPage : LayoutAwarePage, Dbs.History.Call.IGet
    {
        private object _SystemReferenceCalls = null;

        public NonContactDetailsPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A contact made for the number, named after it, in the way the dialer makes one for an
        /// unknown number. It is not in the ContactList.
        /// </summary>
        public Contact CurrentContact { get; private set; }

        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    string phoneNumber = navigationParameter as string;

                    CurrentContact = new Contact();
                    CurrentContact.eContactType = EContactType.Unknown;
                    CurrentContact.ltPhoneNumber.Add(new ContactPhoneNumber(EPhoneNumberType.Other, phoneNumber));
                    CurrentContact.Name = phoneNumber;

                    pageTitle.Text = phoneNumber;
                    lvPhoneNumbers.ItemsSource = CurrentContact.ltPhoneNumber;
                    TheSmsControl.InitSmsControl(CurrentContact, phoneNumber);

                    // Calls with an unknown number are stored under the number, type Unknown.
                    Dbs.History.Call.Get.Start(this, null, out _SystemReferenceCalls, phoneNumber, Convert.ToInt16(EContactType.Unknown));
                }
            }
        }

        private void lvPhoneNumbers_ItemClick(object sender, ItemClickEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    // An unknown number goes to the call page without a contact, as from the dialer.
                    ContactDetailsPage.StartCall(null, (e.ClickedItem as ContactPhoneNumber).sPhoneNumber);
                }
            }
        }

        private void TheCallHistoryControl_CallImageClickedEvent(CallHistoryControl.CallItem item)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    ContactDetailsPage.StartCall(null, item.Call.OtherParty);
                }
            }
        }

        private void pageRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    if (_SystemReferenceCalls != null)
                    {
                        Dbs.History.Call.Get.Cancel(_SystemReferenceCalls);
                        _SystemReferenceCalls = null;
                    }
                }
            }
        }

        void Dbs.History.Call.IGet.Failed(object systemReference, object clientReference, string error)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                _SystemReferenceCalls = null;
                cynotor.ng.logtrace.Trace(error);
            }
        }

        void Dbs.History.Call.IGet.Success(object systemReference, object clientReference, List<Dbs.History.Call.Record> historyRecords)
        {
            using (CLogTrace.FunctionEntry(0))
            {
                _SystemReferenceCalls = null;
                UIDispatcher.ExecuteAsync(() => TheCallHistoryControl.Calls = historyRecords);
            }
        }
    }
}
