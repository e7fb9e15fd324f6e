/*
 * Maps rows of the mobileunrecord table, holding a number and a time string with an IsRecord flag
 * that starts false.
 */
using ZENVIVEL.Data.DefineAttribute;
using System;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "mobileunrecord")]
    public class MobileUnRecord
    {
        /// <summary>
        /// ID is marked AutoIncrement without a PrimarkKey setting.
        /// </summary>
        [Column(Name = "ID", AutoIncrement =true)]
        public int ID { get; set; }

        [Column(Name = "Number")]
        public string Number { get; set; }

        [Column(Name = "DateTime")]
        public string DateTime { get; set; }

        [Column(Name = "IsRecord")]
        public bool IsRecord { get; set; } = false;
    }
}
