namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 本地 WebSocket 服务推送给客户端的消息，序列化为 JSON，字段名即 JSON 名
    /// </summary>
    public class ServerResult
    {
        /// <summary>
        /// 消息类型，ReturnType 的名称
        /// </summary>
        public string type { get; set; }

        public string message { get; set; }

        /// <summary>
        /// 命令应答内容（ResultState）
        /// </summary>
        public object data { get; set; }

        /// <summary>
        /// 推送内容：DeviceState、短信列表等
        /// </summary>
        public object dynamicdata { get; set; }

        public string devicename { get; set; }
    }

    /// <summary>
    /// 命令应答：哪条命令(invoke_command, cid)，是否成功
    /// </summary>
    public class ResultState
    {
        public string invoke_command { get; set; }

        public string cid { get; set; }

        public bool state { get; set; }
    }

    /// <summary>
    /// 外接设备连接状态推送
    /// </summary>
    public class DeviceState
    {
        public bool state { get; set; }

        public string devicename { get; set; }
    }

    /// <summary>
    /// 推送给客户端的短信，对应 smstable 一行
    /// </summary>
    public class NewSMSResult
    {
        public string phone { get; set; }
        public string content { get; set; }
        public string datetime { get; set; }
        public string type { get; set; }
        public string devicename { get; set; }
        public string ccid { get; set; }
        public string smsid { get; set; }
        public string ispush { get; set; }
    }
}
