/*
 * Holds the static state of the selected phone-box device and derives UI-facing values from it:
 * connection flags, device-family visibility, SIM signal icons and the per-channel module status
 * of multi-channel units. Setters store a backing field, then call NotifyStaticPropertyChanged for
 * the property and for derived properties that read it, so bindings refresh together. Selecting a
 * device through DeviceInfo fans out to call-state lookups, an update check and, once per device,
 * a background SDK call that sets number hiding. Slow work such as AT-command probing of operator
 * and scan mode, unread SMS counting and LAN recording uploads runs on Task.Factory.StartNew
 * threads, and every SDK call here is made inside lock (RealTimeState.SDKLock).
 */
using Newtonsoft.Json;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 全局应用程序类
    /// </summary>
    public partial class Global
    {
        /// <summary>
        /// 其他WebSocket连接成功之后是否替换地址栏
        /// </summary>
        public static bool OtherWebsocketDeviceEnable
        {
            get
            {
                // True when the selected device's type appears in OtherWebsocketList.
                return OtherWebsocketList.Any(t => t == DeviceInfo?.deviceType);
            }
        }

        /// <summary>
        /// 当前选中设备
        /// </summary>
        public static DeviceInfo DeviceInfo
        {
            get
            {
                return deviceInfo;

            }
            set
            {
                try
                {
                    // While IsAutoUpdateing is set, the setter only swaps the object and refreshes
                    // DeviceInfo and IsDeviceConnected. CCID, call-minute counts, call-state
                    // lookups, the update check and the number-hiding setup below are all skipped.
                    if (IsAutoUpdateing)
                    {
                        deviceInfo = value;
                        NotifyStaticPropertyChanged(nameof(DeviceInfo));
                        NotifyStaticPropertyChanged(nameof(IsDeviceConnected));
                        return;
                    }
                    // CCID and InitSIMCallMinuteCount run before deviceInfo is replaced. During
                    // that call the backing field still holds the previous device, while CCID
                    // already belongs to the new one, or is null when value is null.
                    CCID = value?.CCID;
                    InitSIMCallMinuteCount();
                    deviceInfo = value;
                    NotifyStaticPropertyChanged(nameof(DeviceInfo));
                    NotifyStaticPropertyChanged(nameof(IsDeviceConnected));
                    NotifyStaticPropertyChanged(nameof(OtherWebsocketDeviceEnable));
                    // OnTimerTick is invoked directly with a null sender and null args, so the
                    // periodic work runs at once for the new selection instead of waiting for the
                    // next tick.
                    OnTimerTick(null, null);
                    if (value != null)
                    {
                        NotifyStaticPropertyChanged(nameof(DeviceIsCBVisiblity));
                        NotifyStaticPropertyChanged(nameof(DeviceIsBTVisiblity));
                        NotifyStaticPropertyChanged(nameof(DeviceIsCB));

                        // The navigation check runs on a pool thread. It reads NevigateItems at
                        // App.SelectedPage and calls DeviceManageVM.OnNavigatedTo only when that
                        // item's caption is NevigateType.DeviceManageCN or DeviceManageEN.
                        Task.Factory.StartNew(() =>
                        {
                            //如果左侧是设备管理页面，则更新当前显示数据
                            if (App.main.mainModel.NevigateItems.Count > 0)
                            {
                                var caption = App.main.mainModel.NevigateItems[App.SelectedPage].Caption;
                                if (caption == NevigateType.DeviceManageCN || caption == NevigateType.DeviceManageEN)
                                {
                                    ViewModelLocator.DeviceManageVM.OnNavigatedTo();//初始化设备信息和配置信息
                                }
                            }
                        });
                        //重新检查自动升级
                        DeviceManageViewModel.GetDeviceManageViewModel().AutoCheckUpdate();
                        //设置SIM名称
                        SIMServiceName = value.SIMServiceName;
                    }
                    //当前通话列表更改
                    if (value != null && DeviceCallStateList != null)
                    {
                        // Both lookups match on deviceName. When no entry matches, FirstOrDefault
                        // sets the state to null rather than keeping the previous device's entry.
                        // When value is null neither lookup runs, so the old states remain.
                        DeviceCallStateInfo = DeviceCallStateList.FirstOrDefault(t => t.deviceInfo.deviceName == value.deviceName);
                    }
                    //当前通话列表更改
                    if (value != null && AutoCallList != null)
                    {
                        AutoCallStateInfo = AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == value.deviceName);
                    }
                    // Number-hiding setup runs once per device object, because this block sets
                    // IsInitHideNumber to true. For a null value, value?.IsInitHideNumber == false
                    // evaluates to false, so a cleared selection takes the else branch and only
                    // VoiceShow is notified.
                    if (!string.IsNullOrWhiteSpace(value?.deviceName) && value?.IsInitHideNumber == false)
                    {
                        // Everything in this task runs off the caller's thread. Exceptions thrown
                        // here are captured by the task and never reach the setter's catch block.
                        Task.Factory.StartNew(() =>
                        {
                            NotifyStaticPropertyChanged(nameof(VoiceShow));
                            // PhoneBox devices skip the SDK call and never get IsInitHideNumber
                            // set, so they enter this block again on every selection.
                            if (value.deviceType != DeviceType.PhoneBox)
                            {
                                //初始化后不允许发话和通话功能
                                Task.Factory.StartNew(() =>
                                {
                                    // Both flags default to 0 and are raised to 1 only for a user
                                    // who is neither IsAdmin nor IsLookHideNumber. For example, a
                                    // non-admin without look permission sends 1/1, while an admin
                                    // sends 0/0.
                                    CallSettings settings = new CallSettings();
                                    settings.hid_incoming_number_enable = 0;
                                    settings.hid_outgoing_number_enable = 0;

                                    if (!IsAdmin && !IsLookHideNumber)
                                    {
                                        settings.hid_incoming_number_enable = 1;
                                        settings.hid_outgoing_number_enable = 1;
                                    }
                                    var SetCallSettings_MultiResult = false;

                                    // The SDK is entered only under RealTimeState.SDKLock, which
                                    // the AT-command code in InitOperatorInfo also takes, so a
                                    // settings write and an AT query never run on the SDK at the
                                    // same time.
                                    lock (RealTimeState.SDKLock)
                                    {
                                        CommonExcute.WriteLog($"Send SetCallSettings_Multi({value.deviceName},{CommonExcute.ObjectToString(settings)})");
                                        SetCallSettings_MultiResult = SmartPhoneBoxSDK.SetCallSettings_Multi(value.deviceName, settings);
                                        CommonExcute.WriteLog($"Return SetCallSettings_Multi {SetCallSettings_MultiResult.ToString()}");
                                    }
                                });
                                //更新当前对象的初始化状态
                                value.IsInitHideNumber = true;
                            }

                            // IsInitHideNumber is set as soon as the SDK task is queued, not when
                            // that task completes. If the selection has moved to another device
                            // meanwhile, the flag is copied onto the matching DeviceList entry
                            // instead of replacing the current selection.
                            if (value.deviceName == deviceInfo?.deviceName)
                            {
                                // Assigns the backing field directly, bypassing the setter, so
                                // none of the notifications or side effects above run again.
                                deviceInfo = value;
                            }
                            else
                            {
                                var deviceinfo = DeviceList.FirstOrDefault(t => t.deviceName == value.deviceName);
                                if (deviceinfo != null)
                                {
                                    deviceinfo.IsInitHideNumber = value.IsInitHideNumber;
                                }
                            }
                        });
                    }
                    else
                    {
                        NotifyStaticPropertyChanged(nameof(VoiceShow));
                    }

                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// ADB反馈主动升级状态
        /// </summary>
        public static List<string> PidVidList
        {
            get
            {
                return pidVidList;

            }
            set
            {
                // Replacing the list refreshes the two values derived from it, IsCompulsoryUpdate
                // and DevicePIDVID.
                pidVidList = value;
                NotifyStaticPropertyChanged(nameof(PidVidList));
                NotifyStaticPropertyChanged(nameof(IsCompulsoryUpdate));
                NotifyStaticPropertyChanged(nameof(DevicePIDVID));
            }
        }

        /// <summary>
        /// 插入的设备是否为已安装过的设备
        /// </summary>
        public static string DevicePIDVID
        {
            get
            {
                // Returns the first entry that contains both 028B and 28E9, or 0416 together with
                // 3F00 or 5020. Matching is a case-sensitive substring test, and a null list
                // yields null.
                return PidVidList?.FirstOrDefault(t => (t.Contains("028B") && t.Contains("28E9")) || (t.Contains("0416") && (t.Contains("3F00") || t.Contains("5020"))));
            }
        }

        /// <summary>
        /// 是否设备在升级中且驱动未安装
        /// </summary>
        public static Visibility IsCompulsoryUpdate
        {
            get
            {
                // Count over a null list gives null, and null > 0 is false, so a missing list
                // returns Collapsed.
                if (PidVidList?.Count(t => t.Contains("0416") && t.Contains("3F00")) > 0)//USB升级3F00
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        #region Sim电量

        /// <summary>
        /// 信号显示值
        /// </summary>
        public static int Sim1SignalDisplayValue
        {
            get
            {
                // Raw values 1 to 31 are scaled to a percentage using integer division. For
                // example, 16 * 100 / 31 = 51 and 31 gives 100. A value of 0 or anything above 31,
                // such as 99 or 255, shows 0.
                if (Sim1GignalValue > 0 && Sim1GignalValue <= 31)
                {
                    return Sim1GignalValue * 100 / 31;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 信号显示值
        /// </summary>
        public static int Sim2SignalDisplayValue
        {
            get
            {
                // Uses the same 1-to-31 percentage scaling as Sim1SignalDisplayValue.
                if (Sim2GignalValue > 0 && Sim2GignalValue <= 31)
                {
                    return Sim2GignalValue * 100 / 31;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Sim1电量
        /// </summary>
        public static byte Sim1GignalValue
        {
            get
            {
                return sim1GignalValue;

            }
            set
            {
                // Setting the raw value refreshes its percentage and Sim1Image; Sim1Image is
                // rebuilt from the value on every read.
                sim1GignalValue = value;
                NotifyStaticPropertyChanged(nameof(Sim1GignalValue));
                NotifyStaticPropertyChanged(nameof(Sim1SignalDisplayValue));
                NotifyStaticPropertyChanged(nameof(Sim1Image));
            }
        }

        /// <summary>
        /// Sim2电量
        /// </summary>
        public static byte Sim2GignalValue
        {
            get
            {
                return sim2GignalValue;
            }
            set
            {
                sim2GignalValue = value;
                NotifyStaticPropertyChanged(nameof(Sim2GignalValue));
                NotifyStaticPropertyChanged(nameof(Sim2SignalDisplayValue));
            }
        }

        /// <summary>
        /// Sim1电量图片
        /// </summary>
        public static BitmapImage Sim1Image
        {
            get
            {
                // A new BitmapImage is built on each read and kept in sim1ImageTemp. No device is
                // passed, so the no-SIM check uses the selected DeviceInfo.
                sim1ImageTemp = GetImageBySignal(Sim1GignalValue);
                return sim1ImageTemp;
            }
        }

        /// <summary>
        /// Sim2电量图片
        /// </summary>
        public static BitmapImage Sim2Image
        {
            get
            {
                // Same lookup as Sim1Image, but the result is not kept in a field.
                return GetImageBySignal(Sim2GignalValue);
            }
        }


        #endregion

        #region 多语言公共

        /// <summary>
        /// 切换语言
        /// </summary>
        public static LanguageType Language
        {
            get
            {
                return language;

            }
            set
            {
                // Only an actual change updates the visibility flags and calls ChangeLanguage.
                // LoadMenu is then called with App.main and App.SelectedPage, after ChangeLanguage
                // has run.
                if (language != value)
                {//需要更新菜单
                    language = value;
                    NotifyStaticPropertyChanged(nameof(IsChinaHide));
                    NotifyStaticPropertyChanged(nameof(IsChinaShow));
                    NotifyStaticPropertyChanged(nameof(IsChinaUnEnable));
                    NotifyStaticPropertyChanged(nameof(IsChinaEnable));
                    CommonExcute.ChangeLanguage(language);
                    //切换语言同时要按照权限来更改菜单
                    CommonExcute.LoadMenu(App.main, null, App.SelectedPage);
                }
                else
                {
                    language = value;
                }

                // TitleString and Language are notified on every assignment, including one that
                // repeats the current value.
                NotifyStaticPropertyChanged(nameof(TitleString));
                NotifyStaticPropertyChanged(nameof(Language));
            }
        }

        #endregion

        /// <summary>
        /// AI设置对象
        /// </summary>
        public static AISetState AISetStateInfo
        {

            get
            {
                // None of these configuration properties stores a result here. Each read calls the
                // matching Config getter, so bindings see whatever that getter returns at the
                // time.
                return Config.GetAiSetState();

            }
        }
        /// <summary>
        /// 外设对象
        /// </summary>
        public static PeripheralModel PeripheralStateInfo
        {

            get
            {
                return Config.GetPeripheralState();

            }
        }
        /// <summary>
        /// 主配置文件对象
        /// </summary>
        public static LocalConfig ConfigInfo
        {

            get
            {
                return Config.GetConfigSet();

            }
        }
        /// <summary>
        /// 网站配置文件对象
        /// </summary>
        public static WebConfig WebConfigInfo
        {

            get
            {
                return Config.GetWebConfigSet();

            }
        }
        /// <summary>
        /// AI规则对象
        /// </summary>
        public static WebAIConfig WebAIConfigInfo
        {

            get
            {
                return Config.GetWebAIConfigSet();

            }
        }
        /// <summary>
        /// 定时任务对象
        /// </summary>
        public static TimingTaskModel TimingTaskInfo
        {

            get
            {
                return Config.GetTimingTask();

            }
        }

        #region 设备类型列表

        /// <summary>
        /// 是否有板卡机器连接
        /// </summary>
        public static bool IsCBConnected
        {
            get
            {
                // Checks every connected device against both CBList and MergeCBList. DeviceIsCB,
                // by contrast, looks only at CBList and only at the selected device.
                return DeviceList.Any(t => CBList.Any(c => c == t.deviceType) || MergeCBList.Any(p => p == t.deviceType));

            }
        }

        /// <summary>
        /// 是否是板卡
        /// </summary>
        public static bool DeviceIsCB
        {
            get
            {
                // Reads the backing field directly. A non-null but empty deviceName passes this
                // check, whereas IsDeviceConnected requires a name that is not whitespace.
                if (deviceInfo?.deviceName != null)
                {
                    return CBList.Any(t => t == deviceInfo.deviceType);
                }

                return false;

            }
        }

        /// <summary>
        /// 是否是板卡
        /// </summary>
        public static Visibility DeviceIsCBVisiblity
        {
            get
            {
                if (deviceInfo?.deviceName != null)
                {
                    // Visible only when a device is selected and its type is in CBList; with no
                    // selection the result is Collapsed.
                    if (!CBList.Any(t => t == deviceInfo.deviceType))
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;

            }
        }

        /// <summary>
        /// 是否是蓝牙
        /// </summary>
        public static Visibility DeviceIsBTVisiblity
        {
            get
            {
                // Same rule as DeviceIsCBVisiblity, but tested against BTList.
                if (deviceInfo?.deviceName != null)
                {
                    if (!BTList.Any(t => t == deviceInfo.deviceType))
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;

            }
        }

        /// <summary>
        /// 是否连接AS03设备
        /// </summary>
        public static bool IsASConnected
        {
            get
            {
                // Looks at every entry in DeviceList, not only the selected device.
                return DeviceList.Any(t => t.deviceType == DeviceType.AS03);

            }
        }

        #endregion

        /// <summary>
        /// 是否有设备连接
        /// </summary>
        public static bool IsDeviceConnected
        {
            get
            {
                // A missing, empty or whitespace-only device name counts as not connected.
                return !string.IsNullOrWhiteSpace(deviceInfo?.deviceName);

            }
        }

        /// <summary>
        /// 当前设备启动状态
        /// </summary>
        public static BOOTUP_STATE_E DeviceBootUpState
        {
            get
            {
                return deviceBootUpState;

            }
            set
            {
                deviceBootUpState = value;
                NotifyStaticPropertyChanged(nameof(DeviceBootUpState));
            }
        }

        /// <summary>
        /// 是否显示同步计算机时间
        /// </summary>
        public static Visibility ReportDateTimeEnable
        {
            get
            {
                return reportDateTimeEnable;

            }
            set
            {
                reportDateTimeEnable = value;
                NotifyStaticPropertyChanged(nameof(ReportDateTimeEnable));
            }
        }

        /// <summary>
        /// 多SIM信号
        /// </summary>
        public static void InitOperatorInfo()
        {
            // Starts one background task per entry in DeviceList. This try only covers starting
            // the tasks; exceptions inside a task body stay in that task.
            try
            {
                foreach (var item in DeviceList)
                {
                    Task.Factory.StartNew(() =>
                    {
                        var needInitNetType = false;//是否设置过公网设置
                        var ModeType = -1;//网络制式，1 表示 4G 网络制式，0 表示 2G/3G/4G 网络制式
                        // The loop classifies the device. EV780, EV785, EV785B, EV782 and EV782E
                        // use mode 0, and EV785C and EV782C use mode 1. Any other type except
                        // PhoneBox exits without network-type setup. PhoneBox waits one second and
                        // reads item.deviceType again until it changes.
                        while (true)
                        {
                            if (item.deviceType == DeviceType.EV780 || item.deviceType == DeviceType.EV785 || item.deviceType == DeviceType.EV785B || item.deviceType == DeviceType.EV782 || item.deviceType == DeviceType.EV782E)
                            {
                                needInitNetType = true;
                                ModeType = 0;
                                break;
                            }
                            else if (item.deviceType == DeviceType.EV785C || item.deviceType == DeviceType.EV782C)
                            {
                                needInitNetType = true;
                                ModeType = 1;
                                break;
                            }
                            else if (item.deviceType != DeviceType.PhoneBox)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }
                        //每次重启后重置SIM卡信息
                        item.OperatorType = string.Empty;
                        item.NetType = string.Empty;
                        if (needInitNetType)
                        {
                            //如果是EV780系列，需要判断本地数据库是否有设置，如果有则更新下SIM卡扫描制式

                            var ccid = item.CCID?.Replace("'", "''");
                            // Single quotes in the CCID are doubled so the value stays inside one
                            // SQL string literal. A null CCID interpolates as an empty literal.
                            var NetTypeSetting = SQLiteCommon.GetDataTableBySql($@"select nettype from devicenettype where devicename = '{ccid}'");


                            var NetTypeSettingValue = "0";//数据库设置的状态

                            // The stored value is compared with the mode's normal value, which is
                            // "0" for mode 0 and "2" for mode 1. With no stored row the value
                            // stays "0", so mode 0 sends no command while mode 1 sends
                            // AT+MODODR=0.
                            var NetNormal = ModeType == 0 ? "0" : "2";//正常联网状态

                            if (NetTypeSetting.Rows.Count > 0)
                            {
                                // Only the first column of the first row is read; any further rows
                                // for the same CCID are ignored.
                                NetTypeSettingValue = NetTypeSetting.Rows[0][0].ToString();
                            }

                            var atCommand = string.Empty;//指令
                            if (NetTypeSettingValue != NetNormal)
                            {
                                //如果有设置则执行相关AT指令
                                if (ModeType == 0)
                                {
                                    // The stored value is inserted into the command unchanged. For
                                    // example, a stored "3" in mode 0 sends
                                    // AT+QCFG="nwscanmode",3.
                                    atCommand = $@"AT+QCFG=""nwscanmode"",{NetTypeSettingValue}";
                                }
                                else if (ModeType == 1)
                                {
                                    atCommand = $@"AT+MODODR={NetTypeSettingValue}";
                                }
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"ExcuteAtCommand_Multi({item.deviceName},{atCommand})");
                                    // The returned pointer is converted to a managed string before
                                    // SmartPhoneBoxSDK.Free releases it. Reversing these two calls
                                    // would read memory that has already been freed.
                                    var ptrData = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(item.deviceName, atCommand);
                                    var result = Marshal.PtrToStringAnsi(ptrData);
                                    SmartPhoneBoxSDK.Free(ptrData);
                                    CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{result}]");
                                }
                            }

                            // OperatorType and NetType were both cleared above, so this check
                            // passes unless another thread has filled them in the meantime.
                            if (string.IsNullOrWhiteSpace(item.OperatorType) || string.IsNullOrWhiteSpace(item.NetType))
                            {
                                if (item.deviceType != DeviceType.AS03 && item.deviceType != DeviceType.AS04 && item.deviceType != DeviceType.CB08 && item.deviceType != DeviceType.CB16)
                                {
                                    // The five-second wait happens outside the lock, so other SDK
                                    // users are not blocked while it elapses. The two queries
                                    // below then run back to back under a single lock.
                                    Thread.Sleep(5000);
                                    lock (RealTimeState.SDKLock)
                                    {
                                        string str = string.Empty;
                                        CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({item.deviceName},at+cops?)");
                                        var ptrData = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(item.deviceName, "at+cops?");
                                        str = Marshal.PtrToStringAnsi(ptrData);
                                        SmartPhoneBoxSDK.Free(ptrData);
                                        CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{str}]");
                                        if (!string.IsNullOrWhiteSpace(str))
                                        {
                                            // The reply is split into lines after carriage returns
                                            // are removed. The first line that contains "cops" (in
                                            // any case) and at least one double quote supplies the
                                            // text after its first quote. For example, +COPS:
                                            // 0,0,"X",7 gives X.
                                            foreach (var t in str.Replace("\r", "").Split('\n').ToList())
                                            {
                                                if (t.ToLower().Contains("cops"))
                                                {
                                                    if (t.Split('"').Count() > 1)
                                                    {
                                                        item.OperatorType = t.Split('"')[1];
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        Thread.Sleep(100);

                                        //判断当前SIM卡的支持制式以查询制式
                                        if (ModeType == 0)
                                        {
                                            // The scan-mode query reuses atCommand. Mode 0 asks
                                            // with the bare nwscanmode key, and mode 1 uses the ?
                                            // form of MODODR.
                                            atCommand = $@"AT+QCFG=""nwscanmode""";
                                        }
                                        else if (ModeType == 1)
                                        {
                                            atCommand = $@"AT+MODODR?";
                                        }

                                        CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({item.deviceName},{atCommand})");
                                        ptrData = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(item.deviceName, atCommand);
                                        str = Marshal.PtrToStringAnsi(ptrData);
                                        SmartPhoneBoxSDK.Free(ptrData);

                                        CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{str}]");

                                        // The nwscanmode test is case-sensitive, while mododr is
                                        // matched after lowercasing. When the reply contains
                                        // neither, NetType stays empty.
                                        if (!string.IsNullOrWhiteSpace(str) && str.Contains("nwscanmode")
                                            || !string.IsNullOrWhiteSpace(str) && str.ToLower().Contains("mododr"))
                                        {
                                            // Spaces and carriage returns are stripped before
                                            // splitting. NetType takes the last character of each
                                            // matching line, so the last match wins. For example,
                                            // +QCFG:"nwscanmode",3 gives 3.
                                            var strlist = str.Replace("\r", "").Replace(" ", "").Split('\n').ToList();

                                            if (ModeType == 0)
                                            {
                                                strlist.ForEach(t =>
                                                {
                                                    if (t.Contains("nwscanmode"))
                                                    {
                                                        item.NetType = t.ToCharArray()[t.Length - 1] + "";
                                                    }
                                                });
                                            }
                                            else if (ModeType == 1)
                                            {
                                                strlist.ForEach(t =>
                                                {
                                                    if (t.ToLower().Contains("mododr"))
                                                    {
                                                        item.NetType = t.ToCharArray()[t.Length - 1] + "";
                                                    }
                                                });
                                            }
                                        }
                                        Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 初始化多端公共数据集合
        /// </summary>
        private static void InitGlobalDBList()
        {
            // Each loader has its own try/catch, so a failure in one is logged and the following
            // loaders still run. This outer catch only sees errors thrown outside them.
            try
            {
                //初始化自定义电话表头
                InitDiyPhoneColumnsList();
                //初始化任务提醒信息
                InitTaskRemindList();
                //初始化联系人列头顺序
                InitContactsColumnsOrderList();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 获取并记忆，初始化自定义通话表头的集合
        /// </summary>
        public static void InitDiyPhoneColumnsList()
        {
            try
            {
                // The list is replaced only after GetDiyPhoneColumnsList returns, so an exception
                // keeps the previous list.
                GlobalDBList.DiyPhoneColumnsList = CommonExcute.GetDiyPhoneColumnsList();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 获得任务提醒记录
        /// </summary>
        public static void InitTaskRemindList()
        {
            try
            {
                // Passes an empty string to GetTaskRemindList. On an exception the old
                // TaskRemindList stays in place.
                GlobalDBList.TaskRemindList = CommonExcute.GetTaskRemindList("");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 获得联系人的列顺序
        /// </summary>
        public static void InitContactsColumnsOrderList()
        {
            try
            {
                // As with the other loaders, a failure leaves the previous ContactsColumnsOrder
                // unchanged.
                GlobalDBList.ContactsColumnsOrder = CommonExcute.GetContactsColumnsOrderList();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 消息总数变更
        /// </summary>
        public static void UpdateNewSMS()
        {
            try
            {
                // The count runs on a pool thread and the method returns immediately, so
                // NewSMSCount changes later. The catch here only covers starting the task.
                Task.Factory.StartNew(() =>
                {
                    var sql = @"select count(*) from smstable where isread <> '1'";

                    if (!IsAdmin)
                    {
                        // For non-admin users, only rows for LoginUser.ID are counted, plus
                        // whatever condition UserMember holds. When UserMember is not blank, it is
                        // appended after " or " inside the same parentheses.
                        sql = $@"select count(*) from smstable where isread <> '1' and (userid = {LoginUser.ID} {(string.IsNullOrWhiteSpace(UserMember) ? "" : " or " + UserMember)})";
                    }
                    // Local programs query SQLite; every other ProgramType goes to LanDBCommon.
                    var result = ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : LanDBCommon.GetDataTable(sql);

                    // With a null result or no rows, NewSMSCount keeps its previous value.
                    if (result != null && result.Rows.Count > 0)
                    {
                        NewSMSCount = Convert.ToInt32(result.Rows[0][0]);
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 初始化局域网数据库，设置自动上传录音文件
        /// </summary>
        private void InitLanRecord()
        {
            // Unlike the other methods in this file, this is an instance method. It does nothing
            // unless ProgramType is LAN.
            if (ProgramType == PType.LAN)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        //获得全部未上传的录音
                        var unUploadRecordList = LanDBCommon.GetListBySQL<RecordUpload>($@"select * from recordupload where userid = '{LoginUser.ID}' and isupload = false", "");

                        // Keeps only the first row for each recordpath: an item survives when
                        // FindIndex of its path equals its own index. For example, paths a, b, a
                        // at indexes 0, 1, 2 keep indexes 0 and 1.
                        unUploadRecordList = unUploadRecordList.Where((x, y) => unUploadRecordList.FindIndex(n => n.recordpath == x.recordpath) == y).ToList();

                        if (unUploadRecordList?.Count > 0)
                        {//汇总上传
                            foreach (var unUploadRecord in unUploadRecordList)
                            {
                                // The local file path is ConfigInfo.RecordPath joined to the
                                // stored relative path with a backslash. Rows whose file is
                                // missing are skipped and stay unmarked, so the next run selects
                                // them again.
                                var recordpath = $@"{ConfigInfo.RecordPath}\{unUploadRecord.recordpath}";

                                if (File.Exists(recordpath))
                                {
                                    // Makes up to three upload attempts per file, pausing one
                                    // second after each failure, including the third. A success
                                    // marks the row through a parameterised update and stops
                                    // retrying; three failures leave the row for a later run.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        CommonExcute.WriteLog($@"Check UploadFile [{unUploadRecord.recordpath}]");
                                        var uploadResult = ftpCommon.UploadFile(unUploadRecord.recordpath, recordpath);
                                        if (uploadResult)
                                        {
                                            CommonExcute.WriteLog($@"UploadFile True [{unUploadRecord.recordpath}]");
                                            //上传成功后标记，下次启动不再补传
                                            LanDBCommon.ExecuteSql("update recordupload set isupload = true where userid = @userid and recordpath = @recordpath",
                                                new Dictionary<string, object> { { "@userid", LoginUser.ID }, { "@recordpath", unUploadRecord.recordpath } });
                                            break;
                                        }
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception ends the remaining uploads for this run. Rows not yet
                        // marked are selected again the next time this method runs.
                        CommonExcute.WriteException(ex);
                        Thread.Sleep(1000);
                    }
                });
            }
        }

        /// <summary>
        /// 一体机电量1
        /// </summary>
        public static BitmapImage MC1SIMImage
        {
            get
            {
                // Channel 0 excludes AS04 devices. When no device is on the channel, null is
                // passed and GetImageBySignal falls back to the selected DeviceInfo for its CCID
                // check.
                return GetImageBySignal(mc1simbytesign, deviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04));
            }
        }
        /// <summary>
        /// 一体机电量2
        /// </summary>
        public static BitmapImage MC2SIMImage
        {
            get
            {
                // Channels 1 to 3 take the first device on that channel, with no type filter.
                return GetImageBySignal(mc2simbytesign, deviceList.FirstOrDefault(t => t.Channels == 1));
            }
        }
        /// <summary>
        /// 一体机电量3
        /// </summary>
        public static BitmapImage MC3SIMImage
        {
            get
            {
                return GetImageBySignal(mc3simbytesign, deviceList.FirstOrDefault(t => t.Channels == 2));
            }
        }
        /// <summary>
        /// 一体机电量4
        /// </summary>
        public static BitmapImage MC4SIMImage
        {
            get
            {
                return GetImageBySignal(mc4simbytesign, deviceList.FirstOrDefault(t => t.Channels == 3));
            }
        }
        /// <summary>
        /// Each brush is assigned by the matching MC1IsNormal to MC4IsNormal setter: black when
        /// normal, red otherwise.
        /// </summary>
        public static Brush MC1Brush
        {
            get { return mc1Brush; }
            set { mc1Brush = value; NotifyStaticPropertyChanged(nameof(MC1Brush)); }
        }
        public static Brush MC2Brush
        {
            get { return mc2Brush; }
            set { mc2Brush = value; NotifyStaticPropertyChanged(nameof(MC2Brush)); }
        }
        public static Brush MC3Brush
        {
            get { return mc3Brush; }
            set { mc3Brush = value; NotifyStaticPropertyChanged(nameof(MC3Brush)); }
        }
        public static Brush MC4Brush
        {
            get { return mc4Brush; }
            set { mc4Brush = value; NotifyStaticPropertyChanged(nameof(MC4Brush)); }
        }

        /// <summary>
        /// 1号模组状态
        /// </summary>
        public static bool MC1IsNormal
        {
            get
            {
                return mc1IsNormal;
            }
            set
            {
                mc1IsNormal = value;
                // The brush is assigned and notified before MC1IsNormal itself is notified. The
                // same order holds in the other three module setters.
                MC1Brush = value ? Brushes.Black : Brushes.Red;
                NotifyStaticPropertyChanged(nameof(MC1IsNormal));
            }
        }
        /// <summary>
        /// 2号模块状态
        /// </summary>
        public static bool MC2IsNormal
        {
            get
            {
                return mc2IsNormal;

            }
            set
            {
                mc2IsNormal = value;
                MC2Brush = value ? Brushes.Black : Brushes.Red;
                NotifyStaticPropertyChanged(nameof(MC2IsNormal));
            }
        }
        /// <summary>
        /// 3号模块状态
        /// </summary>
        public static bool MC3IsNormal
        {
            get
            {
                return mc3IsNormal;

            }
            set
            {
                mc3IsNormal = value;
                MC3Brush = value ? Brushes.Black : Brushes.Red;
                NotifyStaticPropertyChanged(nameof(MC3IsNormal));
            }
        }
        /// <summary>
        /// 4号模块状态
        /// </summary>
        public static bool MC4IsNormal
        {
            get
            {
                return mc4IsNormal;

            }
            set
            {
                mc4IsNormal = value;
                MC4Brush = value ? Brushes.Black : Brushes.Red;
                NotifyStaticPropertyChanged(nameof(MC4IsNormal));
            }
        }

        //根据参数设置图片
        private static BitmapImage GetImageBySignal(byte signal, DeviceInfo excuteDeviceInfo = null)
        {
            try
            {
                // A null device means the selected DeviceInfo is used. It is consulted only to
                // choose the no-SIM icon.
                if (excuteDeviceInfo == null)
                {
                    excuteDeviceInfo = DeviceInfo;
                }

                var bitmapImage = string.Empty;//默认图片别为0

                if (signal > 0 && signal <= 31)
                {
                    // Values 1 to 31 are scaled to a percentage with integer division, and one of
                    // five icons is picked in 20-point bands. For example, 6 gives 19 (B-G1), 7
                    // gives 22 (B-G2) and 31 gives 100 (B-G5).
                    int tempSignal = signal * 100 / 31;

                    if (tempSignal <= 20)
                    {
                        bitmapImage = "/Icon/B-G1.png";
                    }
                    else if (tempSignal <= 40)
                    {
                        bitmapImage = "/Icon/B-G2.png";
                    }
                    else if (tempSignal <= 60)
                    {
                        bitmapImage = "/Icon/B-G3.png";
                    }
                    else if (tempSignal <= 80)
                    {
                        bitmapImage = "/Icon/B-G4.png";
                    }
                    else if (tempSignal <= 100)
                    {
                        bitmapImage = "/Icon/B-G5.png";
                    }
                }
                else
                {
                    // For 0, 255 and 99, notsim.png is chosen when the device has no CCID and
                    // notsignal.png otherwise. Any other value (32 to 98 or 100 to 254) leaves the
                    // path empty, so the method returns null.
                    switch (signal)
                    {
                        case 0:
                        case 255:
                        case 99:
                            //未插入SIM
                            if (string.IsNullOrWhiteSpace(excuteDeviceInfo?.CCID))
                            {
                                bitmapImage = "/Icon/notsim.png";
                            }
                            else
                            {
                                bitmapImage = "/Icon/notsignal.png";
                            }
                            break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(bitmapImage))
                {
                    // An image is created only when one of the branches above set a path.
                    // Exceptions during construction are logged and null is returned.
                    return new BitmapImage(new Uri(bitmapImage, UriKind.Relative));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return null;
            }
        }
        /// <summary>
        /// 根据一体机电量更改模块状态信息
        /// </summary>
        private static void UpdateMC41State()
        {
            try
            {
                // Channel selection matches MC1SIMImage to MC4SIMImage, including the AS04
                // exclusion on channel 0, so each icon and its status refer to the same device.
                var deviceInfo1 = DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                var deviceInfo2 = deviceList.FirstOrDefault(t => t.Channels == 1);
                var deviceInfo3 = deviceList.FirstOrDefault(t => t.Channels == 2);
                var deviceInfo4 = deviceList.FirstOrDefault(t => t.Channels == 3);

                // Each channel is decided independently. No device gives the weilianjie text and
                // an abnormal state. A signal of 0 or 255 is abnormal but leaves the MC state text
                // as it was. Any other value is normal.
                if (deviceInfo1 == null)
                {
                    MC1State = CommonExcute.GetStringByName("weilianjie");
                    MC1IsNormal = false;
                }
                else if (mc1simbytesign == 0 || mc1simbytesign == 255)
                {
                    MC1IsNormal = false;
                }
                else
                {
                    // Setting MC1IsNormal also swaps MC1Brush, so the channel colour follows this
                    // result.
                    MC1IsNormal = true;
                }
                if (deviceInfo2 == null)
                {
                    MC2State = CommonExcute.GetStringByName("weilianjie");
                    MC2IsNormal = false;
                }
                else if (mc2simbytesign == 0 || mc2simbytesign == 255)
                {
                    MC2IsNormal = false;
                }
                else
                {
                    MC2IsNormal = true;
                }
                if (deviceInfo3 == null)
                {
                    MC3State = CommonExcute.GetStringByName("weilianjie");
                    MC3IsNormal = false;
                }
                else if (mc3simbytesign == 0 || mc3simbytesign == 255)
                {
                    MC3IsNormal = false;
                }
                else
                {
                    MC3IsNormal = true;
                }
                if (deviceInfo4 == null)
                {
                    MC4State = CommonExcute.GetStringByName("weilianjie");
                    MC4IsNormal = false;
                }
                else if (mc4simbytesign == 0 || mc4simbytesign == 255)
                {
                    MC4IsNormal = false;
                }
                else
                {
                    MC4IsNormal = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
