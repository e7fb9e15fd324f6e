namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// SDK 音频通道开关参数
    /// </summary>
    public enum EmAudioEnable
    {
        AE_DISABLE = 0,
        AE_ENABLE = 1
    }
}
