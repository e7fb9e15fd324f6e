using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 按设备名保存的通话现场，设备重连后据此恢复录音和弹屏
    /// </summary>
    public class DeviceRedis
    {
        public string DeviceName { get; set; }

        /// <summary>
        /// 未结束的本地录音文件
        /// </summary>
        public List<string> NewRecordList { get; set; }

        /// <summary>
        /// 未结束的网页录音文件
        /// </summary>
        public List<string> NewWebRecordList { get; set; }

        /// <summary>
        /// 当前通话号码
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// 是否呼出
        /// </summary>
        public bool IsPhoneOut { get; set; }
    }
}
