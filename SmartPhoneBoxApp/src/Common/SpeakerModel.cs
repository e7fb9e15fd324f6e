namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 扬声器信道实体类
    /// </summary>
    public class SpeakerModel
    {
        /// <summary>
        /// 信道索引
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// 信道名称
        /// </summary>
        public string name { get; set; }
    }
}
