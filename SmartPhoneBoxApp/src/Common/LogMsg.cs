/*
 * Wraps a single message string in an object.
 */
namespace SmartPhoneBoxApp.Common
{
    public class LogMsg
    {
        public string msg { get; set; }
    }
}
