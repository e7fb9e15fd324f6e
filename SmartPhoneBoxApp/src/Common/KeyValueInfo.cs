namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 键值对
    /// </summary>
    public class KeyValueInfo
    {
        /// <summary>
        /// 键
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string value { get; set; }
    }
}
