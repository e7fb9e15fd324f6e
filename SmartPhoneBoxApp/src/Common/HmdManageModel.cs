namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 黑名单，对应 hmdmanage 表一行
    /// </summary>
    public class HmdManageModel
    {
        public bool IsCheck { get; set; }

        public string ID { get; set; }

        public string PhoneNumber { get; set; }

        /// <summary>
        /// 0 呼入，其它 呼出
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Type 的显示文本
        /// </summary>
        public string TypeContent { get; set; }
    }
}
