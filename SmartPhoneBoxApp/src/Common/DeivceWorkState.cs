/*
 * Lists device call states from idle (0) through ringback (5).
 */
namespace SmartPhoneBoxApp.Common
{
    public enum DeivceWorkState
    {
        IDLE = 0,
        INCOMING,
        CONNECTED,
        HANGUP,
        OUTGOING,
        RINGBACK
    }
}
