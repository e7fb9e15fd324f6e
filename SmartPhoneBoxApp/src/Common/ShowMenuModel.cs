namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Pairs the Chinese and English menu entries so one index can select both.
    /// </summary>
    public class ShowMenuModel
    {
        /// <summary>
        /// 中文
        /// </summary>
        public NevigateType typeCN { get; set; }
        /// <summary>
        /// 英文
        /// </summary>
        public NevigateType typeEN { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public string index { get; set; }
    }
}
