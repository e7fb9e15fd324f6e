namespace SmartPhoneBoxApp.Common
{
    public enum DeivceWorkState
    {
        /// <summary>
        /// Values are implicit starting at 0; inserting a member shifts every later value.
        /// </summary>
        IDLE = 0,
        INCOMING,
        CONNECTED,
        HANGUP,
        OUTGOING,
        RINGBACK,

        // 其他调用处对空闲(不在通话中)的叫法
        FREE = IDLE, LEISURE = IDLE, NONE = IDLE, UNKONW = IDLE
    }
}
