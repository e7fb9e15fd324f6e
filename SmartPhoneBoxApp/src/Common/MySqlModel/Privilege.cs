/*
 * Maps one row of the privilege table to an object whose boolean properties are per-user
 * permission flags, tied to a user through UserID. The Table and Column attributes from
 * ZENVIVEL.Data.DefineAttribute carry the table and column names. Each Column name here is spelled
 * the same as its property, so a renamed property must keep its attribute's Name matching the
 * database column. Every flag is a plain bool, so a right is either granted (true) or withheld
 * (false), with no third state.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    /// <summary>
    /// The table name comes from this Name value, which differs in case from the class name.
    /// </summary>
    [Table(Name = "privilege")]
    public class Privilege
    {
        /// <summary>
        /// ID is flagged through PrimarkKey and AutoIncrement as the row's identity. A freshly
        /// built Privilege starts with ID 0 until a value is assigned for it. UserID is a separate,
        /// unflagged column, so one Privilege row is linked to its user only through that value.
        /// </summary>
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }
        //修改资料
        [Column(Name = "UserID")]
        public int UserID { get; set; }
        //删除短信权限
        [Column(Name = "IsDeleteSMS")]
        public bool IsDeleteSMS { get; set; }
        //删除通话记录权限
        [Column(Name = "IsDeleteCallLog")]
        public bool IsDeleteCallLog { get; set; }
        //查看所有通讯录权限
        [Column(Name = "IsLookAllContacts")]
        public bool IsLookAllContacts { get; set; }
        //导入通讯录
        [Column(Name = "IsImportContacts")]
        public bool IsImportContacts { get; set; }
        //更改通讯录列权限
        [Column(Name = "IsChangeContactsColumn")]
        public bool IsChangeContactsColumn { get; set; }
        //删除通讯权限
        [Column(Name = "IsDeleteContacts")]
        public bool IsDeleteContacts { get; set; }
        //发送短信权限
        [Column(Name = "IsSendSMS")]
        public bool IsSendSMS { get; set; }
        //添加联系人组权限
        [Column(Name = "IsAddGroup")]
        public bool IsAddGroup { get; set; }
        //编辑联系人组权限
        [Column(Name = "IsEditGroup")]
        public bool IsEditGroup { get; set; }
        //删除联系人组权限
        [Column(Name = "IsDeleteGroup")]
        public bool IsDeleteGroup { get; set; }
        //编辑联系人权限
        [Column(Name = "IsEditContacts")]
        public bool IsEditContacts { get; set; }
        //查看所有短信权限
        [Column(Name = "IsLookAllSMS")]
        public bool IsLookAllSMS { get; set; }
        //查看所有通话记录权限
        [Column(Name = "IsLookAllCallLog")]
        public bool IsLookAllCallLog { get; set; }
        //添加用户权限
        [Column(Name = "IsAdmin")]
        public bool IsAdmin { get; set; }

        //查责号码
        //查看隐藏号码权限
        [Column(Name = "IsLookHideNumber")]
        public bool IsLookHideNumber { get; set; }
        //查看播放录音权限
        [Column(Name = "IsPlayRecord")]
        public bool IsPlayRecord { get; set; }
        //导出录音权限
        [Column(Name = "IsExportRecord")]
        public bool IsExportRecord { get; set; }
        //导出通话记录权限
        [Column(Name = "IsExportCall")]
        public bool IsExportCall { get; set; }
        //添加号码权限
        [Column(Name = "IsAddCallNumber")]
        public bool IsAddCallNumber { get; set; }
        //删除查责号码权限
        [Column(Name = "IsDeleteCallNumber")]
        public bool IsDeleteCallNumber { get; set; }
        //查看呼入录音权限
        [Column(Name = "IsCallInRecord")]
        public bool IsCallInRecord { get; set; }
        //查看呼出录音权限
        [Column(Name = "IsCallOutRecord")]
        public bool IsCallOutRecord { get; set; }
        //查看手录录音权限
        [Column(Name = "IsHandRecord")]
        public bool IsHandRecord { get; set; }

        //批量导出
        //检测设备状态权限
        [Column(Name = "IsReadSMS")]
        public bool IsReadSMS { get; set; }
        //归板权限
        [Column(Name = "IsContactsReturn")]
        public bool IsContactsReturn { get; set; }
        //设置自动归板权限
        [Column(Name = "IsContactsAutoReturn")]
        public bool IsContactsAutoReturn { get; set; }
        //导出号码模式权限
        [Column(Name = "IsExportCallNumber")]
        public bool IsExportCallNumber { get; set; }
        //导出手机模式权限
        [Column(Name = "IsExportContacts")]
        public bool IsExportContacts { get; set; }
        //方片权限
        [Column(Name = "IsFP")]
        public bool IsFP { get; set; }
    }
}
