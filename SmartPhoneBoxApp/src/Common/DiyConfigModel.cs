namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// isFP matters only when diyprivilege is true.
    /// </summary>
    public class DiyConfigModel
    {
        /// <summary>
        /// 是否有diy权限
        /// </summary>
        public bool diyprivilege { get; set; }
        /// <summary>
        /// diy是否允许手机回传权限
        /// </summary>
        public bool isFP { get; set; }
    }
}
