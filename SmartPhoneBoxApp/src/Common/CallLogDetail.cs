namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 回话记录
    /// </summary>
    public class CallLogDetail
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 通话ID
        /// </summary>
        public string ccid { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string datetime { get; set; }

        /// <summary>
        /// 通话内容
        /// </summary>
        public string talktime { get; set; }
    }
}
