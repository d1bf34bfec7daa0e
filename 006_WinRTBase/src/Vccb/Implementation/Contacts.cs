/*
 * Receives contacts through IContacts, turns each VoipClientContact into a Contact and adds it to
 * the shared ContactList.Instance. Clearing the list and signalling that the last contact has
 * arrived are likewise passed on to that same ContactList. Only one instance exists, reached
 * through the static Instance field.
 */
using static Messages.UserAccountMessage;
using Cynotor.Vccb;
using Cynotor.Ng.LogTrace;
using WinRTBase.Code;

namespace WinRTBase.Vccb.Implementation
{
    class Contacts : IContacts
    {
        /// <summary>
        /// The only instance; the private constructor below prevents others from being created.
        /// </summary>
        internal static readonly Contacts Instance = new Contacts();

        Contacts() { }

        #region IContacts

        void IContacts.AddContact(VoipClientContact voipclientcontact)
        {
            using (CLogTrace.FunctionEntry(EDebugLevel.COMPONENT, null, "AddContact"))
            {
                Contact contact = new Contact();

                #region Build name depending on the available VoipClientContact parameters

                // The display name comes from the first case that matches. The order is: all three
                // name parts, then first+last, first+middle, middle+last, then a single part, then
                // the company name, and finally the first phone number. Example: first "Anna",
                // empty middle, last "Berg" gives "Anna Berg".
                if ((!string.IsNullOrEmpty(voipclientcontact.m_sFirstName)) && (!string.IsNullOrEmpty(voipclientcontact.m_sMiddleName)) && (!string.IsNullOrEmpty(voipclientcontact.m_sLastName)))
                {
                    contact.Name = string.Format("{0} {1} {2}", voipclientcontact.m_sFirstName.Value, voipclientcontact.m_sMiddleName.Value, voipclientcontact.m_sLastName.Value);
                }
                else if ((!string.IsNullOrEmpty(voipclientcontact.m_sFirstName)) && (!string.IsNullOrEmpty(voipclientcontact.m_sLastName)))
                {
                    contact.Name = string.Format("{0} {1}", voipclientcontact.m_sFirstName.Value, voipclientcontact.m_sLastName.Value);
                }
                else if ((!string.IsNullOrEmpty(voipclientcontact.m_sFirstName)) && (!string.IsNullOrEmpty(voipclientcontact.m_sMiddleName)))
                {
                    contact.Name = string.Format("{0} {1}", voipclientcontact.m_sFirstName.Value, voipclientcontact.m_sMiddleName.Value);
                }
                else if ((!string.IsNullOrEmpty(voipclientcontact.m_sMiddleName)) && (!string.IsNullOrEmpty(voipclientcontact.m_sLastName)))
                {
                    contact.Name = string.Format("{0} {1}", voipclientcontact.m_sMiddleName.Value, voipclientcontact.m_sLastName.Value);
                }
                else if (!string.IsNullOrEmpty(voipclientcontact.m_sFirstName))
                {
                    contact.Name = voipclientcontact.m_sFirstName.Value;
                }
                else if (!string.IsNullOrEmpty(voipclientcontact.m_sMiddleName))
                {
                    contact.Name = voipclientcontact.m_sMiddleName.Value;
                }
                else if (!string.IsNullOrEmpty(voipclientcontact.m_sLastName))
                {
                    contact.Name = voipclientcontact.m_sLastName.Value;
                }
                else if (!string.IsNullOrEmpty(voipclientcontact.m_sCompanyName))
                {
                    contact.Name = voipclientcontact.m_sCompanyName.Value;
                }
                else
                {
                    // Reached only when every name field and the company name are empty; the
                    // contact must then have at least one phone number, or indexing element 0
                    // fails.
                    contact.Name = voipclientcontact.m_asPhoneNumber[0].Value;
                }

                #endregion

                #region Add all phone numbers
                // add each phone number to the contact
                for (int i = 0; i < voipclientcontact.m_asPhoneNumber.Count; i++)
                {
                    // Phone types and numbers are paired by index, so m_aePhoneNrType needs at
                    // least as many entries as m_asPhoneNumber. Each type is converted through
                    // ContactList's mapping from its integer value.
                    contact.ltPhoneNumber.Add((new ContactPhoneNumber(ContactList.Instance.convertVoipClientTypeToWindowsLiveType((int)voipclientcontact.m_aePhoneNrType[i].Value), voipclientcontact.m_asPhoneNumber[i].Value)));
                }
                #endregion

                // The contact is tagged as a VoIP contact before it is handed to the list.
                contact.eContactType = EContactType.VoipContact;

                ContactList.Instance.AddVoipContact(contact);
            }
        }

        void IContacts.ClearVoipClientContacts()
        {
            using (CLogTrace.FunctionEntry(EDebugLevel.COMPONENT, null, "ClearVoipClientContacts"))
            {
                ContactList.Instance.RemoveAllVoipClientContacts();
            }
        }

        void IContacts.LastContactReceived()
        {
            using (CLogTrace.FunctionEntry(EDebugLevel.COMPONENT, null, "LastContactReceived"))
            {
                ContactList.Instance.SignalLastContactReceived();
            }
        }

        #endregion
    }
}
