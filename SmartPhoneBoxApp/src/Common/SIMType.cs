namespace SmartPhoneBoxApp.Common
{
    public enum SIMType
    {
        /// <summary>
        /// 移动
        /// </summary>
        Mobile=0,
        /// <summary>
        /// 电信
        /// </summary>
        Telecom,
        /// <summary>
        /// 联通
        /// </summary>
        Unicom
    }
}
