using System.Windows.Threading;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 自动化呼叫——自动呼叫状态缓存实体
    /// </summary>
    public class AutoCallState
    {
        /// <summary>
        /// 设备信息缓存
        /// </summary>
        public DeviceInfo deviceInfo { get; set; }
        /// <summary>
        /// 是否启动自动化呼叫
        /// </summary>
        public bool isStartAutoCall { get; set; }

        /// <summary>
        /// 是否正在呼叫
        /// </summary>
        public bool isCalling { get; set; }

        /// <summary>
        /// 睡眠时间
        /// </summary>
        public int SleepTime { get; set; }

        /// <summary>
        /// 号码之间的间隔
        /// </summary>
        public int NumberWaitTime { get; set; }

        /// <summary>
        /// IVR任务最大时间
        /// </summary>
        public int IVRMaxTime { get; set; }

        /// <summary>
        /// IVR等待时间
        /// </summary>
        public int IVRWaitTime { get; set; }

        /// <summary>
        /// CCID
        /// </summary>
        public string CCID { get; set; }

        /// <summary>
        /// IMEI
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// 任务呼时计器
        /// </summary>
        public DispatcherTimer timer { get; set; }
    }
}
