namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// AI 主流程动作
    /// </summary>
    public class MainActionModel
    {
        /// <summary>
        /// 主流程动作名，同 SpeechRegcognAction.name
        /// </summary>
        public string maname { get; set; }
    }
}
