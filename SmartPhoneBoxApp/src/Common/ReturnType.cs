namespace SmartPhoneBoxApp.Common
{
    public enum ReturnType
    {
        /// <summary>
        /// Implicit values starting at 0; a new member belongs at the end so existing numbers stay
        /// put.
        /// </summary>
        CommandResponse,// 命令应答
        RealTimeState,//实时状态
        InstructionTrace,//调试信息
        Error,//错误信息
        CallRecord,// 通话记录，中间态
        CallRecordLast,// 通话记录，最后结果
        SpeechRecogn,// 语音识别结果
        PlayState,//播放器状态
        DeviceConnectedState,//外接设备状态
        NewSMS, // 新收到短信
        DTMF,
        CBCallback,//cb同步回调
        AutoRecord,// 自动录音标志，上传使用
        ReBoot,
        SMSPush,
        HeartBeatCheck
    }
}
