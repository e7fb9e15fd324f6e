/*
 * Numbers the navigation pages in two blocks, Chinese-labelled entries 0 to 15 and
 * English-labelled entries 16 to 31, and each carries its label in a Description attribute for
 * EnumDescriptionTypeConverter. Both blocks name the same sixteen pages but in different orders.
 * Home, CallNumber, LanManage and YXDevice are the only pages whose English value is the Chinese
 * value plus 16. No single offset converts between the two languages.
 */
using SmartPhoneBoxApp.Converters;
using System.ComponentModel;

namespace SmartPhoneBoxApp.Common
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum NevigateType
    {
        /// <summary>
        /// 主页
        /// </summary>
        [Description("主页")]
        HomeCN=0,
        /// <summary>
        /// 号码和套餐
        /// </summary>
        [Description("号码")]
        CallNumberCN=1,
        /// <summary>
        /// 基础设置
        /// </summary>
        [Description("常规设置")]
        BasiSetCN=2,
        /// <summary>
        /// 设备管理
        /// </summary>
        [Description("设备管理")]
        DeviceManageCN=3,
        /// <summary>
        /// SIM管理
        /// </summary>
        [Description("SIM")]
        SIMManageCN=4,

        /// <summary>
        /// Peripheral is 5 in this block but 29 in the English block, where it comes after Help.
        /// </summary>
        [Description("辅助设备")]
        PeripheralCN = 5,

        [Description("系统设置")]
        SystemSetCN=6,
        [Description("AI设置")]
        AISetCN=7,
        [Description("联系人")]
        ContactsCN=8,
        [Description("短信管理")]
        SMSManageCN=9,

        /// <summary>
        /// CallLog through Help run 10 to 13 here, but 25 to 28 in the English block, one below the
        /// plus-16 value.
        /// </summary>
        [Description("通话详情")]
        CallLogCN = 10,
        [Description("报表")]
        ReportCountCN = 11,
        [Description("自助修复")]
        RepairCN = 12,
        [Description("帮助")]
        HelpCN = 13,

        [Description("局域网管理")]
        LanManageCN = 14,
        
        [Description("有线录音盒")]
        YXDeviceCN = 15,

        /// <summary>
        /// 主页
        /// </summary>
        [Description("Home")]
        HomeEN = 16,
        /// <summary>
        /// 号码和套餐
        /// </summary>
        [Description("Number")]
        CallNumberEN = 17,
        /// <summary>
        /// Contacts and SMSManage are 18 and 19 here against 8 and 9 in the Chinese block, so they
        /// sit ten apart rather than sixteen.
        /// </summary>
        [Description("Contacts")]
        ContactsEN=18,
        [Description("SMSManage")]
        SMSManageEN=19,
        /// <summary>
        /// 基础设置
        /// </summary>
        [Description("Basi Set")]
        BasiSetEN=20,
        /// <summary>
        /// 设备管理
        /// </summary>
        [Description("DeviceManage")]
        DeviceManageEN=21,
        /// <summary>
        /// SIM管理
        /// </summary>
        [Description("SIM")]
        SIMManageEN=22,
        /// <summary>
        /// 系统设置
        /// </summary>
        [Description("System Set")]
        SystemSetEN=23,
        [Description("AI Set")]
        AISetEN=24,

        /// <summary>
        /// The Chinese CallLog at 10 plus 16 would be 26, but this entry is 25; ReportCount, Repair
        /// and Help follow the same one-lower pattern.
        /// </summary>
        [Description("CallLog")]
        CallLogEN=25,
        [Description("Report")]
        ReportCountEN=26,
        [Description("Repair")]
        RepairEN=27,
        [Description("Help")]
        HelpEN=28,

        [Description("Peripheral")]
        PeripheralEN=29,

        /// <summary>
        /// LanManage (30) and YXDevice (31) again equal their Chinese values 14 and 15 plus 16.
        /// </summary>
        [Description("LanManage")]
        LanManageEN=30,
        
        [Description("CableCassette")]
        YXDeviceEN=31
    }
}
