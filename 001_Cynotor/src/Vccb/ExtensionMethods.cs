/*
 * Maps phone number kinds in both directions between the profile's PhoneNrInfo.EPhoneNrType and
 * the message enum reached through the alias perhaps, as two extension methods named Convert.
 * Home, Mobile, Office, Voip and Fax map by name. Any other value becomes Unspecified, so a round
 * trip keeps only those five kinds.
 */
using Cynotor.Vccb.Account.Profile;
using perhaps = Messages.UserAccountMessage.VoipClientContact;

namespace Cynotor.Vccb
{
    //This is a static class
    public static class ExtensionMethods
    {
        /// <summary>
        /// Message-to-profile direction. Used as value.Convert(), it never throws, even for a
        /// number cast into the enum that names no member.
        /// </summary>
        public static PhoneNrInfo.EPhoneNrType Convert(this perhaps.EPhoneNrType phonenrtype)
        {
            switch(phonenrtype)
            {
                case perhaps.EPhoneNrType.Home :
                    return PhoneNrInfo.EPhoneNrType.Home;
                case perhaps.EPhoneNrType.Mobile :
                    return PhoneNrInfo.EPhoneNrType.Mobile;
                case perhaps.EPhoneNrType.Office :
                    return PhoneNrInfo.EPhoneNrType.Office;
                case perhaps.EPhoneNrType.Voip:
                    return PhoneNrInfo.EPhoneNrType.Voip;
                case perhaps.EPhoneNrType.Fax :
                    return PhoneNrInfo.EPhoneNrType.Fax;
                // Catches Unspecified and every value not listed above, including out-of-range
                // numeric casts.
                default:
                    return PhoneNrInfo.EPhoneNrType.Unspecified;
            }
        }

        /// <summary>
        /// Profile-to-message direction. Applying both overloads in turn returns the input for the
        /// five named kinds and Unspecified for everything else.
        /// </summary>
        public static perhaps.EPhoneNrType Convert(this PhoneNrInfo.EPhoneNrType phonenrtype)
        {
            switch(phonenrtype)
            {
                case PhoneNrInfo.EPhoneNrType.Home :
                    return perhaps.EPhoneNrType.Home;
                case PhoneNrInfo.EPhoneNrType.Mobile :
                    return perhaps.EPhoneNrType.Mobile;
                case PhoneNrInfo.EPhoneNrType.Office :
                    return perhaps.EPhoneNrType.Office;
                case PhoneNrInfo.EPhoneNrType.Voip:
                    return perhaps.EPhoneNrType.Voip;
                case PhoneNrInfo.EPhoneNrType.Fax :
                    return perhaps.EPhoneNrType.Fax;
                default:
                    return perhaps.EPhoneNrType.Unspecified;
            }
        }
    }
}
