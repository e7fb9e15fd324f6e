/*
 * Pairs a device name with a remark, both as public fields.
 */
namespace SmartPhoneBoxApp.Common
{
    public class CallBeforeRemark
    {
        public string devicename;
        public string remark;
    }
}
