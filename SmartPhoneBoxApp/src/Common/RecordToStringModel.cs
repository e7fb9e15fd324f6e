namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 录音文件内容转换模型
    /// </summary>
    public class RecordToStringModel
    {
        /// <summary>
        /// 录音文件路径
        /// </summary>
        public string RecordPath { get; set; }

        /// <summary>
        /// 录音文件转换结果
        /// </summary>
        public string Result { get; set; }
    }
}
