/*
 * Lists SMS conversation history as one ConversationItem per record assigned to Conversations,
 * shown through cvs1. Setting Conversations or calling Clear empties the shared _Items collection
 * and raises HistoryChanged. Selection changes and item clicks are forwarded as
 * ConversationSelectionChanged and ConversationSelected. Each item looks up its contact in
 * ContactList only when Contact is first read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Collections.ObjectModel;

using Cynotor.Ng.LogTrace;
using Dbs;
using WinRTBase.Code;

namespace WinRTBase.Controls
{
    public sealed partial class ConversationHistoryControl : UserControl
    {
        public class ConversationItem
        {
            public ConversationItem(Dbs.History.Sms.Record conversation)
            {
                LastMessage = conversation;
            }

            public Dbs.History.Sms.Record LastMessage { get; private set; }
            private Contact _Contact = null;
            /// <summary>
            /// Caches a found contact; a null lookup result is not cached, so the lookup repeats on
            /// each read.
            /// </summary>
            public Contact Contact { get 
            {
                if (_Contact == null)
                    _Contact = ContactList.Instance.Get(LastMessage.OtherPartyId, LastMessage.OtherPartyType);
                return _Contact;
            } 
            }

            /// <summary>
            /// Compares each of the contact's numbers with LastMessage.OtherParty by exact string
            /// equality; with no contact or no match the result is Other.
            /// </summary>
            public EPhoneNumberType PhoneNrType
            {
                get
                {
                    if (Contact != null)
                    {
                        ContactPhoneNumber current = Contact.ltPhoneNumber.Find(x => x.sPhoneNumber == LastMessage.OtherParty);
                        if (current != null)
                            return current.ePhoneNumberType;
                        else
                            return EPhoneNumberType.Other;
                    }
                    return EPhoneNumberType.Other;
                }
            }
        }

        public delegate void ConversationSelectionChangedHandler();
        public event ConversationSelectionChangedHandler ConversationSelectionChanged;

        public List<ConversationItem> SelectedConversations
        {
            // Casts every selected item to ConversationItem and builds a new list on each read.
            get { return ConversationHistory.SelectedItems.Cast<ConversationItem>().ToList(); }
        }

        public delegate void ConversationSelectedHandler(Contact Contact, string OtherpartyId);
        public event ConversationSelectedHandler ConversationSelected;

        internal event EventHandler HistoryChanged;

        private ObservableCollection<ConversationItem> _Items = new ObservableCollection<ConversationItem>();
        public void DeselectAll()
        {
            ConversationHistory.SelectedItems.Clear();
        }

        public bool IsEmpty
        {
            get { return _Items == null ? true : _Items.Count == 0; }
        }

        /// <summary>
        /// Write-only. It only sets the text of tbNoMessages and does not read the item count.
        /// </summary>
        public string isEmpty { 
            set 
            {
                this.tbNoMessages.Text = value;
            } 
        }

        public ConversationHistoryControl()
        {
            this.InitializeComponent();
        }

        public List<Dbs.History.Sms.Record> Conversations
        {
            set
            {
                // A null value leaves the list empty; in that case HistoryChanged is not raised
                // and cvs1.Source keeps its previous value.
                _Items.Clear();

                if (value != null)
                {
                    foreach (Dbs.History.Sms.Record conversation in value)
                    {
                        ConversationItem ciNew = new ConversationItem(conversation);
                        _Items.Add(ciNew);
                    }
                    if (HistoryChanged != null)
                        HistoryChanged(this, new EventArgs());

                    // The same collection is bound each time, so later Clear calls reach the view
                    // through ObservableCollection change notifications.
                    cvs1.Source = _Items;
                }
            }
        }

        public void Clear()
        {
            using (CLogTrace.FunctionEntry(0, null, "Clear"))
            {
                _Items.Clear();
                // Raised even when the list was already empty.
                if (HistoryChanged != null)
                    HistoryChanged(this, new EventArgs());
            }
        }

        private void ConversationHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing if nobody has subscribed.
            if (ConversationSelectionChanged != null)
                ConversationSelectionChanged();
        }

        private void ConversationHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            ConversationItem item = (e.ClickedItem as ConversationItem);
            // Raised without a null check, so a handler must be subscribed; Contact may be null
            // when ContactList found no match.
            ConversationSelected(item.Contact, item.LastMessage.OtherPartyId);
        }
    }
}
