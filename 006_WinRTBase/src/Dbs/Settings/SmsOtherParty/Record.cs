/*
 * Maps the Settings_OtherParty table, which keeps one OtherParty text per other-party id.
 */
namespace Dbs.Settings.SmsOtherParty
{
    using SQLite;

    [Table("Settings_OtherParty")]
    public class Record
    {
        /// <summary>
        /// Being the key, a repeated OtherPartyId conflicts with the existing row.
        /// </summary>
        [PrimaryKey]
        public string OtherPartyId { get; set; }
        public string OtherParty { get; set; }

        public override string ToString()
        {
            var text = string.Format(
                "OtherPartyId     : {0}\r\n" +
                "OtherParty   : {1}\r\n",
                this.OtherPartyId,
                this.OtherParty);

            return (text);
        }
    }
}
