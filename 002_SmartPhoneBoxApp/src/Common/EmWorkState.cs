namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 设备工作状态的另一种叫法，值即 DeivceWorkState
    /// </summary>
    public static class EmWorkState
    {
        public const DeivceWorkState Idle = DeivceWorkState.IDLE;
    }
}
