/*
 * Carries a contact's row index and phone, plus a string-keyed dictionary of further phone entries
 * that stays null until set.
 */
using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    public class ContactsIndexPhoneState
    {
        public int index { get; set; }
        public string phone { get; set; }
        public string smartphoneisowncreate { get; set; }
        /// <summary>
        /// 手机号码列表
        /// </summary>
        public Dictionary<string, string> phonelist { set; get; }
    }
}
