using System;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// One ownership-change log entry; the old and new user IDs are strings, while UserID is an
    /// int.
    /// </summary>
    public class DataLogModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 批量导入预留的标识
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Display text for Type; it is not tied to Type in this class.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 原归属ID
        /// </summary>
        public string OldUserID { get; set; }

        /// <summary>
        /// 原归属名
        /// </summary>
        public string OldUserName { get; set; }

        /// <summary>
        /// 新归属ID
        /// </summary>
        public string NewUserID { get; set; }

        /// <summary>
        /// 新归属名
        /// </summary>
        public string NewUserName { get; set; }

        /// <summary>
        /// 日志时间
        /// </summary>
        public DateTime DateTime { get; set; }


        /// <summary>
        /// Stored as is, with no rule applied in this class.
        /// </summary>
        public string poi { get; set; }

    }
}
