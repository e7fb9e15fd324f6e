/*
 * Maps rows of the ccidphoneinfo table, pairing a CCID string with a phone number under an
 * auto-increment integer key.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "ccidphoneinfo")]
    public class CCIDPhoneInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }
        [Column(Name = "CCID")]
        public string CCID { get; set; }

        [Column(Name = "PhoneNumber")]
        public string PhoneNumber { get; set; }
    }
}
