/*
 * Wraps phone number records from user account messages in a plain model and a list of them. A
 * message array becomes a list through the list's implicit operator, which converts each element
 * with the single-item operator. Copy on the list builds every new entry through that entry's own
 * Copy, so the result shares no item objects with the source.
 */
namespace Cynotor.Vccb.Account.Profile
{
    using Messages;
    using System.Collections.Generic;
    using System.Linq;

    public class PhoneNrInfo
    {
        /// <summary>
        /// Home through Fax take the values 1 to 5 by implicit numbering after Unspecified = 0,
        /// while VoipIn is pinned to 10.
        /// </summary>
        public enum EPhoneNrType : int
        {
            Unspecified = 0,
            Home ,
            Office,
            Mobile,
            Voip,
            Fax,
            VoipIn = 10
        }

        /// <summary>
        /// CallerId is not filled from the message, so converted items start with CallerId false.
        /// </summary>
        public static implicit operator PhoneNrInfo(UserAccountMessage.PhoneNrInfo source)
        {
            return new PhoneNrInfo()
            {
                PhoneNrType = source.m_ePhoneNrType.Value.Convert(),
                PhoneNr = source.m_sPhoneNr,
                Verified = source.m_bVerified
            };
        }

        public PhoneNrInfo Copy
        {
            get
            {
                return new PhoneNrInfo()
                {
                    PhoneNrType = this.PhoneNrType,
                    PhoneNr = this.PhoneNr,
                    Verified = this.Verified,
                    CallerId = this.CallerId,
                };
            }
        }

        public EPhoneNrType PhoneNrType { get; set; }
        public string PhoneNr { get; set; }
        public bool Verified { get; set; }
        public bool CallerId { get; set; }

        public string VerifiedString
        {
            get
            {
                // VoipIn numbers give an empty string whatever Verified holds.
                if (PhoneNrType == EPhoneNrType.VoipIn) return "";
                else if (!Verified) return "not verified";
                else return "verified";
            }
        }
    }


    public class PhonenumberList : List<PhoneNrInfo>
    {
        public static implicit operator PhonenumberList(Cynotor.Ng.Messaging.CIEArray<UserAccountMessage.PhoneNrInfo> source)
        {
            PhonenumberList list = new PhonenumberList();
            foreach (UserAccountMessage.PhoneNrInfo phoneNrInfo in source)
            {
                list.Add(phoneNrInfo);
            }
            return list;
        }
        public PhonenumberList Copy
        {
            get
            {
                PhonenumberList phoneNrList = new PhonenumberList();
                foreach (PhoneNrInfo phoneNrInfo in this)
                {
                    phoneNrList.Add(phoneNrInfo.Copy);
                }

                return phoneNrList;
            }
        }

        /// <summary>
        /// Matching uses only PhoneNr and PhoneNrType, so an entry with number "123", type Mobile
        /// and Verified true counts as contained when the argument has Verified false.
        /// </summary>
        public bool Contains(PhoneNrInfo phonenumberinfo)
        {
            return this.Count(x => x.PhoneNr == phonenumberinfo.PhoneNr && x.PhoneNrType == phonenumberinfo.PhoneNrType) > 0;
        }
    }
}
