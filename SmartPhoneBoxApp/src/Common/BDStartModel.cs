namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 百度实时语音识别开始帧
    /// </summary>
    public class BDStartModel
    {
        /// <summary>
        /// START
        /// </summary>
        public string type { get; set; }

        public DBStartDataModel data { get; set; }
    }

    /// <summary>
    /// 百度实时语音识别开始帧参数
    /// </summary>
    public class DBStartDataModel
    {
        /// <summary>
        /// appid and dev_pid are sent as numbers, and appkey and cuid as text.
        /// </summary>
        public int appid { get; set; }
        public string appkey { get; set; }
        public int dev_pid { get; set; }
        public string cuid { get; set; }
        public string format { get; set; }
        /// <summary>
        /// The audio sample rate goes under the key "sample".
        /// </summary>
        public int sample { get; set; }
    }
}
