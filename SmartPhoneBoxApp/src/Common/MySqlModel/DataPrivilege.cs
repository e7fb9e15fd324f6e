/*
 * Maps rows of the dataprivilege table, linking an int UserID to a Member string under an
 * auto-increment key.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "dataprivilege")]
    public class DataPrivilege
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "UserID")]
        public int UserID { get; set; }

        [Column(Name = "Member")]
        public string Member { get; set; }
    }
}
