namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 设备拨号前缀，对应 dialfirst 表一行
    /// </summary>
    public class DialFirstModel
    {
        public int id { get; set; }

        public string devicename { get; set; }

        /// <summary>
        /// 拨号前缀
        /// </summary>
        public string first { get; set; }
    }
}
