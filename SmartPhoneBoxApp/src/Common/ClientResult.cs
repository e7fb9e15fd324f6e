namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 客户端通过本地 WebSocket 发来的指令（JSON）
    /// </summary>
    public class ClientResult
    {
        /// <summary>
        /// 指令名，如 OpenDevice、CloseDevice
        /// </summary>
        public string command { get; set; }

        /// <summary>
        /// 客户端指令编号，应答时原样返回
        /// </summary>
        public string cid { get; set; }

        public ClientArguments arguments { get; set; }
    }

    /// <summary>
    /// 指令参数
    /// </summary>
    public class ClientArguments
    {
        /// <summary>
        /// 目标设备名
        /// </summary>
        public string devicename { get; set; }
        public string number { get; set; }
        public string content { get; set; }
        public string password { get; set; }
        public string token { get; set; }
    }
}
