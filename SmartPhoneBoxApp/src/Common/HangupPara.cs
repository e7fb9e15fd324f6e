namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 挂断参数
    /// </summary>
    public class HangupPara
    {

        /// <summary>
        /// 挂断类型编号
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 挂断条件
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 启用状态
        /// </summary>
        public string state { get; set; }
    }
}
