/*
 * Maps rows of the updateinfo_device table. Each row gives a product a remark, a DeviceLikeName
 * string and a MinimumVersion, both held as strings.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "updateinfo_device")]
    public class UpdateInfo_Device
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "ProductName")]
        public string ProductName { get; set; }

        [Column(Name = "Remark")]
        public string Remark { get; set; }

        [Column(Name = "DeviceLikeName")]
        public string DeviceLikeName { get; set; }

        [Column(Name = "MinimumVersion")]
        public string MinimumVersion { get;set; }
    }
}
