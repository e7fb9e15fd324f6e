namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// devicelist carries one of the codes 0 to 7 listed above, as a string.
    /// </summary>
    public class ConnectedStateModel
    {
        /// <summary>
        /// 0 设备被占用 1设备登录失败 2网络异常 3该设备禁止登录 4成功 5设备维护中 6您的权限不足 7该设备未上线
        /// </summary>
        public string devicelist { get; set; }
    }
}
