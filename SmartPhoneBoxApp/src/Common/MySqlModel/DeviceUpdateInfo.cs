/*
 * Maps rows of the deviceupdateinfos table, one per device update. A row holds the device and
 * model name, start and end times as strings, and the current hardware and software versions. It
 * also holds the Last versions and the name of the update file used.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "deviceupdateinfos")]
    public class DeviceUpdateInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "DeviceName")]
        public string DeviceName { get; set; }

        [Column(Name = "StartDateTime")]
        public string StartDateTime { get; set; }

        [Column(Name = "EndDateTime")]
        public string EndDateTime { get; set; }

        [Column(Name = "ModelName")]
        public string ModelName { get; set; }

        [Column(Name = "HwVersion")]
        public string HwVersion { get; set; }

        [Column(Name = "SwVersion")]
        public string SwVersion { get; set; }

        /// <summary>
        /// ResetType, DataSend and UpdateType are bool flags that start false; this class does not
        /// say what true means for any of them.
        /// </summary>
        [Column(Name = "ResetType")]
        public bool ResetType { get; set; } = false;

        [Column(Name = "DataSend")]
        public bool DataSend { get; set; } = false;

        /// <summary>
        /// With HwVersion and SwVersion above, these let one row hold two hardware/software version
        /// pairs.
        /// </summary>
        [Column(Name = "LastHwVersion")]
        public string LastHwVersion { get; set; }

        [Column(Name = "LastSwVersion")]
        public string LastSwVersion { get; set; }

        [Column(Name = "UpdateFileName")]
        public string UpdateFileName { get; set; } 

        [Column(Name = "UpdateType")]
        public bool UpdateType { get; set; } = false;
    }
}
