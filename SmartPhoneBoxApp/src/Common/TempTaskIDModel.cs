/*
 * Links a device name, talk id and outbound flag.
 */
namespace SmartPhoneBoxApp.Common
{
    public class TempTaskIDModel
    {
        public string deviceName { get; set; }
        public string talkID { get; set; }
        public bool isPhoneOut { get; set; }
    }
}
