/*
 * Reply shape whose data carries an integer playback status and whose error carries a message and
 * code.
 */
namespace SmartPhoneBoxApp.Common
{
    public class MKQJSResult
    {
        /// <summary>
        /// Either part may be null when absent.
        /// </summary>
        public MKQJSDataResult data { get; set; }
        public MKQJSErrorResult error { get; set; }
    }

    public class MKQJSDataResult
    {
        /// <summary>
        /// 0未录,1:未播放,2:已播放,3:已拒绝,4播放失败,5已挂机,6超时播放
        /// </summary>
        public int status { get; set; }
    }

    public class MKQJSErrorResult
    {
        public string message { get; set; }
        public int code { get; set; }
    }
}
