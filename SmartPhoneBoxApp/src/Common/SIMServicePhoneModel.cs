namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// simType is kept apart from simService, which is free text.
    /// </summary>
    public class SIMServicePhoneModel
    {
        /// <summary>
        /// 外呼SIM卡服务商
        /// </summary>
        public string simService { get; set; }

        /// <summary>
        /// 外呼SIM卡手机号码
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// SIM卡类型
        /// </summary>
        public SIMType simType { get; set; }
    }
}
