namespace WinRTBase.Code
{
    /// <summary>
    /// Kind of a phone number of a contact.
    /// </summary>
    public enum EPhoneNumberType
    {
        Mobile,
        Home,
        Work,
        Company,
        Pager,
        HomeFax,
        WorkFax,
        Voip,
        Other,
        VoipIn
    }

    /// <summary>
    /// Where a contact comes from: a number with no contact, a contact of the device, or a contact
    /// of the VoIP account. Stored as a short (OtherPartyType) in the history databases.
    /// </summary>
    public enum EContactType
    {
        Unknown,
        Contact,
        VoipContact
    }
}
