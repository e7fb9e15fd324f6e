using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 其余分部文件用到的字段、集合、锁和小方法
    /// </summary>
    public partial class Global
    {
        #region 属性背后的字段

        private static Visibility softwareRepair = Visibility.Collapsed;
        private static Visibility switchEnable = Visibility.Collapsed;
        private static Visibility simPinEnable = Visibility.Collapsed;
        private static Visibility aiActionSetEnable = Visibility.Collapsed;
        private static Visibility isShowLogTypeEnable = Visibility.Hidden;
        private static Visibility newSMSEnable = Visibility.Hidden;
        private static Visibility autoRepairEnable = Visibility.Collapsed;
        private static Visibility autoUpdateEnable = Visibility.Collapsed;
        private static Visibility reportDateTimeEnable = Visibility.Collapsed;
        private static bool cloudManageIsUserClose;
        private static bool pollIsEdit = true;
        private static int currASState = -1;
        private static int currCBState = -1;
        private static BOOTUP_STATE_E deviceBootUpState = BOOTUP_STATE_E.DEVICE_BOOTUP_FINISHED;
        private static DeviceInfo deviceInfo = new DeviceInfo() { deviceName = string.Empty, deviceType = DeviceType.UnKnown };
        private static ObservableCollection<DeviceInfo> deviceList = new ObservableCollection<DeviceInfo>();
        private static Brush mc1Brush = Brushes.Red;
        private static Brush mc2Brush = Brushes.Red;
        private static Brush mc3Brush = Brushes.Red;
        private static Brush mc4Brush = Brushes.Red;
        private static CloudManage tempCloudManage = new CloudManage();
        private static List<DeviceType> updateBootCheckDeviceTypeList = new List<DeviceType>();
        private static bool updateIsShow;
        private static List<ServerResult> wsResultList = new List<ServerResult>();
        private static bool isOpenDeviceing;

        #endregion

        #region 设备型号列表

        /// <summary>
        /// 板卡(SIM卡箱)型号
        /// </summary>
        public static List<DeviceType> CBList { get; set; } = new List<DeviceType>();

        /// <summary>
        /// 自带板卡的一体机型号
        /// </summary>
        public static List<DeviceType> MergeCBList { get; set; } = new List<DeviceType>();

        /// <summary>
        /// 蓝牙型号
        /// </summary>
        public static List<DeviceType> BTList { get; set; } = new List<DeviceType>();

        /// <summary>
        /// 连接其他WebSocket的型号
        /// </summary>
        public static List<DeviceType> OtherWebsocketList { get; set; } = new List<DeviceType>();

        #endregion

        #region 运行中的缓存

        /// <summary>
        /// 每台设备待保存的通话信息(备注、录音、AI结果、按键)
        /// </summary>
        public static List<SaveCallLogInfo> SaveCallLogInfoList { get; set; } = new List<SaveCallLogInfo>();

        /// <summary>
        /// 设备断开后保留的录音和通话信息，重连后继续
        /// </summary>
        public static List<DeviceRedis> DeviceRedisList { get; set; } = new List<DeviceRedis>();

        /// <summary>
        /// 每台设备当前Web录音的通话ID
        /// </summary>
        public static List<TempTaskIDModel> TempTaskList { get; set; } = new List<TempTaskIDModel>();

        /// <summary>
        /// 自动修复拨号的返回结果
        /// </summary>
        public static List<CallRepairModel> CallRepairList { get; set; } = new List<CallRepairModel>();

        /// <summary>
        /// 需要检查升级的设备信息
        /// </summary>
        public static List<UpdateInfo_Device> UpdateInfoDeviceList { get; set; }

        #endregion

        #region 语音识别

        /// <summary>
        /// 自定义动作列表；正在使用它时，重新加载(先 Clear 再 InitSpeechRecognList)后的新列表随之成为当前列表
        /// </summary>
        public static List<SpeechRegcognAction> SpeechRegcognActionList
        {
            get { return speechRegcognActionList; }
            set
            {
                // The comparison must run before the field is overwritten. If the current list is
                // the custom one, replacing the custom list also repoints the current list. If the
                // current list is the script-package list, it stays as it is.
                if (CurrSpeechRegcognActionList == speechRegcognActionList)
                {
                    CurrSpeechRegcognActionList = value;
                }
                speechRegcognActionList = value;
            }
        }
        private static List<SpeechRegcognAction> speechRegcognActionList = new List<SpeechRegcognAction>();
        public static List<SpeechRegcognAction> HsbSpeechRegcognActionList { get; set; } = new List<SpeechRegcognAction>();

        /// <summary>
        /// 当前使用的动作列表(自定义或话术包)；其中的主流程动作记入 MainActionList
        /// </summary>
        public static List<SpeechRegcognAction> CurrSpeechRegcognActionList
        {
            get { return currSpeechRegcognActionList; }
            set
            {
                currSpeechRegcognActionList = value;
                // MainActionList is rebuilt from scratch on every assignment and holds only the
                // names of entries with ismainaction set. A null value throws here.
                MainActionList = value.Where(t => t.ismainaction).Select(t => new MainActionModel { maname = t.name }).ToList();
            }
        }
        private static List<SpeechRegcognAction> currSpeechRegcognActionList = new List<SpeechRegcognAction>();

        /// <summary>
        /// 当前动作列表的主流程动作，在 CurrSpeechRegcognActionList 赋值时填入(不随设置缓存重新加载而清空)
        /// </summary>
        public static List<MainActionModel> MainActionList { get; set; } = new List<MainActionModel>();

        public static List<ActionMaxCountModel> HsbActionMaxCountList { get; set; } = new List<ActionMaxCountModel>();
        public static List<ActionMaxCountModel> CurrActionMaxCountList { get; set; } = new List<ActionMaxCountModel>();
        public static List<ActionCountModel> ActionCountList { get; set; } = new List<ActionCountModel>();

        /// <summary>
        /// 问题库连续次数限制(actionmaxcount 中 SystemQuestionCount 行)
        /// </summary>
        public static ActionMaxCountModel HsbQuestionLastMaxCountModel { get; set; } = new ActionMaxCountModel();

        /// <summary>
        /// 连续命中问题库的次数
        /// </summary>
        public static int AIQuestionLastCount { get; set; }

        public static List<RecognSignModel> RecognSignList { get; set; } = new List<RecognSignModel>();
        public static List<RecognSignDetailModel> RecognSignDetailList { get; set; } = new List<RecognSignDetailModel>();

        /// <summary>
        /// 当前账号的识别平台 0阿里云 1讯飞 2百度 3腾讯
        /// </summary>
        public static string AIType { get; set; }

        /// <summary>
        /// 一次送出的录音字节数(100毫秒 16位双声道)
        /// </summary>
        public static int AlyRightRecordDataLength { get; set; }

        /// <summary>
        /// 右声道(对方)字节在录音缓冲里的位置，一项为一次发送
        /// </summary>
        public static List<List<int>> AlyRightRecordIndexList
        {
            get
            {
                // Built only on the first read, from the AlyRightRecordDataLength in force at that
                // moment, and kept after that.
                if (alyRightRecordIndexList == null)
                {
                    alyRightRecordIndexList = GetChannelIndexList(2);
                }
                return alyRightRecordIndexList;
            }
        }

        /// <summary>
        /// 左声道(坐席)字节在录音缓冲里的位置
        /// </summary>
        public static List<List<int>> AlyLeftRecordIndexList
        {
            get
            {
                // Rebuilt whenever its byte count no longer equals half of
                // AlyRightRecordDataLength, so a changed send length takes effect here on the next
                // read.
                if (alyLeftRecordIndexList == null || alyLeftRecordIndexList[0].Count * 2 != AlyRightRecordDataLength)
                {
                    alyLeftRecordIndexList = GetChannelIndexList(0);
                }
                return alyLeftRecordIndexList;
            }
        }

        /// <summary>
        /// 每帧4字节(左2右2)，offset 0取左声道，2取右声道
        /// </summary>
        private static List<List<int>> GetChannelIndexList(int offset)
        {
            List<int> list = new List<int>();
            // The condition i + 1 < length keeps both bytes of a sample inside one send. For a
            // length of 8, offset 0 gives [0,1,4,5] and offset 2 gives [2,3,6,7], so each list
            // holds half the bytes. A length of 0 or less gives an empty list.
            for (int i = offset; i + 1 < AlyRightRecordDataLength; i += 4)
            {
                list.Add(i);
                list.Add(i + 1);
            }
            return new List<List<int>> { list };
        }

        #endregion

        #region 锁

        public static readonly object AIRecordLock = new object();
        public static readonly object AXBUseLock = new object();
        public static readonly object TransferLock = new object();
        public static readonly object UpdateSignLock = new object();
        public static readonly object UpdateInfoDeviceLock = new object();

        #endregion

        #region 状态

        /// <summary>
        /// The name passed must match the property name exactly, or bound views are not updated.
        /// </summary>
        public static bool IsOpenDeviceing { get => isOpenDeviceing; set { isOpenDeviceing = value; NotifyStaticPropertyChanged("IsOpenDeviceing"); } }

        /// <summary>
        /// 定时呼叫线程是否已启动
        /// </summary>
        public static bool IsStartTimingTask { get; set; }

        /// <summary>
        /// 离开定时时段后是否已停止过自动呼叫
        /// </summary>
        public static bool AutoStopAutoCall { get; set; }

        /// <summary>
        /// 云管理账号检查至少完成过一次
        /// </summary>
        public static bool TempColumndManageIsInit { get; set; }

        /// <summary>
        /// 日志是否加密写入
        /// </summary>
        public static bool LogEncryptEnable { get; set; }

        /// <summary>
        /// 软件版本号
        /// </summary>
        public static string SoftwareVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// 剪贴板拨号窗口
        /// </summary>
        public static View.ClipboardDialView ClipboardDialForm { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// 登录后的后台初始化
        /// </summary>
        private void BackgroundInit()
        {
            try
            {
                // A machine code that is already set is kept. It is only built from the CPU and
                // disk codes when it is empty.
                if (string.IsNullOrWhiteSpace(PCCode))
                {
                    PCCode = CommonExcute.GetCpuCode() + CommonExcute.GetDiskCode();
                }
                PCName = Environment.MachineName;
                //按机器码查看问题反馈是否有回复
                CommonExcute.CheckReplay();
                InitGlobalDBList();
                InitUpdateInfoDevice();
                InitSIMCBBinding();
                InitOtherDeviceUseInfo();
                InitRecognSign();
                InitRecognSignDetail();
                //与AI设置保存后相同的动作列表选择
                if (AISetStateInfo.HsbEnable == true && !string.IsNullOrWhiteSpace(AISetStateInfo.HsbName))
                {
                    InitHsbSpeechRecognList();
                    // The package list is loaded before this assignment because the setter builds
                    // MainActionList from whatever the list holds at assignment time.
                    CurrSpeechRegcognActionList = HsbSpeechRegcognActionList;
                    InitHsbActionMaxCount();
                    CurrActionMaxCountList = HsbActionMaxCountList;
                }
                else
                {
                    InitSpeechRecognList();
                    // The load must come first for the same reason: the assignment picks up the
                    // loaded list and its main actions.
                    CurrSpeechRegcognActionList = SpeechRegcognActionList;
                }
                UpdateNewSMS();
                InitLanRecord();
                ListenServerConnect();
                ListenLogin();
                ListenTaskRemind();
                PublicNetworkIP = CommonExcute.GetPublicNewworkIP();
            }
            catch (Exception ex)
            {
                // The first exception skips every init step after it, and it is only logged.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 为设备选一个其他运行中AI未占用的序号，并备好该序号的话术音频目录 SpeechRecognAction{序号}
        /// </summary>
        private static void SetAIUseIndex(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                int index = 1;
                // Picks the lowest index from 1 up that no other device with AI running holds. If
                // other devices hold 1 and 3, this device gets 2. The device itself is excluded,
                // so it can keep the index it already has.
                while (DeviceList.Any(t => t != excuteDeviceInfo && t.AIRunEnable && t.AIUseIndex == index))
                {
                    index++;
                }
                excuteDeviceInfo.AIUseIndex = index;
                DirectoryInfo source = new DirectoryInfo("SpeechRecognAction");
                // When the source folder is missing, no numbered folder is created. Later playback
                // from SpeechRecognAction{index} then finds no files.
                if (source.Exists)
                {
                    string target = "SpeechRecognAction" + index;
                    Directory.CreateDirectory(target);
                    foreach (FileInfo file in source.GetFiles())
                    {
                        FileInfo copy = new FileInfo(Path.Combine(target, file.Name));
                        // Files whose write time and size both match are skipped, so a repeat call
                        // copies only new or changed audio.
                        if (!copy.Exists || copy.LastWriteTime != file.LastWriteTime || copy.Length != file.Length)
                        {
                            file.CopyTo(copy.FullName, true);
                        }
                    }
                }
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] AIUseIndex = {index}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 停止设备的语音识别：录音、识别连接和超时线程
        /// </summary>
        public static void SpeechRecognStop(DeviceInfo excuteDeviceInfo)
        {
            if (excuteDeviceInfo == null)
            {
                return;
            }
            try
            {
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 语音识别停止");
                // Clearing AIRunEnable frees this device's AIUseIndex for the next SetAIUseIndex
                // call.
                excuteDeviceInfo.AIRunEnable = false;
                excuteDeviceInfo.AIIndex = -1;
                excuteDeviceInfo.RecognExcuteLock = false;
                StopTimeOutCheck(excuteDeviceInfo);
                excuteDeviceInfo.WaveInEventAI?.StopRecording();
                excuteDeviceInfo.WaveInEventAI = null;
                foreach (var ws in new[] { excuteDeviceInfo.ALYWs, excuteDeviceInfo.MicALYWs, excuteDeviceInfo.XFWs, excuteDeviceInfo.BDWs, excuteDeviceInfo.TXWs })
                {
                    // Only open sockets are closed. CloseAsync does not wait, and every reference
                    // is cleared below whether or not it was closed.
                    if (ws != null && ws.ReadyState == WebSocketSharp.WebSocketState.Open)
                    {
                        ws.CloseAsync();
                    }
                }
                excuteDeviceInfo.ALYWs = excuteDeviceInfo.MicALYWs = excuteDeviceInfo.XFWs = excuteDeviceInfo.BDWs = excuteDeviceInfo.TXWs = null;
                excuteDeviceInfo.rightChannelXFTXNlsCommonModel = null;
                excuteDeviceInfo.rightChannelYTNlsCommonModel = null;
                excuteDeviceInfo.rightChannelDiyNlsCommonModel = null;
                excuteDeviceInfo.CurrActionName = string.Empty;
                excuteDeviceInfo.MainActionName = string.Empty;
                excuteDeviceInfo.AIMainActionName = string.Empty;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 按名称播放话术动作的音频。之后：isGoTo按动作的GoTo跳转，否则isTimeOutCheck重新开始该动作的超时等待。
        /// 调用处的 isWait、isHangup、isTransfer 都是 false
        /// </summary>
        private static void PlaySpeechRegcognActionAudio(DeviceInfo excuteDeviceInfo, string actionName, bool isWait, bool isTimeOutCheck, bool isHangup, bool isTransfer, bool isGoTo)
        {
            try
            {
                SpeechRegcognAction actionModel = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == actionName);
                if (actionModel == null)
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 没有找到话术动作[{actionName}]");
                    return;
                }
                // Runs only after the action has been found. For an unknown name the previous
                // action's timeout keeps running.
                StopTimeOutCheck(excuteDeviceInfo);
                excuteDeviceInfo.CurrActionName = actionModel.name;
                int duration = 0;
                if (!string.IsNullOrWhiteSpace(actionModel.audiofile))
                {
                    string file = string.Format("{0}\\{1}", "SpeechRecognAction" + excuteDeviceInfo.AIUseIndex, actionModel.audiofile);
                    // Audio still playing outward is stopped first so the two clips do not
                    // overlap.
                    OutCallAudioStop(excuteDeviceInfo);
                    CommonExcute.PlayAudioByDeviceInfo(excuteDeviceInfo, file, ref duration);
                    if (!string.IsNullOrWhiteSpace(actionModel.audiototext))
                    {
                        // Added to the dialogue text only when the action has text. The answer
                        // list below gets an entry either way, and a null list is skipped.
                        excuteDeviceInfo.AIDialogResult += string.Format("AI     ({0})：\r\n\t{1}\r\n", DateTime.Now.ToString("HH:mm:ss"), actionModel.audiototext);
                    }
                    excuteDeviceInfo.AIAnswerInfoList?.Add(new AIAnswerInfoModel() { content = actionModel.audiototext, audiofile = actionModel.audiofile, starttime = DateTime.Now.ToString("HH:mm:ss"), type = "1" });
                }
                // Blocks the calling thread for the clip's duration. Without an audio file the
                // duration stays 0 and there is no wait.
                System.Threading.Thread.Sleep(duration);
                //播放期间流程已切换则不再处理
                if (excuteDeviceInfo.CurrActionName != actionModel.name)
                {
                    return;
                }
                // GoTo takes precedence. With isGoTo set but an empty GoTo, the timeout check is
                // started instead when isTimeOutCheck is true.
                if (isGoTo && !string.IsNullOrWhiteSpace(actionModel.GoTo))
                {
                    GotoAction(excuteDeviceInfo, actionModel);
                }
                else if (isTimeOutCheck)
                {
                    StartTimeOutCheck(excuteDeviceInfo, actionModel.name);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
