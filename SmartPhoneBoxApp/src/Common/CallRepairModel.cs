namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 话务核实工具类
    /// </summary>
    public class CallRepairModel
    {
        /// <summary>
        /// type selects the daily, weekly or monthly period.
        /// </summary>
        public string deviceName { get; set; }
        public string phone { set; get; }
        public bool isReturn { get; set; }
        /// <summary>
        /// 1每日 2每周 3每月
        /// </summary>
        public int type { get; set; }
    }
}
