using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    /// <summary>
    /// 语音识别账号：登录名/密码(MD5)、有效期、绑定的电脑或设备，以及所用识别服务(AIType)的密钥。
    /// AIType "0" 阿里、"1" 讯飞、"2" 百度、"3" 腾讯。
    /// </summary>
    [Table(Name = "aliyunaccountmanagement")]
    public class AliyunAccountManagement
    {
        /// <summary>
        /// Filled in by the database on insert because the column is auto-increment.
        /// </summary>
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "UserName")]
        public string UserName { get; set; }

        /// <summary>
        /// 密码的 MD5（Unicode 字节，小写十六进制）
        /// </summary>
        [Column(Name = "Password")]
        public string Password { get; set; }

        [Column(Name = "IsEnable")]
        public bool IsEnable { get; set; }

        /// <summary>
        /// 到期时间，空表示不限
        /// </summary>
        [Column(Name = "EndDateTime")]
        public string EndDateTime { get; set; }

        [Column(Name = "IsBindingPCCodeEnable")]
        public bool IsBindingPCCodeEnable { get; set; }

        /// <summary>
        /// 绑定的电脑码或设备名，逗号分隔
        /// </summary>
        [Column(Name = "BindingPCCode")]
        public string BindingPCCode { get; set; }

        /// <summary>
        /// Stored as a string code, so compare against "0" to "3" as text, not as integers.
        /// </summary>
        [Column(Name = "AIType")]
        public string AIType { get; set; }

        /// <summary>
        /// Each AIType reads its own key columns; a row only needs values in the set that matches
        /// its AIType.
        /// </summary>
        [Column(Name = "AppKey")]
        public string AppKey { get; set; }

        [Column(Name = "AccessKeyID")]
        public string AccessKeyID { get; set; }

        [Column(Name = "AccessKeySecret")]
        public string AccessKeySecret { get; set; }

        /// <summary>
        /// 阿里识别地址，空时用默认地址
        /// </summary>
        [Column(Name = "ALYUrl")]
        public string ALYUrl { get; set; }

        [Column(Name = "XFAppID")]
        public string XFAppID { get; set; }

        [Column(Name = "XFApiKey")]
        public string XFApiKey { get; set; }

        [Column(Name = "BDAppID")]
        public string BDAppID { get; set; }

        [Column(Name = "BDApiKey")]
        public string BDApiKey { get; set; }

        [Column(Name = "TXAppID")]
        public string TXAppID { get; set; }

        [Column(Name = "TXSecretID")]
        public string TXSecretID { get; set; }

        [Column(Name = "TXSecretKey")]
        public string TXSecretKey { get; set; }
    }
}
