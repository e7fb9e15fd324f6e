/*
 * Classifies a call as outgoing or incoming and as connected or not, numbered 0 to 3, with 255
 * marking an unknown call.
 */
using SmartPhoneBoxApp.Converters;
using System.ComponentModel;

namespace SmartPhoneBoxApp.Common
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CallType
    {
        [Description("呼出")]
        CallOut = 0,
        [Description("呼出未接通")]
        CallOutWithNoAnswer,
        [Description("呼入")]
        CallIn,
        [Description("呼入未接通")]
        CallInMissed,
        //未知
        [Description("")]
        Unkown = 255
    }
}
