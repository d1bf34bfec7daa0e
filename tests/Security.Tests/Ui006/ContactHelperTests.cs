/*
 * Tests for the contact list and its helpers: native phone-type codes mapped to Windows types,
 * lookups by name and type, by pin hash and by number, grouping by first letter, and the
 * RecentlyContacted wrapper over call and SMS records. Contacts go into the shared
 * ContactList.Instance and are never removed, so each test uses names of its own.
 */
using System;
using System.Collections.Generic;
using WinRTBase.Code;
using Xunit;

namespace Security.Tests.Ui006
{
    public class ContactHelperTests
    {
        /// <summary>
        /// Every number given becomes a Mobile entry; with no numbers the contact has an empty
        /// number list.
        /// </summary>
        private static Contact NewContact(string name, EContactType type, params string[] numbers)
        {
            Contact contact = new Contact() { Name = name, eContactType = type };
            foreach (string number in numbers)
            {
                contact.ltPhoneNumber.Add(new ContactPhoneNumber(EPhoneNumberType.Mobile, number));
            }
            return contact;
        }

        [Fact]
        public void NativePhoneTypesMapToWindowsTypes()
        {
            ContactList list = ContactList.Instance;

            // Codes 1 to 3 give Home, Work and Mobile; 0 and 4 both fall to Other.
            Assert.Equal(EPhoneNumberType.Other, list.convertVoipClientTypeToWindowsLiveType(0));
            Assert.Equal(EPhoneNumberType.Home, list.convertVoipClientTypeToWindowsLiveType(1));
            Assert.Equal(EPhoneNumberType.Work, list.convertVoipClientTypeToWindowsLiveType(2));
            Assert.Equal(EPhoneNumberType.Mobile, list.convertVoipClientTypeToWindowsLiveType(3));
            Assert.Equal(EPhoneNumberType.Other, list.convertVoipClientTypeToWindowsLiveType(4));
        }

        [Fact]
        public void ContactsAreFoundByNameAndTypeByHashAndByNumber()
        {
            int changes = 0;
            EventHandler counter = (s, e) => changes++;
            ContactList.Instance.Changed += counter;
            // A new listener is told at once, then once for every contact added.
            Assert.Equal(1, changes);

            Contact ann = NewContact("Ann Lookup", EContactType.VoipContact, "+31201234567");
            ContactList.Instance.AddVoipContact(ann);
            // The listener is removed before the count is checked, so no later addition can touch
            // this test's local counter.
            ContactList.Instance.Changed -= counter;
            Assert.Equal(2, changes);

            // The name matches without regard to case, the type exactly.
            Assert.Same(ann, ContactList.Instance.Get("ann lookup", (short)EContactType.VoipContact));
            // Same name with another contact type gives null, so the type is part of the match.
            Assert.Null(ContactList.Instance.Get("ann lookup", (short)EContactType.Contact));
            // A null name is swallowed and gives no contact.
            Assert.Null(ContactList.Instance.Get(null, (short)EContactType.VoipContact));

            // A contact tile names its contact by the hash of the name.
            Assert.Same(ann, ContactList.Instance.Get(ann.PinHash));

            Assert.Same(ann, ContactList.Instance.GetByPhoneNr("+31201234567"));
            // A number held by no contact gives null rather than an error.
            Assert.Null(ContactList.Instance.GetByPhoneNr("+31207654321"));
        }

        [Fact]
        public void ContactsAreGroupedByFirstLetterInNameOrder()
        {
            // Names are given in different case to show both land in one group.
            ContactList.Instance.AddVoipContact(NewContact("zoe Group", EContactType.VoipContact));
            ContactList.Instance.AddVoipContact(NewContact("Zack Group", EContactType.VoipContact));

            List<GroupInfoList<Contact>> groups = ContactList.Instance.GetGroupsByLetter();
            GroupInfoList<Contact> z = groups.Find(g => (char)g.Key == 'z');

            Assert.NotNull(z);
            Assert.DoesNotContain(groups, g => (char)g.Key == 'Z');
            // The group key is the lower-case letter 'z', no 'Z' group exists, and within it the
            // contacts come in name order.
            Assert.Equal(new[] { "Zack Group", "zoe Group" }, z.ConvertAll(o => ((Contact)o).Name));
        }

        [Fact]
        public void RecentlyContactedReadsTheCallOrTheMessage()
        {
            DateTime start = new DateTime(2024, 5, 6, 7, 8, 9);
            // Timestamp comes from CallStart for a call and from Sent for a message; the other
            // party fields are read from whichever record was given.
            RecentlyContacted call = new RecentlyContacted(new Dbs.History.Call.Record() { CallStart = start, OtherPartyId = "Ann", OtherPartyType = 2 });
            RecentlyContacted sms = new RecentlyContacted(new Dbs.History.Sms.Record() { Sent = start.AddDays(1), OtherPartyId = "+3120", OtherPartyType = 0 });

            Assert.Equal(start, call.Timestamp);
            Assert.Equal("Ann", call.OtherPartyId);
            Assert.Equal(2, call.OtherPartyType);
            Assert.Equal(start.AddDays(1), sms.Timestamp);
            Assert.Equal("+3120", sms.OtherPartyId);

            // With a null record, reading Timestamp throws a plain Exception carrying this
            // message.
            RecentlyContacted none = new RecentlyContacted((Dbs.History.Call.Record)null);
            Assert.Equal("All objects are null", Assert.Throws<Exception>(() => none.Timestamp).Message);
        }
    }
}
