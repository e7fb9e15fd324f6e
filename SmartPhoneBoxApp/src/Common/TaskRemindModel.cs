using System;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 任务提醒实体
    /// </summary>
    public class TaskRemindModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 自增ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 提醒时间
        /// </summary>
        public string RemindDateTime { get; set; }
        /// <summary>
        /// 执行时间
        /// </summary>
        public string ExcuteDateTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDateTime { get; set; }
        /// <summary>
        /// 是否已执行
        /// </summary>
        public bool IsExcute { get; set; }
        /// <summary>
        /// 是否已执行文字
        /// </summary>
        public string IsExcuteString { get; set; }

        /// <summary>
        /// 是否回拨电话
        /// </summary>
        public bool IsDial { get; set; }

        /// <summary>
        /// 是否发送短信
        /// </summary>
        public bool IsSendSMS { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 发送短信内容
        /// </summary>
        public string SMSContent { get; set; }

        /// <summary>
        /// 接收到的任务ID
        /// </summary>
        public string Task { get; set; }
    }
}
