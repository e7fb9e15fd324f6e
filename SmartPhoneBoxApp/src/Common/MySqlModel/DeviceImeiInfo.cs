/*
 * Maps rows of the deviceimeiinfo table, pairing a device name with an IMEI string under an
 * auto-increment integer key.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "deviceimeiinfo")]
    public class DeviceImeiInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "DeviceName")]
        public string DeviceName { get; set; }

        [Column(Name = "IMEI")]
        public string IMEI { get; set; }
    }
}
