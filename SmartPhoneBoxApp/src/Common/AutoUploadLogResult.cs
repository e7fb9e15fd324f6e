using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 自动上传通话记录的请求体（JSON）
    /// </summary>
    public class AutoUploadLogResult
    {
        /// <summary>
        /// 固定 calllog
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// These are the records sent in one upload, serialized under "content" next to "type".
        /// </summary>
        public List<AutoUploadLogContent> content { get; set; }
    }

    /// <summary>
    /// 一条上传的通话记录
    /// </summary>
    public class AutoUploadLogContent
    {
        /// <summary>
        /// Every field is a string, counts and flags included, so the JSON carries them as quoted
        /// text.
        /// </summary>
        public string IMEI { get; set; }
        public string pid { get; set; }
        public string userWid { get; set; }
        public string caller { get; set; }
        public string callee { get; set; }
        public string callId { get; set; }
        /// <summary>
        /// 呼叫方向，0呼入、1呼出
        /// </summary>
        public string callDirection { get; set; }
        /// <summary>
        /// 呼叫标识，1接听、0未接听
        /// </summary>
        public string callFlag { get; set; }
        public string ccid { get; set; }
        public string txcospath { get; set; }
        /// <summary>
        /// 通话秒数
        /// </summary>
        public string duration { get; set; }
        public string startTime { get; set; }
        public string answerTime { get; set; }
        public string endTime { get; set; }
        public string deviceType { get; set; }
        public string recordFileName { get; set; }
        /// <summary>
        /// It is typed as object so that any JSON shape can be attached.
        /// </summary>
        public object extraparam { get; set; }
        public string recordstate { get; set; }
        public string talktime { get; set; }
        public string ringtime { get; set; }
        public string autouploadtype { get; set; }
    }
}
