/*
 * Status pushes and dial replies: a push pairs callSid and cmd with an entry of phone, timestamp
 * and status, and a dial reply lists call sids in rows.
 */
using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 医械通状态推送
    /// </summary>
    public class YXStateResultModel
    {
        public string callSid { get; set; }
        public string cmd { get; set; }
        public YXEntry entry { get; set; }
    }

    public class YXEntry
    {
        public string phone { get; set; }
        public string timestamp { get; set; }
        /// <summary>
        /// {ring:响铃, accepted:接听, calling:正在通话, hangup:通话结束}
        /// </summary>
        public string status { get; set; }
    }

    public class YXDialResultModel
    {
        /// <summary>
        /// 0 成功
        /// </summary>
        public string code { get; set; }
        public string message { get; set; }
        public string apiId { get; set; }
        /// <summary>
        /// 呼叫成功的个数
        /// </summary>
        public string totalCount { get; set; }
        /// <summary>
        /// Nothing here ties the number of rows to totalCount, which is a string.
        /// </summary>
        public List<YXDialCallSid> rows { get; set; }
    }

    /// <summary>
    /// Wraps one callSid per dialed call.
    /// </summary>
    public class YXDialCallSid
    {
        /// <summary>
        /// 标示ID 用于统计 reqSid一致
        /// </summary>
        public string callSid { get; set; }
    }
}
