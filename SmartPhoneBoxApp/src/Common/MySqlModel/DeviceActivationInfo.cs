/*
 * Maps rows of the deviceactivationinfo table, recording the PC name, PC code, IP and device name
 * of an activation along with its time.
 */
using ZENVIVEL.Data.DefineAttribute;
using System;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "deviceactivationinfo")]
    public class DeviceActivationInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "PCName")]
        public string PCName { get; set; }

        [Column(Name = "PCCode")]
        public string PCCode { get; set; }

        /// <summary>
        /// A string property named DateTime. Inside this class the name refers to this property
        /// rather than System.DateTime.
        /// </summary>
        [Column(Name = "DateTime")]
        public string DateTime { get; set; }

        [Column(Name = "IP")]
        public string IP { get; set; }

        [Column(Name = "DeviceName")]
        public string DeviceName { get; set; }
    }
}
