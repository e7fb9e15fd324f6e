namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// AI语音识别动作
    /// </summary>
    public class SpeechRegcognAction
    {
        /// <summary>
        /// Needed for deserialization.
        /// </summary>
        public SpeechRegcognAction() { }

        /// <summary>
        /// A full copy of every property; add any new property here, or copied actions drop it.
        /// model must not be null.
        /// </summary>
        public SpeechRegcognAction(SpeechRegcognAction model)
        {
            id = model.id;
            name = model.name;
            bindingname = model.bindingname;
            keyword = model.keyword;
            audiofile = model.audiofile;
            smscontent = model.smscontent;
            ishangup = model.ishangup;
            istransfer = model.istransfer;
            // GoTo, gotowait and waittime are strings; parse them with checks, as they may be
            // empty.
            GoTo = model.GoTo;
            gotowait = model.gotowait;
            waittime = model.waittime;
            // identtype "1" means keyword matching and "2" means score matching, as listed below.
            identtype = model.identtype;
            isunrecogn = model.isunrecogn;
            isgotolastaction = model.isgotolastaction;
            isrecognany = model.isrecognany;
            iscallin = model.iscallin;
            iscallout = model.iscallout;
            ismainaction = model.ismainaction;
            isaimainaction = model.isaimainaction;
            isgotonextmainaction = model.isgotonextmainaction;
            isquestionaction = model.isquestionaction;
            audiototext = model.audiototext;
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 动作名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 绑定动作名称
        /// </summary>
        public string bindingname { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        public string keyword { get; set; }
        /// <summary>
        /// 回复录音文件
        /// </summary>
        public string audiofile { get; set; }
        /// <summary>
        /// 短信内容
        /// </summary>
        public string smscontent { get; set; }
        /// <summary>
        /// 是否挂断
        /// </summary>
        public bool ishangup { get; set; }

        /// <summary>
        /// 是否转接
        /// </summary>
        public bool istransfer { get; set; }
        /// <summary>
        /// 跳转动作序号
        /// </summary>
        public string GoTo { get; set; }
        /// <summary>
        /// 跳转等待时间
        /// </summary>
        public string gotowait { get; set; }
        /// <summary>
        /// 等待时长
        /// </summary>
        public string waittime { get; set; }
        /// <summary>
        /// 规则类型 1-关键字规则 2-声音识别度规则
        /// </summary>
        public string identtype { get; set; }

        /// <summary>
        /// 是否播放错误音频
        /// </summary>
        public bool isunrecogn { set; get; }
        /// <summary>
        /// 是否返还上一个动作
        /// </summary>
        public bool isgotolastaction { set; get; }
        /// <summary>
        /// 是否识别说完就回复
        /// </summary>
        public bool isrecognany { get; set; } = false;

        /// <summary>
        /// 是否可以呼入
        /// </summary>
        public bool iscallin { get; set; }

        /// <summary>
        /// 是否可以呼出
        /// </summary>
        public bool iscallout { get; set; }

        /// <summary>
        /// 主任务
        /// </summary>
        public bool ismainaction { set; get; }

        /// <summary>
        /// 辅助任务 必须跟主任务配合使用
        /// </summary>
        public bool isaimainaction { set; get; }

        /// <summary>
        /// 是否启用返回下一个主任务
        /// </summary>
        public bool isgotonextmainaction { set; get; }

        /// <summary>
        /// 是否为疑问动作
        /// </summary>
        public bool isquestionaction { set; get; }

        /// <summary>
        /// 录音语音识别录音转五音返回值
        /// </summary>
        public string audiototext { set; get; }
    }
}
