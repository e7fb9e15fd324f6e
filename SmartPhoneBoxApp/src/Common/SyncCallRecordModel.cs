namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// The datetime format must match the example above exactly.
    /// </summary>
    public class SyncCallRecordModel
    {
        /// <summary>
        /// 开始时间日期格式2022-05-01 08:00:00.000
        /// </summary>
        public string datetime { get; set; }
        /// <summary>
        /// 是否外呼 1-外呼 0-呼入
        /// </summary>
        public string type { get; set; }
    }
}
