using System;
using System.Collections.Generic;
using Windows.UI.Popups;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using WinRTBase.Code;
using WinRTBase.Common;
using WinRTBase.Controls;

namespace WinRTBase.Pages
{
    /// <summary>
    /// One contact: its numbers to call, the messages with it and the calls with it. The navigation
    /// parameter is a two-item list, the Contact and the number to preselect ("" for none).
    /// </summary>
    public sealed partial class ContactDetailsPage : LayoutAwarePage, Dbs.History.Call.IGet
    {
        private object _SystemReferenceCalls = null;

        public ContactDetailsPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The contact shown; App compares it to avoid stacking a second page for the same contact.
        /// </summary>
        public Contact CurrentContact { get; private set; }

        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    List<Object> parameter = navigationParameter as List<Object>;
                    CurrentContact = parameter[0] as Contact;
                    string phoneNumber = parameter[1] as string;

                    pageTitle.Text = CurrentContact.Name;
                    lvPhoneNumbers.ItemsSource = CurrentContact.ltPhoneNumber;
                    TheSmsControl.InitSmsControl(CurrentContact, phoneNumber);

                    // The calls are stored under the contact's name and type (see Storage).
                    Dbs.History.Call.Get.Start(this, null, out _SystemReferenceCalls, CurrentContact.Name, Convert.ToInt16(CurrentContact.eContactType));
                }
            }
        }

        /// <summary>
        /// Starts a VoIP call to number, the same way the dialer does.
        /// </summary>
        internal static void StartCall(Contact contact, string number)
        {
            if (!vccb.account.IsLoggedOn)
            {
                Misc.MessageBoxRT("Not signed in", "Please sign in first in order to make calls.");
            }
            else if ((ActiveCalls.Instance.ActiveVoipCall != null) || (ActiveCalls.Instance.ActiveCallBackCall != null))
            {
                Misc.MessageBoxRT("Call already in progress", "Please end the current call before starting a new call.");
            }
            else
            {
                Settings.LastDialed = number;
                Misc.Navigate(typeof(ActiveCallPage), new ActiveCallPage.NavigationParameter() { Contact = contact, Destination = number });
            }
        }

        private void lvPhoneNumbers_ItemClick(object sender, ItemClickEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    StartCall(CurrentContact, (e.ClickedItem as ContactPhoneNumber).sPhoneNumber);
                }
            }
        }

        /// <summary>
        /// Pins the contact to Start. The tile launches the app with "contacttile" and the contact's
        /// PinHash as its id, from which App and StartPage open this page again.
        /// </summary>
        private void btnPin_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    SecondaryTile tile = new SecondaryTile(CurrentContact.PinHash, CurrentContact.Name, "contacttile", new Uri("ms-appx:///images/contacttile.png"), TileSize.Square150x150);
                    tile.RequestCreateForSelectionAsync(StartPage.GetElementRect((FrameworkElement)sender), Placement.Below);
                }
            }
        }

        private void TheCallHistoryControl_CallImageClickedEvent(CallHistoryControl.CallItem item)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(0))
                {
                    StartCall(CurrentContact, item.Call.OtherParty);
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
