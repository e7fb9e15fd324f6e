/*
 * Maps rows of the deviceuseinfo table, a usage report per device. It records the PC name, code
 * and IP, the device type and versions, a time string, and counters for calls and SMS.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "deviceuseinfo")]
    public class DeviceUseInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }
        [Column(Name = "PCName")]
        public string PCName { get; set; }
        [Column(Name = "PCCode")]
        public string PCCode { get; set; }
        [Column(Name = "IP")]
        public string IP { get; set; }
        [Column(Name = "DeviceName")]
        public string DeviceName { get; set; }
        [Column(Name = "DeviceType")]
        public string DeviceType { get; set; }
        [Column(Name = "HardwareVersion")]
        public string HardwareVersion { get; set; }
        [Column(Name = "SoftwareVersion")]
        public string SoftwareVersion { get; set; }
        [Column(Name = "Datetime")]
        public string Datetime { get; set; }

        /// <summary>
        /// Calls are counted by direction and outcome. Total outgoing calls is OutCallConnectCount
        /// plus OutCallUnConnectCount, for example 7 connected plus 3 not connected gives 10.
        /// Incoming calls are split the same way.
        /// </summary>
        [Column(Name = "OutCallConnectCount")]
        public int OutCallConnectCount { get; set; }
        [Column(Name = "OutCallUnConnectCount")]
        public int OutCallUnConnectCount { get; set; }

        [Column(Name = "InCallConnectCount")]
        public int InCallConnectCount { get; set; }
        [Column(Name = "InCallUnConnectCount")]
        public int InCallUnConnectCount { get; set; }

        /// <summary>
        /// SMS sends are split into success and failure counts.
        /// </summary>
        [Column(Name = "SMSSendSuccessCount")]
        public int SMSSendSuccessCount { get; set; }

        [Column(Name = "SMSSendFailCount")]
        public int SMSSendFailCount { get; set; }
    }
}
