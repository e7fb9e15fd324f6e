namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// data is when the client pulled the file, not when it was recorded.
    /// </summary>
    public class RecordFileInfo
    {
        /// <summary>
        /// 录音文件名称
        /// </summary>
        public string filename;

        /// <summary>
        /// 操作员名称
        /// </summary>
        public string username;

        /// <summary>
        /// 客户端拉取录音的时间
        /// </summary>
        public string data;
    }
}
