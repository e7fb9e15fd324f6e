namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// AI设置状态
    /// </summary>
    public class AISetState
    {
        /// <summary>
        /// The nullable bools stay null until loaded, so treat null as unset, not as false.
        /// </summary>
        public AISetState() { }

        /// <summary>
        /// AI是否开启
        /// </summary>
        public bool AIEnable { get; set; }
        /// <summary>
        /// 通话前面识别
        /// </summary>
        public bool? RecognCallFront { get; set; }
        /// <summary>
        /// 通话后面识别
        /// </summary>
        public bool? RecognCallLast { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 停顿时长
        /// </summary>
        public string Silence { get; set; }
        /// <summary>
        /// 动作密码
        /// </summary>
        public string ActionPassword { get; set; }
        /// <summary>
        /// 回话记录是否开启
        /// </summary>
        public bool? HsbEnable { get; set; }

        /// <summary>
        /// 热词
        /// </summary>
        public string HsbName { get; set; }

        /// <summary>
        /// 设置AI识别后，是否立即产生识别结果，然后挂断
        /// </summary>
        public bool? FastReturn { get; set; }

        /// <summary>
        /// 智能机器人版本类型 讯飞、阿里、百度、腾讯、自定义语音识别服务系统
        /// </summary>
        public string AIVersion { get; set; }

        /// <summary>
        /// 动作间隔等待间隔默认800毫秒回复
        /// 动作执行等待时间类型 1 毫秒 2 秒
        /// 写在配置文件AIAccountConfig.xml
        /// 数据库没有 应用商店版本根本就不能显示和设置
        /// </summary>
        public string ActionWaitTime { get; set; }
    }
}
