namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 数据权限列表中的一行
    /// </summary>
    public class DataPrivilegeState
    {
        public int ID { get; set; }

        public int UserID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 可查看的用户ID，逗号分隔
        /// </summary>
        public string Member { get; set; }

        /// <summary>
        /// Member 对应的用户名，逗号分隔
        /// </summary>
        public string ValueMeber { get; set; }
    }
}
