namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 隐藏号码
    /// </summary>
    public class HideNumber
    {
        /// <summary>
        /// 外呼隐藏号码
        /// </summary>
        public int outhidenumber { get; set; }

        /// <summary>
        /// 呼入隐藏号码
        /// </summary>
        public int inhidenumber { get; set; }
    }
}
