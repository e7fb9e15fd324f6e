/*
 * Maps rows of the errorreportreply table, holding reply Content for a PC identified by PCCode,
 * with its time kept as a string.
 */
using ZENVIVEL.Data.DefineAttribute;
using System;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "errorreportreply")]
    public class ErrorReportReply
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "PCCode")]
        public string PCCode { get; set; }

        [Column(Name = "Content")]
        public string Content { get; set; }

        [Column(Name = "DateTime")]
        public string DateTime { get; set; }
    }
}
