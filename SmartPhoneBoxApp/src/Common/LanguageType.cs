/*
 * Lists UI languages, Chinese as 0 and English as 1, each with a display Description.
 */
using SmartPhoneBoxApp.Converters;
using System.ComponentModel;

namespace SmartPhoneBoxApp.Common
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LanguageType
    {
        [Description("简体中文")]
        CN=0,
        [Description("English")]
        EN=1
    }
}
