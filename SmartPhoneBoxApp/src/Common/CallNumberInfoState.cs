namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 网络版呼叫号码列表中的一行
    /// </summary>
    public class CallNumberInfoState
    {
        public bool IsCheck { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// 归属人ID，-1 未分配，-2 公海池
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 归属人
        /// </summary>
        public string UserName { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// 拨打状态显示文本
        /// </summary>
        public string IsCall { get; set; }

        public string ContactsName { get; set; }

        public string ImportTime { get; set; }

        /// <summary>
        /// 接通状态显示文本
        /// </summary>
        public string ConnectState { get; set; }
    }
}
