namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 阿里实时语音识别 WebSocket 返回消息
    /// </summary>
    public class ALYResultModel
    {
        /// <summary>
        /// The lower-case property names match the JSON field names returned by the service.
        /// </summary>
        public ALYResultHeader header { get; set; }

        public ALYResultPayload payload { get; set; }
    }

    public class ALYResultHeader
    {
        /// <summary>
        /// 20000000 成功
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 事件名：TranscriptionResultChanged、SentenceEnd 等
        /// </summary>
        public string name { get; set; }
    }

    public class ALYResultPayload
    {
        /// <summary>
        /// 识别文本
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// 句子开始时间(毫秒)
        /// </summary>
        public int begin_time { get; set; }
    }

    /// <summary>
    /// 阿里实时语音识别开始指令的参数
    /// </summary>
    public class ALYSendPayload
    {
        public string format { get; set; }
        /// <summary>
        /// The sample rate is in Hz. GetALYStartJson's default payload sends 8000 with the pcm
        /// format.
        /// </summary>
        public int sample_rate { get; set; }
        /// <summary>
        /// This is the silence in milliseconds that ends a sentence; the default payload sets 800.
        /// </summary>
        public int max_sentence_silence { get; set; }
        public bool enable_semantic_sentence_detection { get; set; }
        public bool enable_punctuation_prediction { get; set; }
        public bool enable_intermediate_result { get; set; }
        public int speech_noise_threshold { get; set; }
    }
}
