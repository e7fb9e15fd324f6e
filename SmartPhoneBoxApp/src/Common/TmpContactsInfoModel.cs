/*
 * Contact phone, name and one extra flag stored as a string.
 */
namespace SmartPhoneBoxApp.Common
{
    public class TmpContactsInfoModel
    {
        public string phone { get; set; }
        public string name { get; set; }
        public string smartphoneisowncreate { get; set; }
    }
}
