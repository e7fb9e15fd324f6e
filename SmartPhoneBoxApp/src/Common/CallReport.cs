using System;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Rates and TalkTime are already formatted strings; recompute them from the counts rather than
    /// parsing them back.
    /// </summary>
    public class CallReport
    {
        /// <summary>
        /// 索引
        /// </summary>
        public string Index { set; get; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        public string UserName { set; get; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName { set; get; }

        /// <summary>
        /// 日期
        /// </summary>
        public string DateTime { set; get; }

        /// <summary>
        /// 外呼总数
        /// </summary>
        public int CallOutTotalCount { get; set; }

        /// <summary>
        /// 外呼接通数
        /// </summary>
        public int CallOutAnswerCount { get; set; }

        /// <summary>
        /// 外呼未接通数
        /// </summary>
        public int CallOutUnAnswerCount { get; set; }

        /// <summary>
        /// 呼入总数
        /// </summary>
        public int CallInTotalCount { get; set; }

        /// <summary>
        /// 呼入接通数
        /// </summary>
        public int CallInAnswerCount { get; set; }

        /// <summary>
        /// 呼入未接通数
        /// </summary>
        public int CallInUnAnswerCount { get; set; }

        /// <summary>
        /// 外呼接通率
        /// </summary>
        public string CallOutAnswerRate { get; set; }

        /// <summary>
        /// 呼入接通率
        /// </summary>
        public string CallInAnswerRate { get; set; }

        /// <summary>
        /// 总通话时长
        /// </summary>
        public string TalkTime { get; set; }
    }

    /// <summary>
    /// 话务统计临时数据统计体
    /// </summary>
    public class TempCallReport
    {
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string username;

        /// <summary>
        /// 呼叫方式  1-外呼   0-呼入
        /// </summary>
        public string type;

        /// <summary>
        /// 通话时长
        /// </summary>
        public string talktime;
        /// <summary>
        /// 日期
        /// </summary>
        public string datetime;

        /// <summary>
        /// 话务统计查询使用
        /// </summary>
        public string groupname;
    }
}
