/*
 * Maps rows of the yxuploadstate table, keeping a Json string for a CallSid and phone number under
 * an auto-increment key.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "yxuploadstate")]
    public class YXUploadState
    {
        [Column(Name ="ID",PrimarkKey =true,AutoIncrement =true)]
        public int ID { get; set; }

        [Column(Name = "CallSid")]
        public string CallSid { get; set; }

        [Column(Name = "Phone")]
        public string Phone { get; set; }

        [Column(Name = "Json")]
        public string Json { get; set; }
    }
}
