namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Rows with isedit false should not be renamed or deleted by the UI.
    /// </summary>
    public class ContactsGroup
    {
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool isedit { set; get;}

        /// <summary>
        /// 自增ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string name { get; set; }
    }
}
