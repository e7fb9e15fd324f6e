/*
 * Maps one log row to the datalog table through Table and Column attributes, recording the acting
 * user, the old and new owner ids and names, and the time; UserID is an int while the old and new
 * owner ids are strings.
 */
using System;
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// ID is flagged PrimarkKey and AutoIncrement; every other property maps to a column of the
    /// same name.
    /// </summary>
    [Table(Name = "datalog")]
    public class DataLogModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        /// <summary>
        /// 批量导入预留的标识
        /// </summary>
        [Column(Name = "Number")]
        public string Number { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [Column(Name = "Type")]
        public int Type { get; set; }

        /// <summary>
        /// Text kept in its own column next to the numeric Type.
        /// </summary>
        [Column(Name = "TypeName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [Column(Name = "UserID")]
        public int UserID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [Column(Name = "UserName")]
        public string UserName { get; set; }

        /// <summary>
        /// 原归属ID
        /// </summary>
        [Column(Name = "OldUserID")]
        public string OldUserID { get; set; }

        /// <summary>
        /// 原归属名
        /// </summary>
        [Column(Name = "OldUserName")]
        public string OldUserName { get; set; }

        /// <summary>
        /// 新归属ID
        /// </summary>
        [Column(Name = "NewUserID")]
        public string NewUserID { get; set; }

        /// <summary>
        /// 新归属名
        /// </summary>
        [Column(Name = "NewUserName")]
        public string NewUserName { get; set; }

        /// <summary>
        /// 日志时间
        /// </summary>
        [Column(Name = "DateTime")]
        public DateTime DateTime { get; set; }


        /// <summary>
        /// Free-text column named poi, kept as a string.
        /// </summary>
        [Column(Name = "poi")]
        public string poi { get; set; }

    }
}
