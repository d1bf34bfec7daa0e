/*
 * Holds the app's in-memory contact book: contacts with typed phone numbers, kept in one shared
 * ContactList instance that raises Changed after every add or clear. ContactPhoneNumber maps its
 * number type to icon resources for binding. Callers fill the list through AddVoipContact, then
 * call SignalLastContactReceived to set a flag and raise LastContactReceived. Lookups scan the
 * list linearly by name and type, by phone number or by PinHash. GetGroupsByLetter builds
 * first-letter GroupInfoList groups for grouped display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Cynotor.Ng.LogTrace;
using Windows.Storage;


namespace WinRTBase.Code
{
    /// <summary>
    /// One number of a contact together with its type; the type alone decides which icon the two
    /// image properties return.
    /// </summary>
    public class ContactPhoneNumber
    {
        public ContactPhoneNumber(EPhoneNumberType eType,string sPhoneNumber)
        {
            ePhoneNumberType = eType;
            this.sPhoneNumber = sPhoneNumber;
        }

        public EPhoneNumberType ePhoneNumberType { get; set; }

        public string sPhoneNumber { get; set; }

        /// <summary>
        /// Looks the icon up in Application.Current.Resources on every read. Work and Company share
        /// the office icon, and every type without its own case, including Other, falls to the
        /// keypad icon. The 'as' cast yields null if the resource found is not a BitmapImage.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                BitmapImage image = null;
                switch (ePhoneNumberType)
                {
                    case EPhoneNumberType.Mobile:
                        image = Application.Current.Resources["Mobile48px"] as BitmapImage;
                        break;

                    case EPhoneNumberType.Work:
                    case EPhoneNumberType.Company:
                        image = Application.Current.Resources["Office48px"] as BitmapImage;
                        break;

                    case EPhoneNumberType.Home:
                        image = Application.Current.Resources["Home48px"] as BitmapImage;
                        break;

                    default:
                        image = Application.Current.Resources["Keypad48px"] as BitmapImage;
                        break;
                }

                return image;
            }

        }
        /// <summary>
        /// Same mapping as Image, but to the keys with an 'Inverted' suffix. A new type case must
        /// be added to both switches to keep the two icons in step.
        /// </summary>
        public BitmapImage InvertedImage
        {
            get
            {
                BitmapImage image = null;
                switch (ePhoneNumberType)
                {
                    case EPhoneNumberType.Mobile:
                        image = Application.Current.Resources["Mobile48pxInverted"] as BitmapImage;
                        break;

                    case EPhoneNumberType.Work:
                    case EPhoneNumberType.Company:
                        image = Application.Current.Resources["Office48pxInverted"] as BitmapImage;
                        break;

                    case EPhoneNumberType.Home:
                        image = Application.Current.Resources["Home48pxInverted"] as BitmapImage;
                        break;

                    default:
                        image = Application.Current.Resources["Keypad48pxInverted"] as BitmapImage;
                        break;
                }

                return image;
            }

        }
    }
   
        
    /// <summary>
    /// A contact with a name, its list of typed numbers, a contact type and a flag marking it as
    /// the last one.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Created once per contact and exposed without a setter, so callers add numbers to this
        /// same list instead of replacing it.
        /// </summary>
        private List<ContactPhoneNumber> _ltPhoneNumber = new List<ContactPhoneNumber>();

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Name;

        /// <summary>
        /// Recomputed from Name on each read through the md5 helper's Hash, so it follows any
        /// rename; ContactList.Get(string) matches against it.
        /// </summary>
        public string PinHash
        {
            get { return cynotor.ng.encryption.md5.Get(_Name).Hash;}
        }

        public List<ContactPhoneNumber> ltPhoneNumber
        {
            get { return _ltPhoneNumber; }
        }

        public EContactType eContactType
        {
            get;
            set;
        }

        public bool IsLastContact
        {
            get { return _IsLastContact; }
            set { _IsLastContact = value; }
        }
        private bool _IsLastContact = false;
    }
}


namespace WinRTBase.Code
{
    /// <summary>
    /// A list of grouped items plus the group Key. T is not used by the list itself, which holds
    /// plain objects.
    /// </summary>
    public class GroupInfoList<T> : List<object>
    {
        public object Key { get; set; }

        /// <summary>
        /// Hides List&lt;object&gt;.GetEnumerator so callers get an IEnumerator&lt;object&gt;; the
        /// cast boxes the base struct enumerator.
        /// </summary>
        public new IEnumerator<object> GetEnumerator()
        {
            return (System.Collections.Generic.IEnumerator<object>)base.GetEnumerator();
        }
    }

    public class ContactList
    {
        /// <summary>
        /// delegate for asynchronised results
        /// </summary>
        /// <param name="sender"></param>
        public delegate void LastContactReceivedHandler(object sender);

        private event EventHandler _Changed;
        /// <summary>
        /// Adding a handler also calls it at once with this sender and null arguments. A new
        /// subscriber therefore runs once against the current contents without waiting for the next
        /// add or clear.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                _Changed += value;
                value(this, null);
            }

            remove
            {
                _Changed -= value;
            }
        }

        public event LastContactReceivedHandler LastContactReceived;
        
        /// <summary>
        /// the collection list
        /// </summary>
        private InnerContactList _ContactList = new InnerContactList();
        
        // this is the inner collection of voip client contacts  
        public class InnerContactList : IEnumerable<Contact>
        {
            /// <summary>
            /// the item collection
            /// </summary>
            private ObservableCollection<Contact> itemCollection = new ObservableCollection<Contact>();

            /// <summary>
            /// the iEnumerator one 
            /// </summary>
            /// <returns></returns>
            public IEnumerator<Contact> GetEnumerator()
            {
                return itemCollection.GetEnumerator();
            }

            /// <summary>
            /// the enumerator two!
            /// </summary>
            /// <returns></returns>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// adding an item to the collection
            /// </summary>
            /// <param name="item"></param>
            public void Add(Contact item)
            {
                itemCollection.Add(item);
            }

            /// <summary>
            /// clearing all items from the collection
            /// </summary>
            public void Clear()
            {
                itemCollection.Clear();
            }
        }

        /// <summary>
        /// The only instance: the constructor is private, so all code shares this one list and its
        /// events.
        /// </summary>
        static public readonly ContactList Instance = new ContactList(); // Singelton ;-)

        /// <summary>
        /// Constructor
        /// </summary>
        private ContactList()
        {
        }

        /// <summary>
        /// The actual collection object
        /// </summary>
        public InnerContactList Collection
        {
            get { return _ContactList; }
        }

        /// <summary>
        /// indicates wether we receive the last contact from native engine
        /// </summary>
        public bool LastContactHasBeenReceived
        {
            get;
            set;
        }

        /// <summary>
        /// adding a voip contact client to the collection
        /// </summary>
        /// <param name="voipclientcontact"></param>
        public void AddVoipContact(Contact voipclientcontact
            )
        {
            // Changed is raised after the contact is stored, so handlers already see the new
            // entry.
            using (CLogTrace.FunctionEntry(0, null, "AddVoipContact"))
            {
                // adding
                _ContactList.Add(voipclientcontact);
                if (_Changed != null)
                {
                    _Changed(this, null);
                }
            }
        }

        /// <summary>
        /// removes all voip client contacts from the collection
        /// </summary>
        public void RemoveAllVoipClientContacts()
        {
            using (CLogTrace.FunctionEntry(0, null, "RemoveAllVoipClientContacts"))
            {
                // remove all
                _ContactList.Clear();
                if (_Changed != null)
                {
                    _Changed(this, null);
                }
            }
        }

        public void SignalLastContactReceived()
        {
            // The flag is set before the event fires, so both handlers and later code that reads
            // the flag see true.
            LastContactHasBeenReceived = true;
            if (LastContactReceived != null)
            {
                LastContactReceived(this);
            }
        }

        /// <summary>
        /// Converts the phone type in the voip client native library to windows phone numbe type
        /// </summary>
        /// <param name="voipClientType"></param>
        /// <returns></returns>
        public EPhoneNumberType convertVoipClientTypeToWindowsLiveType(int voipClientType)
        {
            // Native codes 1, 2 and 3 map to Home, Work and Mobile. 0 and any other value become
            // Other; for example, 7 gives Other.
            switch (voipClientType)
            {
                case 0:
                    return EPhoneNumberType.Other;

                case 1:
                    return EPhoneNumberType.Home;

                case 2:
                    return EPhoneNumberType.Work;

                case 3:
                    return EPhoneNumberType.Mobile;

                default:
                    return EPhoneNumberType.Other;
            }
        }

        /// <summary>
        /// returns a group of objects separated by a letter
        /// </summary>
        /// <returns></returns>
        internal List<GroupInfoList<Contact>> GetGroupsByLetter()
        {
            // Sorts by Name, then groups by the lower-cased first character. Grouping keeps the
            // order in which keys first appear, so groups come out in name order. Example: alex,
            // Bob, anna sort to alex, anna, Bob and give group 'a' (alex, anna) and group 'b'
            // (Bob). Every Name must be non-null and non-empty, or the [0] index throws.
            var sorted =
                (from item in _ContactList orderby item.Name
                 group item by item.Name.ToLower()[0] into g
                 select new { GroupName = g.Key, Items = g }).ToList();

            List<GroupInfoList<Contact>> TheListOfGroups = new List<GroupInfoList<Contact>>();

            GroupInfoList<Contact> info;
            foreach (var group in sorted)
            {
                info = new GroupInfoList<Contact>();
                // The key is the group's char, stored as object.
                info.Key = group.GroupName;
                foreach (var item in group.Items)
                {
                    info.Add(item);
                }
                TheListOfGroups.Add(info);
            }

            return TheListOfGroups;
        }

        /// <summary>
        /// Returns the first contact whose Name equals ContactId regardless of case (ToLower on
        /// both) and whose eContactType converts to ContactType. Returns null when none matches.
        /// Any exception, such as a null ContactId or Name, is swallowed and also yields null.
        /// </summary>
        public Contact Get(string ContactId, short ContactType)
        {
            Contact contactFound = null;

            try
            {
                contactFound = _ContactList.Where(contact =>
                    (contact.Name.ToLower() == ContactId.ToLower()) &&
                     (Convert.ToInt16(contact.eContactType)) == ContactType).FirstOrDefault();
            }
            catch (Exception)
            {
            }

            return contactFound;
        }

        /// <summary>
        /// Returns the first contact, in list order, that owns a number
        /// NumberPlan.ComparePhoneNumbers reports as equal under the account's country. Returns
        /// null when nothing matches or an exception occurs.
        /// </summary>
        public Contact GetByPhoneNr(string PhoneNumber)
        {
            try
            {
                foreach (Contact contact in _ContactList)
                {
                    foreach (ContactPhoneNumber cpn in contact.ltPhoneNumber)
                    {
                        if (Cynotor.Ng.Misc.NumberPlan.ComparePhoneNumbers(cpn.sPhoneNumber, PhoneNumber, Cynotor.Vccb.vccb.account.eCountry, true, true))
                        {
                            return contact;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Each candidate recomputes its PinHash from Name during the scan. Returns null on no
        /// match or on any exception.
        /// </summary>
        public Contact Get(string PinHash)
        {
            Contact contactFound = null;

            try
            {
                contactFound = _ContactList.Where(contact => contact.PinHash == PinHash).FirstOrDefault();
            }
            catch (Exception)
            {
            }
            
            return contactFound;
        }
    }



}
