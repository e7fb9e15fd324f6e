/*
 * Builds and emails a problem report from a WPF dialog, running the work on a background task. The
 * user's description, contact details and chosen attachments come in through bound properties and
 * three commands. Send gathers PC facts, app settings and device data over the SDK, always taking
 * RealTimeState.SDKLock for each device call. It writes these into text files and zips them with
 * trace logs and the user's files under the EmalFile folder. It then mails the zip, offering a
 * retry on failure, deletes the temporary files, and on success resets the attachments and closes
 * the dialog.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ionic.Zip;
using Microsoft.Win32;
using NAudio.Wave;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// View model behind the problem report dialog. The dialog sets Form; the description, contact
    /// and file list are filled through bindings and SelectFiles before CommandSend is run.
    /// </summary>
    public class SendProblemViewModel : ViewModelBase
    {
        /// <summary>
        /// Dialog that owns this view model. When it is null, Send shows no message boxes, makes a
        /// single send attempt and closes nothing.
        /// </summary>
        public SendProblem Form;
        /// <summary>
        /// Full paths of the files the user attached. Send adds these paths to the zip.
        /// </summary>
        public List<string> UserFileList;
        /// <summary>
        /// File names without folders, kept in step with UserFileList and used only to build the
        /// FilesName text.
        /// </summary>
        public List<string> UserFileNameList;
        /// <summary>
        /// The send command calls Send(true) with empty overrides, so the report uses the bound
        /// Content and ContactType and queries the device over AT commands.
        /// </summary>
        public SendProblemViewModel()
        {
            CommandSend = new RelayCommand(() => { Send(true); });
            CommandSelectFiles = new RelayCommand(SelectFiles);
            CommandCleanFiles = new RelayCommand(CleanFiles);
            UserFileList = new List<string>();
            UserFileNameList = new List<string>();
        }
        public ICommand CommandSend { get; set; }
        public ICommand CommandSelectFiles { get; set; }
        public ICommand CommandCleanFiles { get; set; }
        /// <summary>
        /// Clears the attachments by giving both lists new instances and blanking the visible text.
        /// Send calls it after a successful send.
        /// </summary>
        private void CleanFiles()
        {
            UserFileList = new List<string>();
            UserFileNameList = new List<string>();
            FilesName = string.Empty;
        }
        /// <summary>
        /// Opens a multi-select file picker and appends the picks to the lists already held, so
        /// picking twice adds to the earlier selection. Errors are logged and not shown to the
        /// user.
        /// </summary>
        private void SelectFiles()
        {
            try
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = "All|*.*";
                dialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                dialog.Multiselect = true;
                // A cancelled or closed dialog returns false or null, which GetValueOrDefault
                // treats as false, so nothing is added.
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    foreach (var item in dialog.FileNames)
                    {
                        UserFileList.Add(item);
                    }
                    foreach (var item in dialog.SafeFileNames)
                    {
                        UserFileNameList.Add(item);
                    }
                    // Shows every attached name so far, joined by semicolons, for example
                    // "a.log;b.png".
                    FilesName = string.Join(";", UserFileNameList);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        string contactType;
        public string ContactType
        {
            get
            {
               return contactType;
            }
            set { contactType = value;RaisePropertyChanged("ContactType");}
        }
        bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set { isBusy = value;RaisePropertyChanged("IsBusy");}
        }
        string busyConetnt;
        public string BusyContent
        {
            get
            {
                return busyConetnt;
            }
            set { busyConetnt = value;RaisePropertyChanged("BusyContent");}
        }
        string content;
        public string Content
        {
            get
            {
               return content;
            }
            set { content = value;RaisePropertyChanged("Content");}
        }
        /// <summary>
        /// Runs the whole report on a thread-pool task and returns at once. isAT controls the busy
        /// overlay and the AT queries. Non-blank lxfs and ms replace ContactType and Content in the
        /// mail body. IsBusy is cleared in the finally block on every exit, including a call with
        /// isAT false.
        /// </summary>
        public void Send(bool isAT = true, string lxfs = "", string ms = "")
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only a call with isAT true turns on the busy overlay here. BusyContent is
                    // still set later on every send attempt.
                    if (isAT)
                    {
                        IsBusy = true;
                        BusyContent = CommonExcute.GetStringByName("zhengzaishengchengcuowubaogao");
                    }
                    // The machine code is computed once and cached in Global. It is the CPU code
                    // followed directly by the disk code, with no separator.
                    if (string.IsNullOrWhiteSpace(Global.PCCode))
                    {
                        Global.PCCode = CommonExcute.GetCpuCode() + CommonExcute.GetDiskCode();
                    }
                    // Full path of the zip: the EmalFile folder under the working directory, then
                    // a localized prefix and a timestamp to the second. Two sends within the same
                    // second would get the same name.
                    var savePath = $"{Environment.CurrentDirectory}\\{ "EmalFile"}\\{CommonExcute.GetStringByName("cuowubaogao") + DateTime.Now.ToString("yyyyMMddHHmmss")}";


                    //AT指令
                    var xmls = new List<string>();
                    xmls.Add("ati"); //系统信息： 模块厂商，模块、软件和硬件版本
                    xmls.Add("at+cops?"); //供应商 联通3G  / 中国联通
                    xmls.Add("at+csq"); //信号质量
                    xmls.Add("at+creg?"); //查询网络注册状态
                    xmls.Add("at+clcc"); //查询是否在通话中
                    xmls.Add("at+cpin?"); //查询SIM卡状态
                    xmls.Add("at+cpms?"); //SIM总容量 / 使用容量
                    // The AT queries run only when a device is connected and isAT is true.
                    if (Global.IsDeviceConnected)
                    {
                        if (isAT)
                        {

                            foreach (var item in xmls)
                            {
                                // The lock is taken once per command, so other SDK users can slip
                                // in between the queries. Each reply is written only to the
                                // application log and not to the report.
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},{item})");
                                    IntPtr temp = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, item);
                                    // The native string is copied to a managed string first and
                                    // then released through the SDK's Free. Reading str after Free
                                    // would use released memory.
                                    var str = Marshal.PtrToStringAnsi(temp);
                                    SmartPhoneBoxSDK.Free(temp);
                                    CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{str}]");
                                }
                            }

                        }
                    }
                    //相关日志
                    var logSaveList = new List<string>();
                    // Picks trace and AI log files from the working directory by a
                    // case-insensitive substring match on the file name. The names stay relative,
                    // so the zip step resolves them against the current directory.
                    var logPath = new DirectoryInfo(Environment.CurrentDirectory);
                    foreach (FileInfo file in logPath.GetFiles())
                    {
                        if (file.Name.ToLower().Contains("dll_trace")|| file.Name.ToLower().Contains("ailog"))
                        {
                            logSaveList.Add(file.Name);
                        }
                    }
                    // Every file in the logs subfolder is added. GetFiles throws if that folder is
                    // missing, and the outer catch then ends the send with no mail.
                    var dllLogPath = new DirectoryInfo(Environment.CurrentDirectory + "\\logs");
                    foreach (FileInfo file in dllLogPath.GetFiles())
                    {
                        logSaveList.Add("logs\\" + file.Name);
                    } 
                    // 采集内容
                    //操作系统
                    var systemVersion = CommonExcute.GetWindowsVersion();
                    //系统类型
                    var systemType = CommonExcute.GetSystemType();
                    //物理内存
                    var phisicalMemory = CommonExcute.GetPhisicalMemory();
                    //输入声卡
                    var inputSoundCard = new List<string>();
                    //输出声卡
                    List<string> outputSoundCard = new List<string>();
                    // Collects the product name of each NAudio input device and then of each
                    // output device. Each list is later written one name per line.
                    for (int i = 0; i < WaveIn.DeviceCount; i++)
                    {
                        var iw = WaveIn.GetCapabilities(i);
                        inputSoundCard.Add(iw.ProductName);
                    }
                    for (int i = 0; i < WaveOut.DeviceCount; i++)
                    {
                        var ow = WaveOut.GetCapabilities(i);
                        outputSoundCard.Add(ow.ProductName);
                    }
                    // 设备信息
                    ProductInfo productInfo = new ProductInfo();
                    IntPtr producInfoIntPtr = IntPtr.Zero;
                    bool result = false;
                    if (Global.IsDeviceConnected)
                    {
                        // Tries up to five times to read the product info, sleeping one second
                        // after each failure outside the lock, so a device that never answers adds
                        // about five seconds.
                        for (int i = 0; i < 5; i++)
                        {
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"Send GetProductInfos_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                result = SmartPhoneBoxSDK.GetProductInfos_Multi(Global.DeviceInfo.deviceName, ref producInfoIntPtr);
                                CommonExcute.WriteLog("Return GetProductInfos_Multi " + result);
                            }

                            if (result)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }

                    }
                    // If every try failed or no device is connected, productInfo keeps its default
                    // fields and the report shows blank model, version and serial values.
                    if (result)
                    {
                        productInfo = (ProductInfo)Marshal.PtrToStructure(producInfoIntPtr, typeof(ProductInfo));
                    }
                    var softwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    //软件类型
                    var softwareToString = Global.ProgramType == PType.Local ? "单机版" : "网络版";
                    var fuzhu = new StringBuilder();
                    fuzhu.AppendLine($"系统版本：{systemVersion}");
                    fuzhu.AppendLine($"系统类型： {systemType}");
                    fuzhu.AppendLine($"系统内存： {phisicalMemory}");
                    fuzhu.AppendLine($"系统时间： {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
                    fuzhu.AppendLine($"IP： {Global.PublicNetworkIP}");
                    fuzhu.AppendLine($"输入声卡： \r\n{string.Join("\r\n", inputSoundCard)}");
                    fuzhu.AppendLine($"输出声卡： \r\n{string.Join("\r\n", outputSoundCard)}");
                    fuzhu.AppendLine($"软件版本： {softwareVersion}");
                    fuzhu.AppendLine($"软件类型： {softwareToString}");
                    fuzhu.AppendLine($"设备型号： {productInfo.model_name}");
                    fuzhu.AppendLine($"固件版本： {productInfo.sw_version}");
                    fuzhu.AppendLine($"硬件版本号： {productInfo.hw_version}");
                    fuzhu.AppendLine($"序列号： {productInfo.serial_num}");
                    fuzhu.AppendLine($"机器码： {Global.PCCode}");
                    // A non-blank ms argument wins over the bound Content, and a non-blank lxfs
                    // wins over ContactType in the next line. Whitespace-only arguments fall back
                    // to the properties.
                    fuzhu.AppendLine($"错误描述：\r\n{(string.IsNullOrWhiteSpace(ms)?Content:ms)}");
                    fuzhu.AppendLine($"联系方式：  {(string.IsNullOrWhiteSpace(lxfs) ? ContactType : lxfs)}");
                    //设置
                    var setting = new StringBuilder();
                    // The settings text lists the saved configuration. Nullable switches are shown
                    // as off when they have no value, since GetValueOrDefault returns false.
                    var sysConfig = Config.GetConfigSet();
                    setting.AppendLine($"设备连接状态：{(Global.IsDeviceConnected ? "已连接" : "未连接")}");
                    setting.AppendLine($"WebSocket参数");
                    setting.AppendLine($"\t服务开关：{(sysConfig.WebSocketEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\tIP地址：{sysConfig.IP}");
                    setting.AppendLine($"\t端口：{sysConfig.Point}");
                    setting.AppendLine($"系统");
                    setting.AppendLine($"\t版本：{(Global.ProgramType == PType.Local ? "单机版" : "网络版")} {Global.SoftwareVersion}");
                    setting.AppendLine($"\t语言：{(Global.Language == LanguageType.CN ? "中文" : "英文")}");
                    setting.AppendLine($"声卡");
                    setting.AppendLine($"\tUsetSB扬声器(空闲)：{sysConfig.USBSpeaker}");
                    setting.AppendLine($"\tUsetSB扬声器(通话中)：{sysConfig.USBSpeakerTalking}");
                    setting.AppendLine($"\tUsetSB麦克风：{sysConfig.USBMicrophone}");
                    setting.AppendLine($"SIM");
                    setting.AppendLine($"\t拨打时长限制：{(sysConfig.SIMCallMinuteEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t通话分钟数：{sysConfig.SIMCallMinuteMax}");
                    setting.AppendLine($"\t\t月结日：{sysConfig.SIMCallMinuteDate}");
                    setting.AppendLine($"\t拨打次数限制：{(sysConfig.SIMCallCountEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t包含未接通：{(sysConfig.SIMCallCountContainUnConnection.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t通话次数：{sysConfig.SIMCallCountMax}");
                    setting.AppendLine($"\t\t周期：{sysConfig.SIMCallCountHour}");
                    setting.AppendLine($"功能");
                    setting.AppendLine($"\t来电弹屏：{(sysConfig.InCallNoticeEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t去电弹屏：{(sysConfig.OutCallNoticeEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t来电录音：{(sysConfig.InCallRecord.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t去电录音：{(sysConfig.OutCallRecord.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t自动接听：{(sysConfig.IsInCallAutoAnswer.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t来电铃声：{(sysConfig.IsInCallAudioEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t文件：{sysConfig.InCallAudioFile}");
                    setting.AppendLine($"\t\t声卡：{sysConfig.InCallAudioDevice}");
                    setting.AppendLine($"\t人工铃声：{(sysConfig.IsArtificialRingEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t文件：{sysConfig.ArtificialRingFile}");
                    setting.AppendLine($"\t去电放音：{(sysConfig.IsOutCallAudioEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t文件：{sysConfig.OutCallAudioFile}");
                    setting.AppendLine($"\t来电放音：{(sysConfig.IsInCallPlayEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t文件：{sysConfig.InCallPlayFile}");
                    setting.AppendLine($"\t转接人工：{(sysConfig.IsTransferEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t文件：{sysConfig.TransferAudioFile}");
                    setting.AppendLine($"\t\t按键：{sysConfig.TransferKey}");
                    setting.AppendLine($"\t等待转接时间：{sysConfig.TransferWait}");
                    setting.AppendLine($"\t按键挂机：{(sysConfig.IsHangUpDTMFEnable.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t按键：{sysConfig.HangUpDTMF}");
                    setting.AppendLine($"\t\t文件：{sysConfig.HangupPlayFile}");
                    setting.AppendLine($"\t监听：{(sysConfig.IsMonitor.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t短信失败次数：{sysConfig.SMSErrorCount}");
                    setting.AppendLine($"\t拨号前缀：{sysConfig.SMSCodeReplaceFrom}");
                    setting.AppendLine($"\t国家代码：{sysConfig.SMSCodeReplaceTo}");
                    // Only the exact string "0" selects the first format label. Any other value,
                    // including null, selects the second.
                    setting.AppendLine($"\t短信格式：{(sysConfig.SendSMSType=="0"?"国内标准":"国际标准")}");
                    setting.AppendLine($"\t挂机短信");
                    setting.AppendLine($"\t\t接通前：{(sysConfig.HangUpSMSFront.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t接通后：{(sysConfig.HangUpSMSLast.GetValueOrDefault() ? "打开" : "关闭")}");
                    setting.AppendLine($"\t\t内容：{sysConfig.HangUpSMSContent}");
                    //设备常规设置
                    if (Global.IsDeviceConnected)
                    {
                        // Reads device settings only while a device is connected. Each call is
                        // made under its own lock, and each returned struct is copied out before
                        // its pointer is released.
                        setting.AppendLine($"常规设置");
                        IntPtr struct_ptr = IntPtr.Zero;
                        bool succ = false;
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog($"Send GetBasicSettings_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            succ = SmartPhoneBoxSDK.GetBasicSettings_Multi(Global.DeviceInfo.deviceName, ref struct_ptr);
                            CommonExcute.WriteLog($"Return GetBasicSettings_Multi " + succ);
                        }
                        // When the basic settings call fails, the call-forward query is skipped
                        // and a failure line is written instead.
                        if (succ)
                        {
                            BasicSettings barObj = (BasicSettings)Marshal.PtrToStructure(struct_ptr, typeof(BasicSettings));
                            SmartPhoneBoxSDK.Free(struct_ptr);
                            // Only the first element of the volume and gain arrays goes into the
                            // report.
                            setting.AppendLine($"\t本地听到音量：{barObj.mobile_module_volume[0]}");
                            setting.AppendLine($"\t对方听到音量：{barObj.mobile_module_gain[0]}");
                            setting.AppendLine($"\tIVR输出音量：{barObj.ivr_volume}");
                            setting.AppendLine($"\t号码间隔时间：{barObj.dial_in_delay_time_cfg}");
                            setting.AppendLine($"\t号码等待时间：{barObj.calling_waiting_time_cfg}");
                            setting.AppendLine($"\tIVR播放时长：{barObj.talking_ivr_service_timeout_cfg}");
                            setting.AppendLine($"\t播放IVR延迟：{barObj.talking_ivr_delay_time_cfg}");
                            setting.AppendLine($"\t最大通话分钟数：{barObj.sim_max_service_time}");
                            setting.AppendLine($"\t添加IP前缀：{barObj.add_ip}");
                            IntPtr str_ptr = IntPtr.Zero;
                            //呼叫转移
                            bool result1 = false;
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"Send GetCallForward_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                result1 = SmartPhoneBoxSDK.GetCallForward_Multi(Global.DeviceInfo.deviceName, ref str_ptr);
                                CommonExcute.WriteLog($"Return GetCallForward_Multi " + result1);
                            }
                            // The call-forward switch counts as on only when enable equals 1. Any
                            // other value is shown as off.
                            if (result1)
                            {
                                CallForward callforward = (CallForward)Marshal.PtrToStructure(str_ptr, typeof(CallForward));
                                SmartPhoneBoxSDK.Free(str_ptr);
                                setting.AppendLine($"\t呼叫转移：{(callforward.enable == 1 ? "打开" : "关闭")}");
                                setting.AppendLine($"\t\t号码：{callforward.number}");
                            }
                            else
                            {
                                setting.AppendLine($"\tGetCallForward_Multi 失败");
                            }
                        }
                        else
                        {
                            setting.AppendLine($"\tGetBasicSettings_Multi 失败");
                        }
                        // The switch status query runs whether or not the basic settings call
                        // succeeded. On failure no section and no failure line is written.
                        IntPtr switch_ptr = IntPtr.Zero;
                        bool result2 = false;
                        //声音设置
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog($"Send GetSwitchStatus_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            // Like the other device calls, this one is made under SDKLock.
                            result2 = SmartPhoneBoxSDK.GetSwitchStatus_Multi(Global.DeviceInfo.deviceName, ref switch_ptr);
                            CommonExcute.WriteLog($"Return GetSwitchStatus_Multi " + result2);
                        }
                        if (result2)
                        {
                            setting.AppendLine($"声音开关");
                            SwitchStatus swichObj = (SwitchStatus)Marshal.PtrToStructure(switch_ptr, typeof(SwitchStatus));
                            SmartPhoneBoxSDK.Free(switch_ptr);
                            setting.AppendLine($"\tUSB声卡->USB录音：{(swichObj.USBAudio_To_USBRecord == 1 ? "打开" : "关闭")}");
                            setting.AppendLine($"\tUSB声卡->本地耳机：{(swichObj.USBAudio_To_Headset == 1 ? "打开" : "关闭")}");
                            setting.AppendLine($"\t远端手机->本地耳机：{(swichObj.Channel_To_Headset == 1 ? "打开" : "关闭")}");
                            setting.AppendLine($"\t本地耳机->远端手机：{(swichObj.Headset_to_Channel == 1 ? "打开" : "关闭")}");
                            setting.AppendLine($"\t本地耳机->USB录音：{(swichObj.Headset_To_USBRecord == 1 ? "打开" : "关闭")}");
                            setting.AppendLine($"\t通讯模式升级：{(swichObj.MobileModule_Upgrade_enable == 1 ? "打开" : "关闭")}");
                        }
                    }
                    // Setting.txt sits in the working directory. A failed delete is ignored, and
                    // FileMode.Create then truncates the file anyway. If the file is locked, that
                    // Create throws and the outer catch stops the send.
                    if (File.Exists("Setting.txt"))
                    {
                        try
                        {
                            File.Delete("Setting.txt");
                        }
                        catch
                        {
                        }
                    }
                    using (FileStream fs = new FileStream("Setting.txt", FileMode.Create))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(setting.ToString());
                    }
                    //将设置数据写进文件
                    //日志
                    logSaveList.Add("Setting.txt");
                    // Each Windows event log entry is wrapped in <log> and </log> lines so entries
                    // stay apart in WindowsLog.txt. That file is replaced the same way as
                    // Setting.txt.
                    List<string> list = CommonExcute.GetWindowsLog();
                    var windowsLogStr = new StringBuilder();
                    foreach (var item in list)
                    {
                        windowsLogStr.AppendLine($"<log>\r\n{item}\r\n</log>");
                    }
                    if (File.Exists("WindowsLog.txt"))
                    {
                        try
                        {
                            File.Delete("WindowsLog.txt");
                        }
                        catch
                        {
                        }
                    }
                    using (FileStream fs = new FileStream("WindowsLog.txt", FileMode.Create))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(windowsLogStr.ToString());
                    }
                    //将系统日志写进文本文件
                    logSaveList.Add("WindowsLog.txt");
                    //上传文件
                    if (UserFileList != null && UserFileList.Count > 0)
                    {
                        // The user's files are added after the log files, so when names clash
                        // during the de-duplication below, the log file is the one that stays.
                        foreach (var item in UserFileList)
                        {
                            logSaveList.Add(item);
                        }
                    }
                    // Keeps the first path for each file name, ignoring case. Every entry goes
                    // into the same folder in the zip, so two paths ending in the same name would
                    // clash there. For example, logs\\a.txt and C:\\x\\A.TXT keep only
                    // logs\\a.txt.
                    logSaveList = logSaveList.GroupBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
                    using (ZipFile zip = new ZipFile())
                    {
                        // Every file goes into a single folder in the zip, named by a
                        // second-resolution timestamp. Any folders in the relative log paths are
                        // not kept inside the zip.
                        string folderString = DateTime.Now.ToString("yyyyMMddHHmmss");
                        foreach (var item in logSaveList)
                        {
                            zip.AddFile(item, folderString);
                        }
                        zip.Save(savePath);
                    }
                    //发送邮件
                    var sendResult = false;
                    // Starts as false and, with no Form to ask the user, stays false, so a failed
                    // send is tried only once.
                    var isContinue = false;
                    do
                    {
                        // Each attempt sends the whole text report as the mail body and the zip as
                        // the attachment.
                        BusyContent = CommonExcute.GetStringByName("zhengzaifasong");
                        sendResult = CommonExcute.SendEmal("呼叫中心问题反馈", fuzhu.ToString(), savePath);
                        if (sendResult)
                        {
                            // The success message is shown through the UI dispatcher because this
                            // code runs on a worker thread. Invoke blocks until the user closes
                            // the box.
                            if (Form != null)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("fasongchenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, default(WpfUIKit.Controls.MessageType), null, 0);
                                }));
                            }
                            break;
                        }
                        else
                        {
                            // Reset before asking, so a dialog that is never shown leaves the loop
                            // ending. Because Dispatcher.Invoke is synchronous, the answer is set
                            // before the while test reads it.
                            isContinue = false;
                            if (Form != null)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Only a Yes answer repeats the loop and rebuilds no files:
                                    // the same zip and body are sent again.
                                    if (WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("fasongshibaishifouchongxinfasong"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.YesNo, default(WpfUIKit.Controls.MessageType), null, 0) == MessageBoxResult.Yes)
                                    {
                                        isContinue = true;
                                    }
                                    else
                                    {
                                        isContinue = false;
                                    }
                                }));
                            }
                        }
                    } while (isContinue);
                    //清理临时文件
                    Task.Factory.StartNew(() =>
                    {
                        // Runs on another task and deletes every file in EmalFile, including this
                        // zip, whether or not the mail went out. The path is relative to the
                        // working directory, the same base used for savePath. Files that cannot be
                        // deleted are skipped.
                        var dirs = new DirectoryInfo("EmalFile");
                        foreach (var item in dirs.GetFiles())
                        {
                            try
                            {
                                item.Delete();
                            }
                            catch { }

                        }
                    });
                    //清理状态
                    if (sendResult)
                    {
                        // On success only, the attachments are cleared and the dialog is closed on
                        // the UI thread. After a failure the user's files and text stay in place
                        // for another try.
                        CleanFiles();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Form?.Close();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while collecting, zipping or sending ends here and is logged.
                    // The user sees no message.
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Turns the busy overlay off after success, failure or exception.
                    IsBusy = false;
                }
            });
        }

        string filesName;
        /// <summary>
        /// Semicolon-separated names of the attached files, shown in the dialog. SelectFiles sets
        /// it and CleanFiles empties it.
        /// </summary>
        public string FilesName
        {
            get
            {
               return filesName;
            }
            set { filesName = value;RaisePropertyChanged("FilesName");}
        }
    }
}
