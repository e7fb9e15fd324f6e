namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 语音识别状态实体
    /// </summary>
    public class SpeechRecognState
    {
        /// <summary>
        /// 设备信息缓存
        /// </summary>
        public DeviceInfo deviceInfo { get; set; }
        /// <summary>
        /// 保存的语音识别结果
        /// </summary>
        public string content { get; set; }
    }
}
