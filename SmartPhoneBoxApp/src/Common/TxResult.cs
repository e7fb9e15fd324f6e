namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 腾讯实时语音识别 WebSocket 返回消息
    /// </summary>
    public class TxResult
    {
        /// <summary>
        /// "0" 成功
        /// </summary>
        public string code { get; set; }

        public TxResultData result { get; set; }
    }

    public class TxResultData
    {
        /// <summary>
        /// 2 一句话结束
        /// </summary>
        public int slice_type { get; set; }

        /// <summary>
        /// 句子开始时间(毫秒)
        /// </summary>
        public int start_time { get; set; }

        public string voice_text_str { get; set; }
    }
}
