/*
 * Maps rows of smstable, one SMS per row. The user, phone, state, time, content, type and read
 * status are all held as strings, and the class also carries extra display values.
 */
using ZENVIVEL.Data.DefineAttribute;
using System.Windows.Media;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "smstable")]
    public class SMSState
    {
        [Column(Name = "ischeck")]
        public bool ischeck { get; set; } = false;
        [Column(Name = "id", PrimarkKey = true, AutoIncrement = true)]
        public int id { get; set; }

        /// <summary>
        /// index is its own int column, separate from the id key.
        /// </summary>
        [Column(Name = "index")]
        public int index { get; set; }

        [Column(Name = "userid")]
        public int userid { get; set; }

        [Column(Name = "phone")]
        public string phone { get; set; }

        [Column(Name = "state")]
        public string state { get; set; }
        [Column(Name = "datetime")]
        public string datetime { get; set; }

        [Column(Name = "content")]
        public string content { get; set; }

        [Column(Name = "username")]
        public string username { get; set; }
        [Column(Name = "type")]
        public string type { get; set; }
        [Column(Name = "isread")]
        public string isread { get; set; }
        /// <summary>
        /// From here on, properties have no Column attribute, so no column name is given for them.
        /// They carry values such as the read state, contact name, unread count (starting at 0) and
        /// the WPF Brush used for the font colour.
        /// </summary>
        public string readstate { get; set; }

        public string contactsname { get; set; }
        public string valuephone { get; set; }

        public int unread { get; set; } = 0;

        public Brush fontcolor { get; set; }

        public string devicename { get; set; }
        public string ccid { get;set; }
    }
}
