/*
 * Handles SIM-related call work for the phone box devices: it reads the call log table, checks
 * per-CCID call quotas, answers and hangs up calls, asks an HTTP API for a display number, and
 * drives a full SIM card change on a device. ChangeSIM is the main routine. On a background task
 * it switches the SIM card, reboots the module when needed, polls until the new card's CCID and
 * carrier are seen, then restarts auto-call or polling through CheckCCIDIsCall and
 * RestartAutoCallCheck. All SDK work inside it runs under RealTimeState.SDKLock. It reports its
 * state through the shared Global.IsBusy, Global.BusyIndicateMsg and the device's IsBusy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows;
using WpfUIKit.Controls;
using System.Data;
using SmartPhoneBoxApp.ViewModel;
using System.Net;
using System.IO;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        /// <summary>
        /// Builds CallLogDetail objects from every row of the calllogdetail table. If any step
        /// throws, the exception is logged and the rows gathered so far are returned. An empty
        /// table gives an empty list.
        /// </summary>
        public static List<CallLogDetail> GetCallLogDetailList()
        {
            List<CallLogDetail> callLogDetailList = new List<CallLogDetail>();
            try
            {
                string sql = string.Format("select * from calllogdetail");
                DataTable dataTable = SQLiteCommon.GetDataTableBySql(sql);
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Columns are read by name. A DBNull id makes Convert.ToInt32 throw, which
                    // ends the loop and falls through to the catch with a partial list.
                    CallLogDetail item = new CallLogDetail
                    {
                        id = Convert.ToInt32(dataRow["id"]),
                        ccid = dataRow["ccid"].ToString(),
                        datetime = dataRow["datetime"].ToString(),
                        talktime = dataRow["talktime"].ToString()
                    };
                    // Rows with an empty or whitespace datetime are dropped, so the result may
                    // hold fewer items than the table has rows.
                    if (!string.IsNullOrWhiteSpace(item.datetime))
                    {
                        callLogDetailList.Add(item);
                    }
                }
                // Callers always get a list, never null, whether the read succeeds or fails.
                return callLogDetailList;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return callLogDetailList;
            }
        }

        /// <summary>
        /// Decides whether a card with this CCID may still place calls. The answer starts as true
        /// and becomes false if either enabled quota has been reached.
        /// </summary>
        public static bool CheckCCIDIsCall(string CCID)
        {
            bool result = true;
            try
            {
                // Minute quota: the minutes counted for the configured date are compared with
                // SIMCallMinuteMax using >=. For example, with a max of "30", 30 minutes used
                // already blocks the card and 29 does not. SIMCallMinuteMax is parsed as text, so
                // a non-numeric value throws and lands in the catch.
                if (Global.ConfigInfo.SIMCallMinuteEnable == true && GetCallMinuteByDate(Global.ConfigInfo.SIMCallMinuteDate, CCID) >= Convert.ToInt32(Global.ConfigInfo.SIMCallMinuteMax))
                {
                    result = false;
                }
                // Count quota over the configured hours. The ternary only passes
                // SIMCallCountContainUnConnection through as a plain bool, which tells the counter
                // whether unconnected calls count too.
                if (Global.ConfigInfo.SIMCallCountEnable == true && GetCallCountByHour(Global.ConfigInfo.SIMCallCountHour, (Global.ConfigInfo.SIMCallCountContainUnConnection == true) ? true : false, CCID) >= Convert.ToInt32(Global.ConfigInfo.SIMCallCountMax))
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // After an exception the current value of result is returned. That value is true
                // unless the minute check had already set it to false before the count check
                // threw.
                WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Runs the SIM change asynchronously and returns at once. The simCBUseInfoModel names the
        /// card box to switch and holds its call counter. isAutoCall and isPolling choose which
        /// task is restarted afterwards. isCloudManage adds the extra configuration text to the
        /// busy message.
        /// </summary>
        private static void ChangeSIM(DeviceInfo excuteDeviceInfo, bool isAutoCall, OtherDeviceUseInfoModel simCBUseInfoModel, bool isPolling, bool isCloudManage = false)
        {
            Task.Factory.StartNew(delegate
            {
                // Holds the SDK lock for the whole change, including the fixed sleeps and the
                // polling below. Other users of RealTimeState.SDKLock wait until the switch ends.
                lock (RealTimeState.SDKLock)
                {
                    try
                    {
                        excuteDeviceInfo.IsBusy = true;
                        // Stores the CCID from before the switch in the shared lastCCID, before
                        // any hardware command runs.
                        lastCCID = excuteDeviceInfo?.CCID;
                        Global.IsBusy = true;
                        if (isCloudManage)
                        {
                            // Appends to the current busy message. The later progress messages
                            // replace it completely.
                            Global.BusyIndicateMsg += GetStringByName("xushangpeizhi");
                        }
                        string response = string.Empty;
                        bool isSwitched = false;
                        bool isRestoreNetType = false;
                        string oldNetType = string.Empty;
                        IntPtr pIntPtr = default(IntPtr);
                        SIMService_t simService = default(SIMService_t);
                        bool isSIMServiceOk = false;
                        bool isGetSIMService = false;
                        bool isGetServiceProvider = false;
                        // Only EV780 devices with a recorded, non-zero NetType have their scan
                        // mode saved and later restored. Every other device skips both steps.
                        if (excuteDeviceInfo.deviceType == DeviceType.EV780 && !string.IsNullOrWhiteSpace(excuteDeviceInfo.NetType) && excuteDeviceInfo.NetType != "0")
                        {
                            isRestoreNetType = true;
                            oldNetType = excuteDeviceInfo.NetType;
                        }
                        if (isRestoreNetType)
                        {
                            // Sets nwscanmode to 0, with up to 3 attempts one second apart. The
                            // attempt counts as a success only if the reply contains "ok" (case
                            // ignored). After 3 failures NetType keeps its old value and the
                            // switch still goes ahead.
                            for (int i = 0; i < 3; i++)
                            {
                                WriteLog($"Send ExcuteAtCommand_Multi({excuteDeviceInfo.deviceName},AT+QCFG=\"nwscanmode\",0)");
                                IntPtr scanModePtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "AT+QCFG=\"nwscanmode\",0");
                                response = Marshal.PtrToStringAnsi(scanModePtr);
                                // Each string returned by the SDK is copied into managed memory
                                // first and then released with SmartPhoneBoxSDK.Free. The same
                                // pattern is used after every ExcuteAtCommand_Multi call.
                                SmartPhoneBoxSDK.Free(scanModePtr);
                                WriteLog($"Return ExcuteAtCommand_Multi [{response}]");
                                if (response.ToLower().Contains("ok"))
                                {
                                    excuteDeviceInfo.NetType = "0";
                                    break;
                                }
                                Thread.Sleep(1000);
                            }
                        }
                        // Multi-card-box path. It applies only when the feature is on, this EV782
                        // device is itself the named card box, and a CB08 or CB16 device is
                        // present. The radio is turned off (cfun=0), the CB device switches to the
                        // next card, and the radio is turned back on (cfun=1). Each step is tried
                        // once.
                        if (Global.PeripheralStateInfo.usemulticbenable && excuteDeviceInfo.deviceName == simCBUseInfoModel.simcbname && excuteDeviceInfo.deviceType == DeviceType.EV782)
                        {
                            DeviceInfo deviceInfo = Global.DeviceList.FirstOrDefault((DeviceInfo t) => t.deviceType == DeviceType.CB08 || t.deviceType == DeviceType.CB16);
                            // If no CB08/CB16 device is connected, isSwitched stays false and the
                            // flow ends with the switch-failed dialog.
                            if (deviceInfo != null)
                            {
                                WriteLog($"Send ExcuteAtCommand_Multi({excuteDeviceInfo.deviceName},at+cfun=0)");
                                IntPtr cfunOffPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "at+cfun=0");
                                response = Marshal.PtrToStringAnsi(cfunOffPtr);
                                SmartPhoneBoxSDK.Free(cfunOffPtr);
                                WriteLog($"Return ExcuteAtCommand_Multi [{response}]");
                                Thread.Sleep(100);
                                WriteLog($"Send SIMCB_SwitchNext_Multi({deviceInfo.deviceName})");
                                isSwitched = SmartPhoneBoxSDK.SIMCB_SwitchNext_Multi(deviceInfo.deviceName);
                                WriteLog("Return SIMCB_SwitchNext_Multi " + isSwitched);
                                Thread.Sleep(1000);
                                WriteLog($"Send ExcuteAtCommand_Multi({excuteDeviceInfo.deviceName},at+cfun=1)");
                                IntPtr cfunOnPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "at+cfun=1");
                                response = Marshal.PtrToStringAnsi(cfunOnPtr);
                                SmartPhoneBoxSDK.Free(cfunOnPtr);
                                WriteLog($"Return ExcuteAtCommand_Multi [{response}]");
                            }
                        }
                        else
                        {
                            // Ordinary path: up to 10 switch attempts on the named card box, one
                            // second apart, stopping at the first true result.
                            for (int j = 0; j < 10; j++)
                            {
                                WriteLog($"Send SIMCB_SwitchNext_Multi({simCBUseInfoModel.simcbname})");
                                isSwitched = SmartPhoneBoxSDK.SIMCB_SwitchNext_Multi(simCBUseInfoModel.simcbname);
                                WriteLog("Return SIMCB_SwitchNext_Multi " + isSwitched);
                                if (isSwitched)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }
                        }
                        if (isSwitched)
                        {
                            bool isModuleReady = false;
                            // Bluetooth devices and types listed in Global.MergeCBList are treated
                            // as ready without a module reboot. All other devices must reboot the
                            // module first.
                            if (excuteDeviceInfo.isBtDevice || Global.MergeCBList.Any((DeviceType t) => t == excuteDeviceInfo.deviceType))
                            {
                                WriteLog($"换卡[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}]");
                                isModuleReady = true;
                            }
                            else
                            {
                                WriteLog($"换卡[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}] --> 正在重启模块");
                                // Up to 10 reboot attempts, one second apart. If all of them fail,
                                // the reboot-failed dialog is shown at the end.
                                for (int k = 0; k < 10; k++)
                                {
                                    WriteLog($"Send RebootModule_Multi({excuteDeviceInfo.deviceName})");
                                    isModuleReady = SmartPhoneBoxSDK.RebootModule_Multi(excuteDeviceInfo.deviceName);
                                    WriteLog($"Return RebootModule_Multi {isModuleReady}");
                                    if (isModuleReady)
                                    {
                                        break;
                                    }
                                    Thread.Sleep(1000);
                                }
                            }
                            if (isModuleReady)
                            {
                                // Waits a fixed 10 seconds before polling, to give the module time
                                // to come back up.
                                Thread.Sleep(10000);
                                Global.BusyIndicateMsg = $"{GetStringByName("zhengzaihuankaqingshaohou")}{(isCloudManage ? GetStringByName("xushangpeizhi") : "")} ({GetStringByName("zhengzaichongqimokuai")})";
                                bool isSIMPinChecked = false;
                                // Polls the SIM service up to 60 times, 3 seconds apart, which is
                                // roughly three minutes plus call time. The loop leaves early once
                                // both a CCID and a service provider are reported.
                                for (int l = 0; l < 60; l++)
                                {
                                    Global.IsBusy = true;
                                    // If the device disconnects during polling, the task returns
                                    // at once. The finally block still clears the busy flags, but
                                    // the call-count reset, the dialogs and the timer refresh
                                    // below are skipped.
                                    if (Global.IsDeviceConnected)
                                    {
                                        WriteLog($"Send GetSIMService_Multi({excuteDeviceInfo.deviceName},IntPtr)");
                                        isSIMServiceOk = SmartPhoneBoxSDK.GetSIMService_Multi(excuteDeviceInfo.deviceName, ref pIntPtr);
                                        WriteLog("Return GetSIMService_Multi " + isSIMServiceOk);
                                        if (isSIMServiceOk)
                                        {
                                            // The structure is copied out of the native pointer
                                            // before it is freed. Free is reached only when the
                                            // SDK call reported success.
                                            simService = (SIMService_t)Marshal.PtrToStructure(pIntPtr, typeof(SIMService_t));
                                            SmartPhoneBoxSDK.Free(pIntPtr);
                                            WriteLog($"GetSIMService_Multi Model: {ObjectToString(simService)}");
                                            if (!string.IsNullOrWhiteSpace(simService.sim_ccid))
                                            {
                                                excuteDeviceInfo.CCID = simService.sim_ccid;
                                                // CheckCloudManageSIMPin runs only once per change,
                                                // on the first poll that shows a CCID, even if later
                                                // polls report it again.
                                                if (!isSIMPinChecked)
                                                {
                                                    CheckCloudManageSIMPin(excuteDeviceInfo);
                                                    isSIMPinChecked = true;
                                                }
                                                Global.BusyIndicateMsg = $"{GetStringByName("zhengzaihuankaqingshaohou")}{(isCloudManage ? GetStringByName("xushangpeizhi") : "")} ({GetStringByName("zhengzaizhucewangluo")})";
                                                // A CCID alone marks the card as read and switches
                                                // the message to the network-registration stage. The
                                                // loop keeps polling until a provider appears.
                                                isGetSIMService = true;
                                            }
                                            if (!string.IsNullOrWhiteSpace(simService.sim_ccid) && !string.IsNullOrWhiteSpace(simService.service_provider))
                                            {
                                                excuteDeviceInfo.CCID = simService.sim_ccid;
                                                if (!isSIMPinChecked)
                                                {
                                                    CheckCloudManageSIMPin(excuteDeviceInfo);
                                                    isSIMPinChecked = true;
                                                }
                                                isGetSIMService = true;
                                                isGetServiceProvider = true;
                                                break;
                                            }
                                        }
                                        Thread.Sleep(3000);
                                        continue;
                                    }
                                    return;
                                }
                                // The card box's call counter is reset to 0 and saved, whatever
                                // the polling result was.
                                simCBUseInfoModel.cbcallcount = 0;
                                Config.UpdateOtherDeviceUseInfo(simCBUseInfoModel);
                                // isSIMServiceOk holds only the result of the last poll. If that
                                // last SDK call failed, the reboot-failed dialog is shown even
                                // when earlier polls had succeeded.
                                if (isSIMServiceOk)
                                {
                                    // Service answered but no CCID was ever seen: reboot failed. A
                                    // CCID was seen but no provider: network registration failed.
                                    // Both cases return before the timer refresh.
                                    if (!isGetSIMService)
                                    {
                                        Application.Current.Dispatcher.Invoke(delegate
                                        {
                                            DialogWindow.ShowMessage(GetStringByName("chongqimokuaishibai"), GetStringByName("cuowu"));
                                        });
                                        return;
                                    }
                                    else if (!isGetServiceProvider)
                                    {
                                        Application.Current.Dispatcher.Invoke(delegate
                                        {
                                            DialogWindow.ShowMessage(GetStringByName("zhucewangluoshibai"), GetStringByName("cuowu"));
                                        });
                                        return;
                                    }
                                    else
                                    {
                                        if (isRestoreNetType)
                                        {
                                            // Reads the current operator with at+cops?, with up to
                                            // 3 attempts. The first reply line that contains
                                            // "cops" and a double quote supplies the text between
                                            // its first pair of quotes. For example, +COPS:
                                            // 0,0,"ABC",7 gives an OperatorType of ABC.
                                            for (int m = 0; m < 3; m++)
                                            {
                                                bool isOperatorFound = false;
                                                WriteLog($"Send ExcuteAtCommand_Multi({excuteDeviceInfo.deviceName},at+cops?)");
                                                IntPtr copsPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "at+cops?");
                                                response = Marshal.PtrToStringAnsi(copsPtr);
                                                SmartPhoneBoxSDK.Free(copsPtr);
                                                WriteLog($"Return ExcuteAtCommand_Multi [{response}]");
                                                if (!string.IsNullOrWhiteSpace(response))
                                                {
                                                    foreach (string item in response.Replace("\r", "").Split(new char[1] { '\n' }).ToList())
                                                    {
                                                        if (item.ToLower().Contains("cops") && item.Split(new char[1] { '"' }).Count() > 1)
                                                        {
                                                            excuteDeviceInfo.OperatorType = item.Split(new char[1] { '"' })[1];
                                                            isOperatorFound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (isOperatorFound)
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(1000);
                                            }
                                            // The old scan mode is restored only if
                                            // OperatorNetList has an entry whose key equals the
                                            // operator and whose value contains the saved NetType.
                                            // Otherwise NetType stays "0".
                                            if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.OperatorType) && OperatorNetList.Any((KeyValueInfo t) => t.key == excuteDeviceInfo.OperatorType && t.value.Contains(oldNetType)))
                                            {
                                                for (int n = 0; n < 3; n++)
                                                {
                                                    WriteLog($"ExcuteAtCommand_Multi({excuteDeviceInfo.deviceName},AT+QCFG=\"nwscanmode\",{oldNetType})");
                                                    IntPtr restorePtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "AT+QCFG=\"nwscanmode\"," + oldNetType);
                                                    response = Marshal.PtrToStringAnsi(restorePtr);
                                                    SmartPhoneBoxSDK.Free(restorePtr);
                                                    WriteLog($"Return ExcuteAtCommand_Multi [{response}]");
                                                    if (response.ToLower().Contains("ok"))
                                                    {
                                                        excuteDeviceInfo.NetType = oldNetType;
                                                        break;
                                                    }
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }
                                        // Auto-call follow-up runs only for devices that have an
                                        // AutoCallState. The state's CCID is updated to the new
                                        // card before the quota check.
                                        AutoCallState autoCallState = Global.AutoCallList.FirstOrDefault((AutoCallState t) => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName);
                                        if (autoCallState != null)
                                        {
                                            autoCallState.CCID = simService.sim_ccid;
                                            if (CheckCCIDIsCall(autoCallState.CCID))
                                            {
                                                WriteLog($"autocall [{isAutoCall}] polling[{isPolling}] autoswitchsimenable[{Global.PeripheralStateInfo.autoswitchsimenable}]");
                                                // Uses a non-short-circuit &, so
                                                // RestartAutoCallCheck is evaluated even when
                                                // isAutoCall is false. Auto-call restarts only when
                                                // the timing window allows it, the change came from
                                                // auto-call, and automatic switching is on.
                                                if (RestartAutoCallCheck() & isAutoCall && Global.PeripheralStateInfo.autoswitchsimenable)
                                                {
                                                    Global.InitOperatorInfo();
                                                    // Bluetooth devices get an extra 2-second pause
                                                    // before auto-call restarts.
                                                    if (excuteDeviceInfo.isBtDevice)
                                                    {
                                                        Thread.Sleep(2000);
                                                    }
                                                    WriteLog($"换卡完成[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}] --> 重启自动呼叫任务");
                                                    // UI work goes through the dispatcher because this
                                                    // code runs on a pool thread. Invoke blocks the
                                                    // worker, which still holds the SDK lock, until the
                                                    // delegate returns.
                                                    Application.Current.Dispatcher.Invoke(delegate
                                                    {
                                                        ViewModelLocator.HomeVM.StartAutoCallByDeviceInfo(excuteDeviceInfo);
                                                    });
                                                }
                                                else if (isPolling && Global.PeripheralStateInfo.autoswitchsimenable)
                                                {
                                                    Global.InitOperatorInfo();
                                                    WriteLog($"换卡完成[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}] --> 重启轮询拨打");
                                                    Application.Current.Dispatcher.Invoke(delegate
                                                    {
                                                        ViewModelLocator.HomeVM.StartPolling(excuteDeviceInfo);
                                                    });
                                                }
                                                else
                                                {
                                                    Global.InitOperatorInfo();
                                                    WriteLog($"换卡完成[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}] --> 没有需要重新执行任务");
                                                }
                                            }
                                            else
                                            {
                                                // The new card has already hit a quota, so no task
                                                // is restarted and the user is told instead.
                                                Global.InitOperatorInfo();
                                                WriteLog($"换卡完成[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}] --> CCID 限制拨打 CCID=[{Global.AutoCallStateInfo.CCID}]");
                                                Application.Current.Dispatcher.Invoke(delegate
                                                {
                                                    DialogWindow.ShowMessage(GetStringByName("tishi72"), GetStringByName("cuowu"));
                                                });
                                            }
                                            // Runs for every device that has an AutoCallState,
                                            // whether the quota allowed the call or not.
                                            InitSIMNumber(excuteDeviceInfo);
                                        }
                                        else
                                        {
                                            Global.InitOperatorInfo();
                                            WriteLog($"[{excuteDeviceInfo.deviceName}][{simCBUseInfoModel.simcbname}]换卡完成");
                                        }
                                        // Runs on every successful change, with or without an
                                        // auto-call state.
                                        Global.InitSIMCallMinuteCount();
                                        // The success dialog appears only for changes made with
                                        // automatic switching off, so unattended switches do not
                                        // stop on a dialog.
                                        if (!Global.PeripheralStateInfo.autoswitchsimenable)
                                        {
                                            Application.Current.Dispatcher.Invoke(delegate
                                            {
                                                DialogWindow.ShowMessage(GetStringByName("huankachenggong"), GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(delegate
                                    {
                                        DialogWindow.ShowMessage(GetStringByName("chongqimokuaishibai"), GetStringByName("cuowu"));
                                    });
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(delegate
                                {
                                    DialogWindow.ShowMessage(GetStringByName("chongqimokuaishibai"), GetStringByName("cuowu"));
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                DialogWindow.ShowMessage(GetStringByName("huankashibai"), GetStringByName("cuowu"));
                            });
                        }
                        // Reached after every outcome that did not return early. It clears the
                        // cached service name and calls the timer handler directly, so the status
                        // is refreshed without waiting for the next tick.
                        Global.SIMServiceName = string.Empty;
                        Global.OnTimerTick(null, null);
                    }
                    catch (Exception ex)
                    {
                        WriteException(ex);
                    }
                    finally
                    {
                        // Clears both busy flags on every exit: normal end, early return or
                        // exception.
                        Global.IsBusy = false;
                        excuteDeviceInfo.IsBusy = false;
                    }
                }
            });
        }

        /// <summary>
        /// Tells whether auto-call may restart now. It returns true when timing tasks are off or
        /// when an exception is thrown. When timing tasks are on, it returns true only if the
        /// current value from GetTsByDateTime lies within an enabled task's start and end values,
        /// bounds included.
        /// </summary>
        private static bool RestartAutoCallCheck()
        {
            try
            {
                if (Global.TimingTaskInfo.enable)
                {
                    bool result = false;
                    TimeSpan tsByDateTime = GetTsByDateTime(DateTime.Now);
                    // The tasks are checked in order 1 to 4 and the first match wins. A task whose
                    // start value is greater than its end value can never match. Unparseable dates
                    // throw and, through the catch, give true.
                    if (Global.TimingTaskInfo.task1enable && tsByDateTime >= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task1startdate)) && tsByDateTime <= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task1enddate)))
                    {
                        result = true;
                    }
                    else if (Global.TimingTaskInfo.task2enable && tsByDateTime >= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task2startdate)) && tsByDateTime <= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task2enddate)))
                    {
                        result = true;
                    }
                    else if (Global.TimingTaskInfo.task3enable && tsByDateTime >= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task3startdate)) && tsByDateTime <= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task3enddate)))
                    {
                        result = true;
                    }
                    else if (Global.TimingTaskInfo.task4enable && tsByDateTime >= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task4startdate)) && tsByDateTime <= GetTsByDateTime(Convert.ToDateTime(Global.TimingTaskInfo.task4enddate)))
                    {
                        result = true;
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return true;
        }

        /// <summary>
        /// Answers an incoming call and returns false if no device is connected or the call throws.
        /// </summary>
        public static bool CommAnswer(DeviceInfo deviceInfo)
        {
            bool result = false;
            try
            {
                if (Global.IsDeviceConnected)
                {
                    // The route is chosen by the type of the globally selected Global.DeviceInfo,
                    // not by the deviceInfo passed in. For MT7688 the passed device is ignored
                    // entirely.
                    if (Global.DeviceInfo.deviceType == DeviceType.MT7688)
                    {
                        result = WsCommonExcute.Ws_Answer();
                    }
                    else
                    {
                        WriteLog($"Send Answer_Multi({deviceInfo?.deviceName})");
                        // A null deviceInfo passes a null name to the SDK, because of the
                        // null-conditional access.
                        result = SmartPhoneBoxSDK.Answer_Multi(deviceInfo?.deviceName);
                        WriteLog("Return Answer_Multi " + result);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// Hangs up through the same MT7688/SDK routing as CommAnswer. It has no connection check
        /// and no try/catch, so SDK or socket exceptions reach the caller.
        /// </summary>
        public static bool CommHangUp(DeviceInfo deviceInfo)
        {
            bool result = false;
            if (Global.DeviceInfo.deviceType == DeviceType.MT7688)
            {
                result = WsCommonExcute.Ws_HangUp();
            }
            else
            {
                WriteLog($"Send HangUp_Multi({deviceInfo?.deviceName})");
                result = SmartPhoneBoxSDK.HangUp_Multi(deviceInfo?.deviceName);
                WriteLog("Return HangUp_Multi " + result);
            }
            return result;
        }

        /// <summary>
        /// Asks a remote HTTP API for a number to show when dialing. It returns true only when the
        /// JSON reply parses and its code is 1, and then writes data.showno into resultNumber. On
        /// any other result resultNumber is left as passed in.
        /// </summary>
        public static bool GetSYDialNumber(string appid, string appkey, string localNumber, string dialNumber, ref string resultNumber)
        {
            bool result = false;
            try
            {
                string requestUriString = "http://203.0.113.10/webapi.php?";
                string action = "call";
                string query = $"act={action}&appid={appid}&callnumber={dialNumber}&mynumber={localNumber}";
                // The signature input is "&" followed by the query string and then appkey, hashed
                // by MD5Encry with the "x2" and "utf8" arguments. Changing the order or content of
                // the parameters in query changes the signature.
                string sign = "&" + query + appkey;
                sign = MD5Encry(sign, "x2", "utf8");
                requestUriString = requestUriString + query + $"&sign={sign}";
                HttpWebRequest httpWebRequest = WebRequest.Create(requestUriString) as HttpWebRequest;
                httpWebRequest.Method = "GET";
                // The GET request is synchronous and blocks the calling thread until the whole
                // body has been read. Network or HTTP errors throw and end in the catch, which
                // returns false.
                string responseText = new StreamReader((httpWebRequest.GetResponse() as HttpWebResponse).GetResponseStream(), Encoding.UTF8).ReadToEnd();
                WriteLog($"叁友呼叫 resutl = [{responseText}]");
                // If the body cannot be turned into SYResultModel, the null check makes the method
                // return false.
                SYResultModel resultModel = StringToObject<SYResultModel>(responseText);
                if (resultModel != null && resultModel.code == 1)
                {
                    resultNumber = resultModel.data.showno;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }
    }
}
