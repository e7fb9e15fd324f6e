/*
 * Maps rows of the cloudtalktimemanage table, recording a TalkTime total per CCID. UpdateTime is
 * held as a string, and CloudID is a string rather than an int.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "cloudtalktimemanage")]
    public class CloudTalkTimeManage
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "CCID")]
        public string CCID { get; set; }

        [Column(Name = "TalkTime")]
        public int TalkTime { get; set; }

        [Column(Name = "UpdateTime")]
        public string UpdateTime { get; set; }

        [Column(Name = "CloudID")]
        public string CloudID { get; set; }
    }
}
