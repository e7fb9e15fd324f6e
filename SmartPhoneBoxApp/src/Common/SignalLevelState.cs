namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// WebSocket 设备返回的信号强度
    /// </summary>
    public class SignalLevelState
    {
        public string level { get; set; }
    }

    /// <summary>
    /// WebSocket 设备返回的 SIM 卡信息
    /// </summary>
    public class CCIDState
    {
        public string ccid { get; set; }

        /// <summary>
        /// 运营商名称，如 CHINA MOBILE、CHN-UNICOM
        /// </summary>
        public string service { get; set; }

        /// <summary>
        /// 接入技术：7 为 4G，0/2/3/100 为 2G，4/5/6 为 3G
        /// </summary>
        public string act { get; set; }
    }
}
