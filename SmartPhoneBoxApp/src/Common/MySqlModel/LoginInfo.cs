/*
 * Maps rows of the logininfo table, recording for a userid whether it is logged in, from which ip
 * and at what logintime, with the time kept as a string.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "logininfo")]
    public class LoginInfo
    {
        [Column(Name = "id", PrimarkKey = true, AutoIncrement = true)]
        public int id { get; set; }
        [Column(Name = "userid")]
        public int userid { get; set; }
        [Column(Name = "islogin")]
        public bool islogin { get; set; }
        [Column(Name = "ip")]
        public string ip { get; set; }
        [Column(Name = "logintime")]
        public string logintime { get; set; }
    }
}
