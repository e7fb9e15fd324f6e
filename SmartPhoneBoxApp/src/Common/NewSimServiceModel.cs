using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 运营商名称及其两位编码
    /// </summary>
    public class NewSimServiceModel
    {
        /// <summary>
        /// The two-digit codes that map to ServiceName; one operator can own several codes, so this
        /// is a list.
        /// </summary>
        public List<string> CodeList { get; set; }

        public string ServiceName { get; set; }
    }
}
