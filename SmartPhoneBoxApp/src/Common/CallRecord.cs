namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 一次通话的记录，自动上传通话记录时使用
    /// </summary>
    public class CallRecord
    {
        /// <summary>
        /// 0 呼出，其它 呼入
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 对方号码
        /// </summary>
        public string number { get; set; }

        /// <summary>
        /// 2 已接听
        /// </summary>
        public int state { get; set; }

        public string starttime { get; set; }

        /// <summary>
        /// 未接听时为空
        /// </summary>
        public string answertime { get; set; }

        public string endtime { get; set; }
    }
}
