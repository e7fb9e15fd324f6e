using System.Windows.Threading;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通话状态缓存
    /// </summary>
    public class DeviceCallState
    {
        /// <summary>
        /// 设备信息缓存
        /// </summary>
        public DeviceInfo deviceInfo { get; set; }

        /// <summary>
        ///  呼叫类型 1--盒外 2--盒内
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 呼叫号码
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// 呼叫状态
        /// </summary>
        public string state { get; set; }
        /// <summary>
        /// 呼叫开始时间
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// 通话时长
        /// </summary>
        public int talkTime { get; set; }

        /// <summary>
        /// 是否是内呼任务在拨号
        /// </summary>
        public bool isCall { get; set; }

        /// <summary>
        /// 内呼外加间隔
        /// </summary>
        public int waitTime { get; set; }

        /// <summary>
        /// 是否在内呼任务等待
        /// </summary>
        public bool isWait { get; set; }

        /// <summary>
        /// 计时器
        /// </summary>
        public DispatcherTimer Timer { get; set; }
    }
}
