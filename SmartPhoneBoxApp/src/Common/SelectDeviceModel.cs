/*
 * Holds one row of a device selection list: a check flag, the device name and its dial prefix.
 */
namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 选择设备列表中的一行
    /// </summary>
    public class SelectDeviceModel
    {
        public bool IsCheck { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// 拨号前缀
        /// </summary>
        public string First { get; set; }
    }
}
