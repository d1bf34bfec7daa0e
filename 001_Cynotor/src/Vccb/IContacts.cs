
/*
 * Target for a contact list: it is cleared, added to one contact at a time, and told the last
 * contact arrived.
 */
namespace Cynotor.Vccb
{
    public interface IContacts
    {
        void ClearVoipClientContacts();
        void AddContact(Messages.UserAccountMessage.VoipClientContact voipclientcontact);
        void LastContactReceived();
    }
}
