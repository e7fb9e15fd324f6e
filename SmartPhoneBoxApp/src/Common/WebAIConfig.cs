namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Speech conversion settings with separate credential fields per provider. Enable is nullable,
    /// so an absent value stays null rather than becoming false. Silence, NoiseThreshold and
    /// AsrChannels are held as strings; whoever reads them must parse them, and no range is checked
    /// here.
    /// </summary>
    public class WebAIConfig
    {
        /// <summary>
        /// 转换开关
        /// </summary>
        public bool? Enable { get; set; }
        /// <summary>
        /// 转换类型
        /// </summary>
        public string AIType { get; set; }
        /// <summary>
        /// 阿里AppKey
        /// </summary>
        public string AlyAppkey { get; set; }
        /// <summary>
        /// 阿里AccessKeyID
        /// </summary>
        public string AlyAccesskeyID { get; set; }
        /// <summary>
        /// 阿里Accesskey Secret
        /// </summary>
        public string AlyAccesskeySecret { get; set; }
        /// <summary>
        /// 讯飞AppID
        /// </summary>
        public string XFAppID { get; set; }
        /// <summary>
        /// 讯飞APIKey
        /// </summary>
        public string XFApiKey { get; set; }
        /// <summary>
        /// 讯飞APISecret
        /// </summary>
        public string XFApiSecret { get; set; }
        /// <summary>
        /// 百度AppID
        /// </summary>
        public string BDAppID { get; set; }
        /// <summary>
        /// 百度APIKey
        /// </summary>
        public string BDApiKey { get; set; }
        /// <summary>
        /// 腾讯AppID
        /// </summary>
        public string TXAppID { get; set; }
        /// <summary>
        /// 腾讯SecretID
        /// </summary>
        public string TXSecretID { get; set; }
        /// <summary>
        /// 腾讯SecretKey
        /// </summary>
        public string TXSecretKey { get; set; }
        /// <summary>
        /// 静音识别
        /// </summary>
        public string Silence { get; set; }
        /// <summary>
        /// 讯飞接口类型[中英]
        /// </summary>
        public string XFLang { get; set; }
        /// <summary>
        /// 阿里URL
        /// </summary>
        public string ALYUrl { get; set; }
        /// <summary>
        /// 语音转换链接
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 语义AppID
        /// </summary>
        public string CAppID { get; set; }
        /// <summary>
        /// 语义APIKey
        /// </summary>
        public string CApiKey { get; set; }
        /// <summary>
        /// 语义APISecret
        /// </summary>
        public string CApiSecret { get; set; }
        /// <summary>
        /// 降噪
        /// </summary>
        public string NoiseThreshold { get; set; }
        /// <summary>
        /// 声道数
        /// </summary>
        public string AsrChannels { get; set; }
    }
}
