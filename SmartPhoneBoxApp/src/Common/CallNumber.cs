namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 呼叫号码实体类
    /// </summary>
    public class CallNumber
    {
        /// <summary>
        /// 客户端选中标识
        /// </summary>
        public bool ischeck { set; get; }

        /// <summary>
        /// 索引
        /// </summary>
        public int index { set; get; }

        /// <summary>
        /// id
        /// </summary>
        public int id { set; get; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int userid { get; set; }

        /// <summary>
        /// 号码
        /// </summary>
        public string number { set; get; }

        /// <summary>
        /// 归属人
        /// </summary>
        public string username { set; get; }

        /// <summary>
        /// 展示号码
        /// </summary>
        public string displaynumber { set; get; }

        /// <summary>
        /// 联系人名称
        /// </summary>
        public string contactsname { set; get; }

        /// <summary>
        /// 是否呼叫
        /// </summary>
        public string iscall { set; get; }

        /// <summary>
        /// 下发结果 0-等待下发 1-下发成功 2-下发失败
        /// </summary>
        public string connectstate { set; get; }

        /// <summary>
        /// 呼叫时间
        /// </summary>
        public string datetime { set; get; }


        /// <summary>
        /// 号码状态
        /// </summary>
        public string hmdState { get; set; }

        /// <summary>
        /// 号码状态检测类型
        /// </summary>
        public string hmdType { get; set; }
    }
}
