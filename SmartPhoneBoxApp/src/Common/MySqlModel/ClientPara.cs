/*
 * Holds one row of the clientpara table with polling, SIM PIN and poll-group settings as flags,
 * counts and times. Each property has the same lower-case name as its column.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "clientpara")]
    public class ClientPara
    {
        [Column(Name = "id", PrimarkKey = true, AutoIncrement = true)]
        public int id { get; set; }

        [Column(Name = "pollenable")]
        public bool pollenable { get; set; }
        [Column(Name = "pollwaittime")]
        public int pollwaittime { get; set; }
        [Column(Name = "pollcount")]
        public int pollcount { get; set; }
        [Column(Name = "simpinenable")]
        public bool simpinenable { get; set; }
        /// <summary>
        /// The PIN is kept as a string, so leading zeros survive where an int would drop them.
        /// </summary>
        [Column(Name = "simpin")]
        public string simpin { get; set; }
        [Column(Name = "pollgroupenable")]
        public bool pollgroupenable { get; set; }
        [Column(Name = "pollgroupcount")]
        public int pollgroupcount { get; set; }
        [Column(Name = "pollgrouptime")]
        public int pollgrouptime { get; set; }
        /// <summary>
        /// This flag is stored under the full property name as its column name.
        /// </summary>
        [Column(Name = "mc41allconnectcantcallenable")]
        public bool mc41allconnectcantcallenable { get; set; }
    }
}
