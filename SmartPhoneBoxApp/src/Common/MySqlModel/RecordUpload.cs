/*
 * Maps rows of the recordupload table, holding a recording path for a userid and an isupload flag
 * for whether that path is uploaded.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "recordupload")]
    public class RecordUpload
    {
        [Column(Name = "id", PrimarkKey = true, AutoIncrement = true)]
        public int id { get; set; }
        [Column(Name = "userid")]
        public int userid { get; set; }
        [Column(Name = "recordpath")]
        public string recordpath { get; set; }
        [Column(Name = "isupload")]
        public bool isupload { get; set; }
    }
}
