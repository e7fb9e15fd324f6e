namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Settings for automatic recording conversion, log upload and file upload. The switches are
    /// bool?, so an unset switch is null rather than false. Endpoints, buckets, regions and paths
    /// are plain strings with no validation here. Property names are lower-case, and renaming one
    /// changes the name any name-based serializer matches.
    /// </summary>
    public class WebConfig
    {
        /// <summary>
        /// 自动转换录音开关
        /// </summary>
        public bool? autorecordenable { get; set; }
        /// <summary>
        /// 自动转换录音文件命名类型
        /// </summary>
        public string autorecordfilenametype { get; set; }
        /// <summary>
        /// 自动上传日志开关
        /// </summary>
        public bool? autouploadlogenable { get; set; }
        /// <summary>
        /// 自动上传日志地址
        /// </summary>
        public string autouploadlogurl { get; set; }
        /// <summary>
        /// 自动上传开关
        /// </summary>
        public bool? autouploadenable { get; set; }
        /// <summary>
        /// 自动上传类型[阿里,腾讯]
        /// </summary>
        public string autouploadtype { get; set; }
        /// <summary>
        /// 自动上传的接口地址
        /// </summary>
        public string autouploadurl { get; set; }
        /// <summary>
        /// 阿里上传AccesskeyID
        /// </summary>
        public string accesskeyid { get; set; }
        /// <summary>
        /// 阿里上传Accesskeysecret
        /// </summary>
        public string accesskeysecret { get; set; }
        /// <summary>
        /// 阿里上传Bucketname
        /// </summary>
        public string bucketname { get; set; }
        /// <summary>
        /// 阿里上传地址
        /// </summary>
        public string endpoint { get; set; }
        /// <summary>
        /// 腾讯SecretID
        /// </summary>
        public string pid { get; set; }
        /// <summary>
        /// 腾讯账号ID
        /// </summary>
        public string userwid { get; set; }
        /// <summary>
        /// 腾讯appid
        /// </summary>
        public string updateid { get; set; }
        /// <summary>
        /// 腾讯secretid
        /// </summary>
        public string txsecretid { get; set; }
        /// <summary>
        /// 腾讯secretkey
        /// </summary>
        public string txsecretkey { get; set; }
        /// <summary>
        /// 腾讯Bucket
        /// </summary>
        public string txbucket { get; set; }
        /// <summary>
        /// 腾讯Region
        /// </summary>
        public string txregion { get; set; }
        /// <summary>
        /// 腾讯上传路径
        /// </summary>
        public string txcospath { get; set; }
        /// <summary>
        /// 自动上传日志类型
        /// </summary>
        public string autouploadlogtype { get; set; }
        /// <summary>
        /// 录音路径
        /// </summary>
        public string audiodownloadpath { get; set; }
    }
}
