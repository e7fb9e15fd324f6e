/*
 * Maps rows of the deviceusefunctioninfo table. Each row holds one bool per feature (FMQ, DTMF,
 * call play, web and AI) for a device name and update time.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "deviceusefunctioninfo")]
    public class DeviceUseFunctionInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }
        [Column(Name = "DeviceName")]
        public string DeviceName { get; set; }
        [Column(Name = "UpdateTime")]
        public string UpdateTime { get; set; }
        /// <summary>
        /// All five feature flags default to false, so a feature not set before saving holds false.
        /// </summary>
        [Column(Name = "FMQEnable")]
        public bool FMQEnable { get; set; }
        [Column(Name = "DTMFEnable")]
        public bool DTMFEnable { get; set; }
        [Column(Name = "CallPlayEnable")]
        public bool CallPlayEnable { get; set; }
        [Column(Name = "WebEnable")]
        public bool WebEnable { get; set; }
        [Column(Name = "AIEnable")]
        public bool AIEnable { get; set; }
    }
}
