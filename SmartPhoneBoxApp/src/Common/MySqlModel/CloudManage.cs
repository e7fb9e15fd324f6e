/*
 * Maps one row of the cloudmanage table, an account record keyed by an auto-increment ID that ties
 * a UserID, contact name and login to several groups of settings. Each group pairs an enable flag
 * with its own parameters. For example, the DHBHmd and DHBRecordCheck groups each have a merchant
 * ID, API key, URL, search count and call numbers. All bool properties start false; most do so
 * through an explicit initializer that repeats the type's default.
 */
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common.MySqlModel
{
    [Table(Name = "cloudmanage")]
    public class CloudManage
    {
        [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
        public int ID { get; set; }

        [Column(Name = "UserID")]
        public int UserID { get; set; }

        [Column(Name = "ContactName")]
        public string ContactName { get; set; }

        [Column(Name = "UserName")]
        public string UserName { get; set; }

        [Column(Name = "Password")]
        public string Password { get; set; }

        /// <summary>
        /// Enables the DHBHmd group, which runs through DHBHmdAutoCheckType. HandType, AutoType and
        /// AutoCheckType are plain ints, and this class gives their values no names.
        /// </summary>
        [Column(Name ="DHBHmdEnable")]
        public bool DHBHmdEnable { get; set; } = false;

        [Column(Name = "DHBHmdMchID")]
        public string DHBHmdMchID {get;set;}

        [Column(Name = "DHBHmdApiKey")]
        public string DHBHmdApiKey { get; set; }

        [Column(Name = "DHBHmdUrl")]
        public string DHBHmdUrl { get; set; }

        [Column(Name = "DHBHmdSearchCount")]
        public int DHBHmdSearchCount { get; set; }

        [Column(Name = "DHBHmdHandType")]
        public int DHBHmdHandType { get; set; }

        [Column(Name = "DHBHmdAutoType")]
        public int DHBHmdAutoType { get; set; }

        [Column(Name = "DHBHmdHandCallNumber")]
        public string DHBHmdHandCallNumber { get; set; }

        [Column(Name = "DHBHmdAutoCallNumber")]
        public string DHBHmdAutoCallNumber { get; set; }

        [Column(Name = "DHBHmdAutoCheckEnable")]
        public bool DHBHmdAutoCheckEnable { get; set; } = false;

        [Column(Name = "DHBHmdAutoCheckType")]
        public int DHBHmdAutoCheckType { get; set; }


        /// <summary>
        /// Enables the DHBRecordCheck group. It has its own merchant ID, API key, URL, search count
        /// and call number, separate from the DHBHmd values above.
        /// </summary>
        [Column(Name = "DHBRecordCheckEnable")]
        public bool DHBRecordCheckEnable { get; set; } = false;

        [Column(Name = "DHBRecordCheckMchID")]
        public string DHBRecordCheckMchID { get; set; }

        [Column(Name = "DHBRecordCheckApiKey")]
        public string DHBRecordCheckApiKey { get; set; }

        [Column(Name = "DHBRecordCheckUrl")]
        public string DHBRecordCheckUrl { get; set; }

        [Column(Name = "DHBRecordCheckSearchCount")]
        public int DHBRecordCheckSearchCount { get; set; }

        [Column(Name = "DHBRecordCheckCallNumber")]
        public string DHBRecordCheckCallNumber { get; set; }

        /// <summary>
        /// Held as a string. Comparing such versions as plain text would put "10" before "9", so
        /// any ordering must parse them first.
        /// </summary>
        [Column(Name ="MinVersion")]
        public string MinVersion { get; set; }
        
        /// <summary>
        /// When set, DeviceNameList below holds the bound device names in one string column. This
        /// class does not fix a separator for them.
        /// </summary>
        [Column(Name = "IsBindingDeviceName")]
        public bool IsBindingDeviceName { get; set; } = false;

        [Column(Name = "DeviceNameList")]
        public string DeviceNameList { get; set; }

        [Column(Name = "DHBSIMPIN")]
        public string DHBSIMPIN { get; set; }

        /// <summary>
        /// DHBDialWait and DHBSwitchSIMCount are strings even though one is a wait and the other a
        /// count. Readers must convert them and handle null or empty text.
        /// </summary>
        [Column(Name = "DHBDialWait")]
        public string DHBDialWait { get; set; }

        [Column(Name = "DHBSwitchSIMCount")]
        public string DHBSwitchSIMCount { get; set; }

        [Column(Name = "IsEnable")]
        public bool IsEnable { get; set; }

        /// <summary>
        /// HmdType is a free string. ZLDHmdAppkey and ZLDHmdAppsecret below are the key and secret
        /// fields of the ZLD group.
        /// </summary>
        [Column(Name = "HmdType")]
        public string HmdType { get;set; }

        [Column(Name = "ZLDHmdAppkey")]
        public string ZLDHmdAppkey { get;set; }


        [Column(Name = "ZLDHmdAppsecret")]
        public string ZLDHmdAppsecret { get; set; }

        [Column(Name ="IsUserClose")]
        public bool IsUserClose { get; set; } = false;

        /// <summary>
        /// DevicePassword is a plain string column that pairs with this enable flag.
        /// </summary>
        [Column(Name = "DevicePasswordEnable")]
        public bool DevicePasswordEnable { get; set; } = false;

        [Column(Name = "DevicePassword")]
        public string DevicePassword { get; set; }

        /// <summary>
        /// Pairs with MaxTalkTime below, an int whose unit this class does not state.
        /// </summary>
        [Column(Name = "TalkTimeEnable")]
        public bool TalkTimeEnable { get; set; } = false;

        [Column(Name = "MaxTalkTime")]
        public int MaxTalkTime { get; set; }
    }
}
