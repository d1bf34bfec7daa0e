/*
 * Displays a list of call records as clickable, selectable rows and relays user actions to the
 * hosting page. Setting Calls wraps each Record in a CallItem, adds the matching contact from
 * ContactList and the current ContactNameVisibility, then binds the shared _Items collection to
 * cvs1. Clear and the Calls setter both raise HistoryChanged after the list changes. Tile clicks,
 * item clicks and selection changes are forwarded through the public events with the affected
 * CallItem, or with no arguments for selection changes.
 */
using Dbs.History.Call;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Controls
{
    public sealed partial class CallHistoryControl : UserControl
    {
        public delegate void CallImageClickedEventHandler(CallItem item);
        public delegate void CallInfoClickedEventHandler(CallItem item);
        public delegate void CallHistorySelectionChangedHandler();
        /// <summary>
        /// Raised after Clear, and after Calls is assigned a non-null list. It is not raised when
        /// Calls is set to null, even though the list is emptied.
        /// </summary>
        internal event EventHandler HistoryChanged;
        public event CallImageClickedEventHandler CallImageClickedEvent;
        public event CallInfoClickedEventHandler CallInfoClickedEvent;
        public event CallHistorySelectionChangedHandler CallHistorySelectionChanged;

        /// <summary>
        /// The same collection instance is reused for the control's lifetime, so clearing or
        /// refilling it updates the bound view through its change notifications rather than by
        /// rebinding.
        /// </summary>
        private readonly ObservableCollection<CallItem> _Items = new ObservableCollection<CallItem> ();

        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot that later selection changes
        /// do not alter.
        /// </summary>
        public List<CallItem> SelectedCalls { get { return CallHistory.SelectedItems.Cast<CallItem>().ToList(); } }

        public void DeselectAll ()
        {
            CallHistory.SelectedItems.Clear();
        }

        public CallHistoryControl ()
        {
            using (var l = CLogTrace.Instance.FunctionEntry(this)) {
                InitializeComponent();
            }
        }

        public void Clear ()
        {
            using (var l = CLogTrace.Instance.FunctionEntry (this)) {
                _Items.Clear ();

                if (HistoryChanged != null)
                {
                    HistoryChanged(this, new EventArgs());
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                if (_Items == null)
                {
                    return true;
                }

                return _Items.Count == 0;
            }
        }

        /// <summary>
        /// Has no getter; it only sets the text of the no-calls text block.
        /// </summary>
        public string isEmpty { set { tbNoCalls.Text = value; } }

        /// <summary>
        /// Read only while Calls is being set and copied into each new CallItem, so changing it
        /// later does not affect rows already shown.
        /// </summary>
        public Visibility ContactNameVisibility { get; set; }

        public List<Record> Calls
        {
            set
            {
                // Clears before the null check, so assigning null leaves an empty list without
                // raising HistoryChanged or touching cvs1.Source.
                _Items.Clear();

                if (value != null)
                {
                    foreach (var record in value)
                    {
                        var ci = new CallItem()
                            {
                                Call = record,
                                Contact = WinRTBase.Code.ContactList.Instance.Get(record.OtherPartyId, record.OtherPartyType),
                                ContactNameVisibility = ContactNameVisibility
                            };

                        _Items.Add(ci);
                    }

                    if (HistoryChanged != null)
                    {
                        HistoryChanged(this, new EventArgs());
                    }

                    // Assigned after all items are added and the event is raised; because _Items
                    // is the same instance every time, later assignments rebind the same
                    // collection.
                    cvs1.Source = _Items;
                }
            }
        }

        public class CallItem
        {
            public Record Call { get; set; }
            public WinRTBase.Code.Contact Contact { get; set; }
            public Visibility ContactNameVisibility { get; set; }

            public String PhoneNrType
            {
                get
                {
                    if (Call != null && Contact != null)
                    {
                        // Matches the call's OtherParty against the contact's numbers by exact
                        // string equality and takes the first hit, returning the name of its
                        // number type enum.
                        var cpn = Contact.ltPhoneNumber.Find(x => x.sPhoneNumber == Call.OtherParty);
                        if (cpn != null)
                        {
                            return cpn.ePhoneNumberType.ToString();
                        }
                    }

                    // Returned when there is no call, no contact, or no exactly matching number.
                    return "Unknown";
                }
            }

            public BitmapImage Image
            {
                get
                {
                    if (Call != null)
                    {
                        // CallType 1, 2 and 3 select the call, callback and geo-call icons. Any
                        // other value falls through to the plain call icon, so CallType 4 shows
                        // CallImageSmall32.
                        switch (Call.CallType)
                        {
                            case 1:
                                return Application.Current.Resources["CallImageSmall32"] as BitmapImage;
                            case 2:
                                return Application.Current.Resources["CallbackImageSmall32"] as BitmapImage;
                            case 3:
                                return Application.Current.Resources["GeoCallImageSmall32"] as BitmapImage;
                        }
                    }

                    return Application.Current.Resources["CallImageSmall32"] as BitmapImage;
                }
            }

            public BitmapImage InvertedImage
            {
                get
                {
                    if (Call != null)
                    {
                        // Uses the same three-way mapping as Image, but picks the inverted
                        // resources.
                        switch (Call.CallType)
                        {
                            case 1:
                                return Application.Current.Resources["CallImageSmallInverted32"] as BitmapImage;
                            case 2:
                                return Application.Current.Resources["CallbackImageSmallInverted32"] as BitmapImage;
                            case 3:
                                return Application.Current.Resources["GeoCallImageSmallInverted32"] as BitmapImage;
                        }
                    }

                    return Application.Current.Resources["CallImageSmall32"] as BitmapImage;
                }
            }

        }

        private void SimpleTile_Click_Call(object sender, RoutedEventArgs e)
        {
            using (var l = CLogTrace.Instance.FunctionEntry (this)) {
                if (CallImageClickedEvent != null)
                {
                    // Assumes the click came from a SimpleTile whose DataContext is a CallItem, so
                    // a different sender or data context throws an invalid cast exception.
                    var element = (WinRTBase.Code.SimpleTile)sender;
                    var call = (CallItem)element.DataContext;
                    this.CallImageClickedEvent(call);
                }
            }
        }

        private void CallHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (var l = CLogTrace.Instance.FunctionEntry (this)) {
                // Passes no details, so handlers read SelectedCalls to find out what is selected.
                if (CallHistorySelectionChanged != null) {
                    CallHistorySelectionChanged ();
                }
            }
        }

        private void CallHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (var l = CLogTrace.Instance.FunctionEntry (this)) {
                if (CallInfoClickedEvent != null) {
                    // ClickedItem is the bound data object, which is the CallItem itself rather
                    // than its visual container.
                    var e1 = (CallItem)e.ClickedItem;
                    CallInfoClickedEvent (e1);
                }
            }
        }
    }
}
