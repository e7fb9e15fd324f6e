/*
 * Plain data holders for the common layer: peripheral settings, per-device call counts, action
 * limits, log suppression entries, timed shutdown windows, AI answer records, simple-AI options,
 * SIM slot bindings, polling groups and card numbers. Most carry no logic. Only PeripheralModel
 * and OtherDeviceUseInfoModel have copy constructors, which copy each member from a source
 * instance so the copy can be edited on its own. Many values that look numeric or date-like, such
 * as waittime and the task start and end dates, are kept as strings, so callers must parse them.
 */
using System;
using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    // 外部设备配置
    public class PeripheralModel
    {
        /// <summary>
        /// Leaves every member at its default: the two initialized bools false, the strings null,
        /// usemulticbenable false and cbcallcountswitchsim zero.
        /// </summary>
        public PeripheralModel()
        {

        }

        /// <summary>
        /// Copies every setting. A null model throws NullReferenceException on the first read.
        /// </summary>
        public PeripheralModel(PeripheralModel model)
        {
            // Each member is a bool, int or string, so after these assignments the copy shares
            // nothing that can change under it when the source is later edited.
            autoswitchsimenable = model.autoswitchsimenable;
            interfaceone = model.interfaceone;
            interfacetwo = model.interfacetwo;
            interfacethree = model.interfacethree;
            taskone = model.taskone;
            tasktwo = model.tasktwo;
            taskthree = model.taskthree;
            // taskwaittransfer is text rather than a bool, so whatever string is stored, null
            // included, is carried over unchanged.
            taskwaittransfer = model.taskwaittransfer;
            asisenable = model.asisenable;
            // waittime is copied as a string with no parsing, so an empty or non-numeric value
            // passes through as is.
            waittime = model.waittime;
            waittransferaudio = model.waittransferaudio;
            remark = model.remark;
            waittransfererroraudio = model.waittransfererroraudio;
            // cbcallcountswitchsim is the only integer setting here and is copied by value.
            cbcallcountswitchsim = model.cbcallcountswitchsim;
            usemulticbenable = model.usemulticbenable;
        }

        // 自动切换SIM卡
        public bool autoswitchsimenable { get; set; } = false;
        /// <summary>
        /// 接口一
        /// </summary>
        public string interfaceone { get; set; }
        /// <summary>
        /// 接口二
        /// </summary>
        public string interfacetwo { get; set; }
        /// <summary>
        /// 接口三
        /// </summary>
        public string interfacethree { get; set; }
        // 任务一
        public string taskone { get; set; }
        // 任务二
        public string tasktwo { get; set; }
        // 任务三
        public string taskthree { get; set; }
        // 任务是否等待上一次接转
        public string taskwaittransfer { get; set; }

        // 单任务模式
        public bool asisenable { get; set; } = false;
        // 等待时间
        public string waittime { get; set; }
        // 等待接转一次的最长时间提示语音
        public string waittransferaudio { get; set; } = null;

        /// <summary>
        /// remark has no initializer, so it is null until set and is copied along with the rest.
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 全部通道等待接转一次的最长时间提示语音
        /// </summary>
        public string waittransfererroraudio { get; set; } = null;

        /// <summary>
        /// Defaults to zero when the model is built with the parameterless constructor.
        /// </summary>
        public int cbcallcountswitchsim { get; set; }

        /// <summary>
        /// 使用多镜像C8支持
        /// </summary>
        public bool usemulticbenable { get; set; }
    }

    public class OtherDeviceUseInfoModel
    {
        public OtherDeviceUseInfoModel()
        {
        }

        /// <summary>
        /// Reads model.id first, so a null model throws NullReferenceException there; the two ints
        /// and the string are copied independently of the source.
        /// </summary>
        public OtherDeviceUseInfoModel(OtherDeviceUseInfoModel model)
        {
            id = model.id;
            cbcallcount = model.cbcallcount;
            simcbname = model.simcbname;
        }

        /// <summary>
        /// 外设主键
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 系统最近1小时成功拨打次数
        /// </summary>
        public int cbcallcount { get; set; }

        /// <summary>
        /// C8设备SIM卡卡槽名称
        /// </summary>
        public string simcbname { get; set; }
    }

    /// <summary>
    /// Holds no checks, so count can be zero or negative if a caller sets it so.
    /// </summary>
    public class ActionCountModel
    {
        public string actionname { get; set; }
        public int count { get; set; }
        public ActionCountModel()
        {
        }
    }
    /// <summary>
    /// maxgoto is a free string with no validation; maxcount defaults to zero.
    /// </summary>
    public class ActionMaxCountModel
    {
        public int id { get; set; }
        public string actionname { get; set; }
        public int maxcount { get; set; }
        public string maxgoto { get; set; }
        public ActionMaxCountModel() { }
    }

    /// <summary>
    /// 不记录日志详细信息
    /// </summary>
    public class UnRecordLogModel
    {
        /// <summary>
        /// These are public fields, not properties, so code that reflects over properties only will
        /// not see them.
        /// </summary>
        public string ActionName;
        public string UnRecordMsg;

        public UnRecordLogModel()
        {

        }
    }

    /// <summary>
    /// 不记录日志查询
    /// </summary>
    public class UnRecordQueryModel
    {
        /// <summary>
        /// datetime is a string, so any sorting on it is textual, not chronological.
        /// </summary>
        public bool ischeck { get; set; }
        public int id { get; set; }
        public string datetime { get; set; }
        public string phone { get; set; }
        public string unrecordmsg { get; set; }

        public UnRecordQueryModel()
        {

        }
    }

    /// <summary>
    /// 定时关闭软件
    /// </summary>
    public class TimingTaskModel
    {
        /// <summary>
        /// enable stands beside four numbered task slots, each with its own enable flag and string
        /// start and end values.
        /// </summary>
        public bool enable;
        public bool task1enable;
        public string task1startdate;
        public string task1enddate;
        public bool task2enable;
        public string task2startdate;
        public string task2enddate;
        public bool task3enable;
        public string task3startdate;
        public string task3enddate;
        public bool task4enable;
        public string task4startdate;
        public string task4enddate;
        /// <summary>
        /// The IsRun flags are separate from the taskNenable flags, and both start false.
        /// </summary>
        public bool Task1IsRun;
        public bool Task2IsRun;
        public bool Task3IsRun;
        public bool Task4IsRun;
        public TimingTaskModel()
        {

        }
    }

    /// <summary>
    /// AI应答详情
    /// </summary>
    public class AIAnswerInfoModel
    {
        /// <summary>
        /// AI应答标识
        /// </summary>
        public string aianswerid;

        /// <summary>
        /// 通道类型
        /// </summary>
        public string type;

        /// <summary>
        /// 开始时间
        /// </summary>
        public string starttime;

        /// <summary>
        /// AI应答内容
        /// </summary>
        public string content;

        /// <summary>
        /// 音频文件地址
        /// </summary>
        public string audiofile;

        /// <summary>
        /// 开始时间
        /// </summary>
        public string startts;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string endts;
    }

    /// <summary>
    /// 修改用户状态
    /// </summary>
    public class ChangeUserSate
    {
        /// <summary>
        /// IDList is null until assigned, so callers must create the list before adding to it.
        /// </summary>
        public List<int> IDList;

        public int UserID;
    }

    /// <summary>
    /// 简易AI模式
    /// </summary>
    public class EasyAIModel
    {
        /// <summary>
        /// 通用说辞
        /// </summary>
        public bool WhEnable { get; set; }
        public string WhAudio { get; set; }

        public string KCBAudio { get; set; }

        public bool XXKCBEnable { get; set; }

        public string XXKCBAudio { get; set; }

        /// <summary>
        /// 咨询接转
        /// </summary>
        public bool TransferEnable { get; set; }

        /// <summary>
        /// 结尾模式
        /// </summary>
        public bool CGEndEnable { get; set; }

        /// <summary>
        /// 唱歌模式
        /// </summary>
        public string CGEndAudio { get; set; }

        public string SBEndAudio { get; set; }

        /// <summary>
        /// 肯定语义
        /// </summary>
        public string TrueWord { get; set; }

        /// <summary>
        /// 否定语义
        /// </summary>
        public string FalseWord { get; set; }
    }

    /// <summary>
    /// Pairs a simcbname, the same member name used in OtherDeviceUseInfoModel, with a devicename,
    /// both as plain strings.
    /// </summary>
    public class SIMCBBindingModel
    {
        public string simcbname { get; set; }
        public string devicename { get; set; }
    }

    public class ContactsColumnOrderModel
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Has the same shape as ContactsColumnOrderModel, but the two types are distinct and cannot be
    /// used in place of each other.
    /// </summary>
    public class ContactsColumnsOrderModel
    {
        public string name { get; set; }
    }

    /// <summary>
    /// 号码轮询设备组信息
    /// </summary>
    public class PollGroupModel
    {
        public int index { get; set; }
        /// <summary>
        /// DeviceInfoList starts null; DialCount starts at zero.
        /// </summary>
        public List<DeviceInfo> DeviceInfoList { get; set; }
        public int DialCount { get; set; }
        /// <summary>
        /// Until set, StartDateTime holds default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime StartDateTime { get; set; }
    }

    /// <summary>
    /// listccidphonenumber is an array, null until assigned and fixed in length once created.
    /// </summary>
    public class DeviceCBCarInfo
    {
        /// <summary>
        /// 板子名称
        /// </summary>
        public String devicename;
        /// <summary>
        /// ccid
        /// </summary>
        public CCIDPhoneNumberInfo[] listccidphonenumber;

    }

    /// <summary>
    /// Both values are plain strings with no format checks.
    /// </summary>
    public class CCIDPhoneNumberInfo
    {
        /// <summary>
        /// ccid
        /// </summary>
        public String ccid;
        /// <summary>
        /// 手机号
        /// </summary>
        public String phonenumber;
    }

    /// <summary>
    /// Wraps a single string so it can be passed as an object.
    /// </summary>
    public class FileListState
    {
        public string filelist
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds one file name as a string, null until set.
    /// </summary>
    public class FileManageState
    {
        public string filename
        {
            get;
            set;
        }
    }
}
