namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 猫客查询号码状态传参模型
    /// </summary>
    public class MKHMDRequestModel
    {
        /// <summary>
        /// key
        /// </summary>
        public string app_key { get; set; }
        /// <summary>
        /// 回调ID
        /// </summary>
        public string callId { get; set; }
        /// <summary>
        /// 主叫号码
        /// </summary>
        public string caller { get; set; }
        /// <summary>
        /// 被叫号码
        /// </summary>
        public string callee { get; set; }
        /// <summary>
        /// 接口授权凭证
        /// </summary>
        public string sign { get; set; }
    }

    /// <summary>
    /// 猫客查询号码状态返回结果模型
    /// </summary>
    public class MKHMDResultModel
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 运营商返回状态 0 正常 1 风险号码
        /// </summary>
        public string forbid { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg { get; set; }
    }
}
