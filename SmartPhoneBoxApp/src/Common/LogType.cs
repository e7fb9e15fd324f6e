/*
 * Tags where a log entry comes from: unknown, client or DLL, valued 0 to 2.
 */
namespace SmartPhoneBoxApp.Common
{
    public enum LogType
    {
        UnKnow,
        Client,
        DLL
    }
}
