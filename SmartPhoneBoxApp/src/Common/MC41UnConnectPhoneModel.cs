/*
 * Links a device name to one phone-list string under an id.
 */
namespace SmartPhoneBoxApp.Common
{
    public class MC41UnConnectPhoneModel
    {
        public int id { get; set; }
        public string devicename { get; set; }
        public string phonelist { get; set; }
    }
}
