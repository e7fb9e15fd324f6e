namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Version and type of this client, sent to the server as strings.
    /// </summary>
    public class ClientInfo
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }
    }
}
