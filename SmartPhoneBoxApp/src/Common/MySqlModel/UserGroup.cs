/*
 * Maps rows of the usergroup table, an id and a name per group.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "usergroup")]
    public class UserGroup
    {
        /// <summary>
        /// IsChcek has no Column attribute and starts false.
        /// </summary>
        public bool IsChcek { get; set; } = false;
        [Column(Name = "id", PrimarkKey = true, AutoIncrement = true)]
        public int id { get; set; }

        [Column(Name = "name")]
        public string name { get; set; }
    }
}
