namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通话记录
    /// </summary>
    public class CallLogRecord
    {
        /// <summary>
        /// 客户端选中标识
        /// </summary>
        public bool ischeck { set; get; }
        /// <summary>
        /// id
        /// </summary>
        public int id { set; get; }

        /// <summary>
        /// 索引值
        /// </summary>
        public int index { set; get; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string devicename { set; get; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// 通话号码
        /// </summary>
        public string number { set; get; }

        /// <summary>
        /// 展示号码
        /// </summary>
        public string displaynumber { set; get; }

        /// <summary>
        /// 通话联系人名字
        /// </summary>
        public string name { set; get; }

        /// <summary>
        /// SIM卡ICCID
        /// </summary>
        public string ccid { set; get; }

        /// <summary>
        /// 外呼方式 1-外呼 0-呼入
        /// </summary>
        public string type { set; get; }

        /// <summary>
        /// 接听时间
        /// </summary>
        public string answertime { set; get; }

        /// <summary>
        /// 通话时长
        /// </summary>
        public string talktime { set; get; }

        /// <summary>
        /// 震铃时长
        /// </summary>
        public string ringtime { set; get; }

        /// <summary>
        /// 呼转标识
        /// </summary>
        public string transfertype { set; get; }

        /// <summary>
        /// 收到的DTMF
        /// </summary>
        public string dtmf { get; set; }

        /// <summary>
        /// AI识别结果
        /// </summary>
        public string airesult { set; get; }

        /// <summary>
        /// 通话录音是否存在  0:存在 1:用户删除 2:空间不足 3:没有录音
        /// </summary>
        public string isrecord { set; get; }

        /// <summary>
        /// 通话录音路径
        /// </summary>
        public string recordpath { set; get; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string remark { set; get; }

        /// <summary>
        /// 是否有录音文件 1-是 0-否 客户端判断处理使用
        /// </summary>
        public bool haverecord {set;get; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int userid { get; set; }

        /// <summary>
        /// AI对话信息记录
        /// </summary>
        public string aidialogresult { get; set; }

        /// <summary>
        /// 设备管理中的手机号码
        /// </summary>
        public string localnumber { get; set; }

        /// <summary>
        /// 号码状态检测服务商
        /// </summary>
        public string hmdtype { get; set; }

        /// <summary>
        /// 号码状态检测服务结果
        /// </summary>
        public string hmdstate { get; set; }

        /// <summary>
        /// 录音质检是否有数据 0-没有数据 1-录音文件上传成功获得task_id 2-录音上传失败 3-获得质检审核结果 4-识别
        /// </summary>
        public string recordcheckupload { get; set; }
        /// <summary>
        /// 界面显示状态
        /// </summary>
        public string recordcheckuploaddisplay { get; set; }
        /// <summary>
        /// 录音质检任务ID
        /// </summary>
        public string recordchecktaskid { get; set; }
    }
}
