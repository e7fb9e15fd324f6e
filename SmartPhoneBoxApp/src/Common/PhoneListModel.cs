namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Holds a number together with the column it was taken from.
    /// </summary>
    public class PhoneListModel
    {
        /// <summary>
        /// 当前列名
        /// </summary>
        public string ColumnName { set; get; }

        /// <summary>
        /// 号码
        /// </summary>
        public string PhoneNumber { get; set; }
    }
}
