namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 网络版联系人列表中的一行
    /// </summary>
    public class ContactsInfoState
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

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Remark { get; set; }

        public string ImportDatetime { get; set; }

        /// <summary>
        /// 拨打状态显示文本
        /// </summary>
        public string IsCall { get; set; }

        /// <summary>
        /// 接通状态显示文本
        /// </summary>
        public string ConnectState { get; set; }
    }
}
