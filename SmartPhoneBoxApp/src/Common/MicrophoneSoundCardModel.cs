namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 麦克风频道实体类
    /// </summary>
    public class MicrophoneSoundCardModel
    {
        /// <summary>
        /// 频道索引
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// 频道名称
        /// </summary>
        public string name { get; set; }
    }
}
