namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// DownEmalUserName takes several comma-separated addresses, so split it before sending.
    /// </summary>
    public class EmalState
    {
        /// <summary>
        /// 发件人账号
        /// </summary>
        public string SendEmalUserName;

        /// <summary>
        /// 发件人密码
        /// </summary>
        public string SendEmalPassword;

        /// <summary>
        /// Host地址
        /// </summary>
        public string EmalHost;

        /// <summary>
        /// 收件人账号 多个逗号隔开
        /// </summary>
        public string DownEmalUserName;
    }
}
