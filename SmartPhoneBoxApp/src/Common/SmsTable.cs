/*
 * SMS row as public fields: phone, content, time, type, recipient, device and card id.
 */
namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 短信结构体
    /// </summary>
    public class SMSTable
    {
        public int id;
        public string phone;
        public string content;
        public string datetime;
        public string type;
        public string tonumber;
        public string devicename;
        public string ccid;
    }
}
