namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// The success and fail counts are filled in per device during a sync.
    /// </summary>
    public class SyncSMSModel
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string devicename { get; set; }
        /// <summary>
        /// 同步的日期
        /// </summary>
        public string datetime { get; set; }
        /// <summary>
        /// 同步成功总数
        /// </summary>
        public int SuccessCount { set; get; }
        /// <summary>
        /// 同步失败总数
        /// </summary>
        public int FailCount { set; get; }
    }
}
