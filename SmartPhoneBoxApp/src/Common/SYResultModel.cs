namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 叁友呼叫接口返回
    /// </summary>
    public class SYResultModel
    {
        /// <summary>
        /// 1 成功
        /// </summary>
        public int code { get; set; }

        public SYResultData data { get; set; }
    }

    public class SYResultData
    {
        /// <summary>
        /// 外显号码
        /// </summary>
        public string showno { get; set; }
    }
}
