namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 回拨请求结果类
    /// </summary>
    public class JyDialRecsulrModel
    {
        /// <summary>
        /// 000000 成功 其他 失败
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 成功 错误信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// Server time as sent, kept as a string.
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// Null unless code is "000000"; the callid in it is the handle for later call-log queries.
        /// </summary>
        public JyDataModel data { get; set; }
    }

    /// <summary>
    /// 回拨请求结果数据类
    /// </summary>
    public class JyDataModel
    {
        /// <summary>
        /// 本次通话业务标识
        /// </summary>
        public string callid { get; set; }
    }

    /// <summary>
    /// 发送回拨请求类
    /// </summary>
    public class JyCallbackDialModel
    {
        /// <summary>
        /// 开发者帐号ID
        /// </summary>
        public string accountid;
        /// <summary>
        /// 应用ID
        /// </summary>
        public string appid;
        /// <summary>
        /// 时间戳
        /// </summary>
        public string timeline;
        /// <summary>
        /// MD5大写
        /// </summary>
        public string sign;
        /// <summary>
        /// 主叫
        /// </summary>
        public string caller;
        /// <summary>
        /// 被叫
        /// </summary>
        public string callee;
        /// <summary>
        /// 超时
        /// </summary>
        public string maxtime;
        /// <summary>
        /// 回调地址
        /// </summary>
        public string host;
    }
}
