namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通话记录请求模型类
    /// </summary>
    public class JyDialLogResultModel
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
        /// Null unless code is "000000".
        /// </summary>
        public JyDialLogDataModel data { get; set; }
    }

    /// <summary>
    /// 通话记录请求模型类
    /// </summary>
    public class JyDialLogDataModel
    {
        /// <summary>
        /// 开发者帐号id
        /// </summary>
        public string accountid { get; set; }
        /// <summary>
        /// applicaitonid
        /// </summary>
        public string appid { get; set; }
        /// <summary>
        /// 主叫
        /// </summary>
        public string caller { get; set; }
        /// <summary>
        /// 被叫
        /// </summary>
        public string callee { get; set; }
        /// <summary>
        /// 本次带题啊，1双卡双待
        /// </summary>
        public string ctype { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long starttime { get; set; }
        /// <summary>
        /// 应答时间
        /// </summary>
        public long answertime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long endtime { get; set; }
        /// <summary>
        /// 实际费用
        /// </summary>
        public string fee { get; set; }
        /// <summary>
        /// 实际扣费时长
        /// </summary>
        public string feesec { get; set; }
        /// <summary>
        /// 用户设置的话单信息
        /// </summary>
        public string ext { get; set; }
        /// <summary>
        /// 本次通话业务标识
        /// </summary>
        public string taskid { get; set; }
        /// <summary>
        /// 加密地址
        /// </summary>
        public string recordurl { get; set; }
    }

    /// <summary>
    /// 获取通话记录类
    /// </summary>
    public class JyDialLogModel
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
        /// 指定查询某个呼叫CallID的记录,不指定传空字符串
        /// </summary>
        public string callid;
    }
}
