namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// CommonExcute.DeviceUseFunctionInfoCheck 的功能编号，顺序同 DeviceUseFunctionInfo 的开关：
    /// 0 蜂鸣器、1 DTMF、2 通话放音、3 Web接口、4 AI识别
    /// </summary>
    public enum DeviceUseFunction
    {
        AIShibie = 4
    }
}
