namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 选择用户列表中的一行
    /// </summary>
    public class SelectUserState
    {
        /// <summary>
        /// Tick state of this row in the selection list; GroupID and GroupName describe the group
        /// the user belongs to.
        /// </summary>
        public bool IsCheck { get; set; }

        /// <summary>
        /// 用户ID，-2 公海池
        /// </summary>
        public int ID { get; set; }

        public string UserName { get; set; }

        public int GroupID { get; set; }

        public string GroupName { get; set; }
    }
}
