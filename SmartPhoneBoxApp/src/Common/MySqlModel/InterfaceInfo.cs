/*
 * Maps rows of the interfaceinfo table, pairing a ProjectID string with a ProjectUrl under an
 * auto-increment key.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "interfaceinfo")]
    public class InterfaceInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "ProjectID")]
        public string ProjectID { get; set; }

        [Column(Name = "ProjectUrl")]
        public string ProjectUrl { get; set; }
    }
}
