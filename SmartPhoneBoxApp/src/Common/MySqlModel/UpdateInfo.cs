/*
 * Maps rows of the updateinfo table, describing one release of a product. A row holds its version,
 * download URL, remark, update notes, minimum and bug versions, an Aliyun OSS file name, a
 * download type and an MD5 value.
 */
using ZENVIVEL.Data.DefineAttribute;
using System;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "updateinfo")]
    public class UpdateInfo
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "ProductName")]
        public string ProductName { get; set; }

        [Column(Name = "Remark")]
        public string Remark { get; set; }

        [Column(Name = "Version")]
        public string Version { get; set; }

        [Column(Name = "DownloadUrl")]
        public string DownloadUrl { get; set; }

        [Column(Name = "UpdateContent")]
        public string UpdateContent { get; set; }

        /// <summary>
        /// IsFormat and IsCompulsory start false, so a new record is neither unless these are set.
        /// </summary>
        [Column(Name = "IsFormat")]
        public bool IsFormat { get; set; } = false;

        [Column(Name = "IsCompulsory")]
        public bool IsCompulsory { get; set; } = false;

        [Column(Name = "MinimumVersion")]
        public string MinimumVersion { get; set; }

        [Column(Name = "BugVersion")]
        public string BugVersion { get; set; }

        [Column(Name = "AliyunOssFileName")]
        public string AliyunOssFileName { get; set; }

        [Column(Name = "UpdateID")]
        public string UpdateID { get; set; }

        /// <summary>
        /// DownloadType is an int, and this class gives its values no names.
        /// </summary>
        [Column(Name = "DownloadType")]
        public int DownloadType { get; set; }

        /// <summary>
        /// Held as a string; an MD5 digest written in hex is 32 characters long.
        /// </summary>
        [Column(Name = "MD5")]
        public string MD5 { get; set; }
    }
}
