/*
 * Pairs an integer id with one phone number string.
 */
namespace SmartPhoneBoxApp.Common
{
    public class PhoneLog
    {
        public int id { get; set; }
        public string phone { get; set; }
    }
}
