namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通话记录传参类
    /// </summary>
    public class SaveCallLogInfo
    {
        /// <summary>
        /// The device, remark and recording path used when saving the call log.
        /// </summary>
        public string devicename;
        public string remark;
        public string recordpath;
        /// <summary>
        /// AI识别结果
        /// </summary>
        public string airesult;
        /// <summary>
        /// dtmf
        /// </summary>
        public string dtmf;
        /// <summary>
        /// 呼转标识
        /// </summary>
        public bool isTransfer;
        public DeviceInfo deviceInfo;
    }
}
