/*
 * Maps rows of the dhbdata table, storing an int Score for a phone number, with the time held as a
 * string in DataTime.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "dhbdata")]
    public class DhbData
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "PhoneNumber")]
        public string PhoneNumber { get; set; }

        [Column(Name = "Score")]
        public int Score { get; set; }

        [Column(Name = "DataTime")]
        public string DataTime { get; set; }
    }
}
