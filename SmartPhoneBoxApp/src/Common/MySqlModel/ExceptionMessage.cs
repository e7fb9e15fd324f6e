/*
 * Maps rows of the exceptionmessage table, logging a message together with the PC name and the
 * time.
 */
using ZENVIVEL.Data.DefineAttribute;
using System;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "exceptionmessage")]
    public class ExceptionMessage
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "PCName")]
        public string PCName { get;set; }

        /// <summary>
        /// Unlike the string times in the other models, this time is typed as System.DateTime.
        /// </summary>
        [Column(Name = "DateTime")]
        public DateTime DateTime { get;set; }

        /// <summary>
        /// The property is Message, but its column name is lower-case message.
        /// </summary>
        [Column(Name = "message")]
        public string Message { get;set; }
    }
}
