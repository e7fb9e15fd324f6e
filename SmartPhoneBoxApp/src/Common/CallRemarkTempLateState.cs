/*
 * Plain pairing of an integer id with a string value.
 */
namespace SmartPhoneBoxApp.Common
{
    public class CallRemarkTempLateState
    {
        public int id { get; set; }
        public string value { get; set; }
    }
}
