/*
 * Edits and applies the settings of one peripheral page, and drives SIM switching through
 * SmartPhoneBoxSDK. The settings cover which device sits on each of three audio-switch interfaces,
 * the three task choices, the wait-transfer audio files, and the bindings between SIM card boards
 * and devices. OnNavigatedTo calls Init, which fills the bound properties from
 * Global.PeripheralStateInfo and the simcbbinding table. Save writes the properties back, rewrites
 * that table and publishes the bindings to Global. Interface switching, one-off SIM switching and
 * repeated SIM switching run on background tasks. They serialize SDK calls on
 * RealTimeState.SDKLock, report progress through Global.IsBusy and Global.BusyIndicateMsg, and
 * show their result dialogs through the UI dispatcher.
 */
#pragma warning disable 1591

namespace SmartPhoneBoxApp.ViewModel
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Win32;
    using SmartPhoneBoxApp.Common;
    using SmartPhoneBoxApp.Infrastructure;
    using SmartPhoneBoxApp.View;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using WpfUIKit.Controls;

    /// <summary>
    /// Implements INavigate, so the page reloads its state from Global and the database each time
    /// it is navigated to, rather than only at construction.
    /// </summary>
    public class PeripheralManageViewModel : ViewModelBase, INavigate
    {
        /// <summary>
        /// Static, so it is shared by every instance. Each key is an operator name as reported by
        /// "at+cops?", and each value is a comma-separated list of NetType codes. ChangeSIM checks
        /// the old NetType against this value with a substring Contains before restoring it.
        /// </summary>
        private static List<KeyValueInfo> OperatorNetList = new List<KeyValueInfo>();
        /// <summary>
        /// Wires every command to its handler and appends the operator table entries. The three
        /// interface commands pass 0, 1 and 2, the same values that Global.CurrASState holds and
        /// that the Interface*Enable properties compare against.
        /// </summary>
        public PeripheralManageViewModel()
        {
            CommandSwitch1Interface = new RelayCommand(() => SwitchInterface(0));
            CommandSwitch2Interface = new RelayCommand(() => SwitchInterface(1));
            CommandSwitch3Interface = new RelayCommand(() => SwitchInterface(2));
            CommandPlay = new RelayCommand(Play);
            CommandSave = new RelayCommand(Save);
            CommandStop = new RelayCommand(Stop);
            CommandDelete = new RelayCommand(Delete);
            CommandSelectAudio = new RelayCommand(SelectAudio);
            CommandPlayError = new RelayCommand(PlayError);
            CommandDeleteError = new RelayCommand(DeleteError);
            CommandSelectAudioError = new RelayCommand(SelectAudioError);
            CommandChangeSIM = new RelayCommand(ChangeSIM);
            CommandAddSIMCBBinding = new RelayCommand(AddSIMCBBinding);
            CommandEditSIMCBBinding = new RelayCommand(EditSIMCBBinding);
            CommandDeleteSIMCBBinding = new RelayCommand(DeleteSIMCBBinding);
            CommandStartAutoChangeSIM = new RelayCommand(StartAutoChangeSIM);

            // Three operator entries are appended on every construction. ChangeSIM only queries
            // the list with Any, so neither order nor repeated entries change its answer.
            OperatorNetList.Add(new KeyValueInfo()
            {
                key = "CHINA MOBILE",
                value = "0,1,4,3",
            });
            OperatorNetList.Add(new KeyValueInfo()
            {
                key = "CHN-CT",
                value = "0,6,8,3",
            });
            OperatorNetList.Add(new KeyValueInfo()
            {
                key = "CHN-UNICOM",
                value = "0,1,2,3",
            });
        }

        #region 命令
        public ICommand CommandSwitch1Interface { get; set; }
        public ICommand CommandSwitch2Interface { get; set; }
        public ICommand CommandSwitch3Interface { get; set; }
        public ICommand CommandSave { get; set; }
        public ICommand CommandPlay { get; set; }
        public ICommand CommandStop { get; set; }
        public ICommand CommandDelete { get; set; }
        public ICommand CommandSelectAudio { get; set; }
        public ICommand CommandPlayError { get; set; }
        public ICommand CommandDeleteError { get; set; }
        public ICommand CommandSelectAudioError { get; set; }
        public ICommand CommandChangeSIM { get; set; }
        public ICommand CommandStartAutoChangeSIM { get; set; }

        public ICommand CommandAddSIMCBBinding { get; set; }
        public ICommand CommandEditSIMCBBinding { get; set; }
        public ICommand CommandDeleteSIMCBBinding { get; set; }
        #endregion

        #region

        /// <summary>
        /// Computed from Global.CurrASState, which raises no change notification here. The view
        /// only sees a new value after RaiseInterface runs. For a state of 0, 1 or 2 exactly one of
        /// the three is true.
        /// </summary>
        public bool Interface1Enable => Global.CurrASState == 0;
        public bool Interface2Enable => Global.CurrASState == 1;
        public bool Interface3Enable => Global.CurrASState == 2;
        /// <summary>
        /// Set inside the auto-switch task and cleared on every exit path and in its finally block.
        /// StartAutoChangeSIM returns early while it is true, and the loop checks it at the top of
        /// each cycle.
        /// </summary>
        private bool isChangeSIMing = false;

        #endregion

        #region SIM卡板绑定

        /// <summary>
        /// Opens the binding dialog with no preselection. On OK it removes every existing row whose
        /// board name or device name matches the chosen pair, then appends the pair, so each board
        /// and each device appears in at most one binding. For example, [(A,D1),(B,D2)] plus a new
        /// (A,D2) becomes [(A,D2)]. The change stays in memory until Save rewrites the table.
        /// </summary>
        private void AddSIMCBBinding()
        {
            try
            {
                SIMCBBindingView dg = new SIMCBBindingView("", "");
                dg.Owner = Application.Current.MainWindow;
                bool? dialogResult = dg.ShowDialog();
                if (dialogResult.GetValueOrDefault())
                {
                    string simCBName = dg._viewModel.SelectedSIMCBName.deviceName;
                    string devName = dg._viewModel.SelectedDeviceName.deviceName;

                    // 检查是否存在相同的simCBName
                    for (int i = 0; i < SIMCBBindingList.Count; )
                    {
                        // The index only advances when no row is removed, because RemoveAt shifts
                        // the next row into position i. Advancing after a removal would skip that
                        // row.
                        if (SIMCBBindingList[i].simcbname == simCBName ||
                            SIMCBBindingList[i].devicename == devName)
                        {
                            SIMCBBindingList.RemoveAt(i);  // 如果存在，移除原有数据
                        }
                        else
                        {
                            i++;  // 如果不存在，则继续检查下一个元素
                        }
                    }

                    SIMCBBindingModel simCBBindingModel = new SIMCBBindingModel()
                    {
                        simcbname = simCBName,
                        devicename = devName
                    };

                    SIMCBBindingList.Add(simCBBindingModel);  // 将新数据添加到列表末尾
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the dialog pre-filled with the selected binding. On OK it drops the selected row
        /// first, so the row never counts as a conflict with itself. It then applies the same
        /// board-or-device deduplication as AddSIMCBBinding and appends the result, so an edited
        /// binding moves to the end of the list. Nothing happens when no row is selected.
        /// </summary>
        public void EditSIMCBBinding()
        {
            try
            {
                if (SelectedSIMCBBinding != null)
                {
                    SIMCBBindingView dg = new SIMCBBindingView(SelectedSIMCBBinding.simcbname, SelectedSIMCBBinding.devicename);
                    dg.Owner = Application.Current.MainWindow;
                    bool? dialogResult = dg.ShowDialog();

                    if (dialogResult.GetValueOrDefault())
                    {
                        string simCBName = dg._viewModel.SelectedSIMCBName.deviceName;
                        string devName = dg._viewModel.SelectedDeviceName.deviceName;

                        // This removal must come before the dedup loop. Otherwise an edit that
                        // keeps either name would match the row being edited; that match is then
                        // removed in the loop instead.
                        SIMCBBindingList.Remove(SelectedSIMCBBinding);  // 移除正在编辑的原有数据

                        // 检查是否存在相同的simCBName
                        for (int i = 0; i < SIMCBBindingList.Count;)
                        {
                            if (SIMCBBindingList[i].simcbname == simCBName||
                                SIMCBBindingList[i].devicename == devName)
                            {
                                SIMCBBindingList.RemoveAt(i);  // 如果存在，移除原有数据
                            }
                            else
                            {
                                i++;  // 如果不存在，则继续检查下一个元素
                            }
                        }

                        SIMCBBindingModel simCBBindingModel = new SIMCBBindingModel()
                        {
                            simcbname = simCBName,
                            devicename = devName
                        };

                        SIMCBBindingList.Add(simCBBindingModel);  // 将新数据添加到列表末尾
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation and removes the selected binding only on OK. As with add and edit,
        /// the database is untouched until Save.
        /// </summary>
        private void DeleteSIMCBBinding()
        {
            try
            {
                //询问
                if (SelectedSIMCBBinding != null)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchuxuanzhongbangdingxinxima"), CommonExcute.GetStringByName("tishi"),
                             MessageBoxButton.OKCancel, MessageType.Info) == MessageBoxResult.OK)
                    {
                        SIMCBBindingList.Remove(SelectedSIMCBBinding);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region 自动换卡

        /// <summary>
        /// Counts successful auto-switch cycles for display. It is reset to 0 at the start of each
        /// run and incremented once per cycle that ends with both a CCID and a service provider.
        /// </summary>
        public int AutoChangeCount { get => autoChangeCount; set { autoChangeCount = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Runs repeated SIM-switch cycles until a step fails or isChangeSIMing is cleared. Each
        /// cycle has three steps. First, when a card board is connected, it switches the board with
        /// up to 5 tries one second apart. Second, it reboots the module unless the device type is
        /// in Global.MergeCBList. Third, it polls up to 60 times, three seconds apart, for a CCID
        /// and a provider. A successful cycle waits two more seconds and starts again.
        /// </summary>
        private void StartAutoChangeSIM()
        {
            // Prevents a second run while one is active. The flag itself is only set once the
            // background task starts.
            if (isChangeSIMing)
            {
                return;
            }

            // With no devices there is nothing to switch, so the command does nothing.
            if(Global.DeviceList.Count <= 0)
            {
                return;
            }

            // Runs on a pool thread so the multi-minute loop does not block the UI. Messages and
            // busy flags reach the view through Global.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    isChangeSIMing = true;
                    Global.IsBusy = true;
                    Global.DeviceInfo.IsBusy = true;

                    AutoChangeCount = 0;
                    while (true)
                    {
                        if (!isChangeSIMing)
                        {
                            break;
                        }

                        // The lock is held for the whole cycle, including every Sleep during
                        // polling. Any other code taking RealTimeState.SDKLock waits until the
                        // cycle finishes, which can take up to about three minutes.
                        lock (RealTimeState.SDKLock)
                        {
                            bool result = false;

                            // 1.卡板切卡
                            if (Global.IsCBConnected)
                            {
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuanka");
                                CommonExcute.WriteLog("换卡 --> 卡板换卡");
                                // Up to five attempts with a one-second pause after each failure,
                                // so a board that never answers costs roughly five seconds before
                                // the run stops.
                                for (int i = 0; i < 5; i++)
                                {
                                    CommonExcute.WriteLog("Send SIMCB_SwitchNext()");
                                    result = SmartPhoneBoxSDK.SIMCB_SwitchNext();
                                    CommonExcute.WriteLog("Return SIMCB_SwitchNext " + result.ToString());
                                    if (result)
                                    {
                                        break;
                                    }

                                    Thread.Sleep(1000);
                                }

                                // 如果失败直接终止
                                if (!result)
                                {
                                    // Leaves the while loop, so the run ends and the finally block
                                    // clears the busy flags.
                                    break;
                                }
                            }

                            // 2.模块重启
                            result = false;
                            // For device types listed in Global.MergeCBList the reboot step is
                            // skipped and treated as successful, so polling starts at once.
                            if(Global.MergeCBList.Any(t=>t== Global.DeviceInfo.deviceType))
                            {
                                result = true;
                            }
                            else
                            {
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongqimokuai");
                                CommonExcute.WriteLog("换卡 --> 重启模块");
                                CommonExcute.WriteLog($"Send RebootModule_Multi({Global.DeviceInfo.deviceName})");
                                result = SmartPhoneBoxSDK.RebootModule_Multi(Global.DeviceInfo.deviceName);
                                CommonExcute.WriteLog($"Return RebootModule_Multi {result}");

                            }

                            // 3.模块是否注册
                            if (result)
                            {
                                // Polling budget: 60 passes with a 3000 ms sleep after each
                                // unsuccessful pass gives about 180 seconds.
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongqimokuai");
                                bool isOk = false;
                                // 循环获取状态
                                for (int i = 0; i < 60; i++)
                                {
                                    // 模块重启状态
                                    if (Global.IsBusy && Global.IsDeviceConnected)
                                    {
                                        // Polling continues only while Global.IsBusy is still set
                                        // and the device is still connected. If another part of
                                        // the program clears IsBusy or the device drops, the run
                                        // ends at once without counting the cycle.
                                        IntPtr ptr = new IntPtr();
                                        CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                        bool getResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref ptr);
                                        CommonExcute.WriteLog("Return GetSIMService_Multi " + getResult.ToString());

                                        if (getResult)
                                        {
                                            // 装换为实体
                                            SIMService_t model = new SIMService_t();
                                            // The structure is copied out of native memory before
                                            // Free releases the buffer. Reading ptr after the Free
                                            // call would read released memory.
                                            model = (SIMService_t)Marshal.PtrToStructure(ptr, typeof(SIMService_t));

                                            // 释放内存
                                            SmartPhoneBoxSDK.Free(ptr);

                                            CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(model)}");

                                            // A CCID alone only updates the status message to show
                                            // network registration is in progress. Success needs
                                            // the service provider as well.
                                            if (!string.IsNullOrWhiteSpace(model.sim_ccid))
                                            {
                                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhucewangluo");
                                            }

                                            // Both the CCID and the provider must be non-blank for
                                            // the cycle to count. The break ends polling early,
                                            // and the outer loop then starts the next cycle.
                                            if (!string.IsNullOrWhiteSpace(model.sim_ccid) && !string.IsNullOrWhiteSpace(model.service_provider))
                                            {
                                                isOk = true;
                                                AutoChangeCount++;
                                                CommonExcute.WriteLog($"自动换卡测试成功 次数:[{AutoChangeCount}]");
                                                break;
                                            }
                                        }
                                        // Reached after a failed read or an incomplete result, so
                                        // each unsuccessful pass waits three seconds.
                                        Thread.Sleep(3000);
                                    }
                                    else
                                    {
                                        // The return leaves the task lambda while the lock is
                                        // released normally. The finally block still clears the
                                        // busy flags.
                                        isChangeSIMing = false;
                                        return;

                                    }
                                }

                                // Two-second pause after polling ends, before the success check
                                // and the next cycle.
                                Thread.Sleep(2000);

                                // A cycle whose 60 polls never returned both CCID and provider
                                // ends the whole run.
                                if (!isOk)
                                {
                                    isChangeSIMing = false;
                                    return;
                                }

                            }
                            else
                            {
                                // The reboot call returned false, so the run ends without polling.
                                isChangeSIMing = false;
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Runs on every exit, including returns and exceptions. It resets the re-entry
                    // flag and both busy flags so the UI unblocks.
                    isChangeSIMing = false;
                    Global.DeviceInfo.IsBusy = false;
                    Global.IsBusy = false;
                }
            });
        }
        #endregion

        #region 切卡
        /// <summary>
        /// Performs one manual SIM switch for the current device. Only a connected device for which
        /// CommonExcute.IsMainDevice is true is accepted. It works out the card board, temporarily
        /// resets the scan mode on EV780 devices, switches the board once, and reboots the module
        /// where needed. It then polls for registration, restores the old scan mode when the
        /// operator allows it, resets the board's call count, and reports success or failure in a
        /// dialog.
        /// </summary>
        private void ChangeSIM()
        {
            if (!Global.IsDeviceConnected)
            {
                return;
            }

            if (!CommonExcute.IsMainDevice(Global.DeviceInfo))
                return;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Both busy flags are cleared in the finally block, so every early return
                    // below still unblocks the UI.
                    Global.IsBusy = true;
                    Global.DeviceInfo.IsBusy = true;

                    // These locals stay outside the lock block because the restore step after
                    // registration needs them. result holds the latest AT response text.
                    string result = string.Empty;
                    bool isTempSetNetType = false;
                    string oldNetType = string.Empty;
                    bool registerOk = false;
                    bool canGetCops = false;
                    lock (RealTimeState.SDKLock)
                    {
                        string simCBName = string.Empty;
                        bool isOk = false;
                        // 1.卡板切卡
                        if (Global.MergeCBList.Any(t=>t== Global.DeviceInfo.deviceType))
                        {
                            simCBName = Global.DeviceInfo.deviceName;
                        }
                        else if (Global.SIMCBList.Count > 1 ||
                            (Global.SIMCBList.Count > 0 && Global.BasicDeviceList.Count > 1))
                        {
                            foreach (DeviceInfo item in Global.SIMCBList)
                            {
                                // Any unbound board aborts the switch. The return leaves the whole
                                // task, so the finally block runs but the timer refresh at the end
                                // does not.
                                if (!Global.SIMCBBindingList.Any(t => t.simcbname == item.deviceName))
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingbangdingkabanhouzaikaishihujiao"),
                                       CommonExcute.GetStringByName("cuowu"),
                                                           MessageBoxButton.OK, MessageType.Error);
                                    }));
                                    return;
                                }
                            }
                            // Yields null when the current device has no binding. That null then
                            // fails the check below and shows the no-card-board error.
                            simCBName = Global.SIMCBBindingList.FirstOrDefault(t => t.devicename == Global.DeviceInfo.deviceName)?.simcbname;
                        }
                        else if (Global.IsCBConnected)
                        {
                            simCBName = Global.SIMCBList.FirstOrDefault()?.deviceName;
                        }

                        // A blank board name covers all the cases above where no board was found,
                        // including a missing binding.
                        isOk = !string.IsNullOrWhiteSpace(simCBName);

                        if (!string.IsNullOrWhiteSpace(simCBName))
                        {
                            OtherDeviceUseInfoModel otherDeviceUseInfoModel = Global.OtherDeviceUseInfoList.FirstOrDefault(t => t.simcbname == simCBName);
                            if (otherDeviceUseInfoModel == null)
                            {
                                OtherDeviceUseInfoModel otherDeviceUseNew = new OtherDeviceUseInfoModel();
                                otherDeviceUseNew.simcbname = simCBName;
                            }
                        }

                        // The dialog runs through Dispatcher.Invoke because this code is on a pool
                        // thread and WPF windows must be created on the UI thread.
                        if (!isOk)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("dangqianshebeimeiyoulianjiekaban"),
                               CommonExcute.GetStringByName("cuowu"),
                                                   MessageBoxButton.OK, MessageType.Error);
                            }));
                            return;
                        }

                        bool next = false;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuanka");

                        // Only EV780 devices whose NetType is set and not "0" are handled here.
                        // The old value is remembered so it can be restored after the new SIM
                        // registers.
                        if (Global.DeviceInfo.deviceType == DeviceType.EV780 &&
                            !string.IsNullOrWhiteSpace(Global.DeviceInfo.NetType) && Global.DeviceInfo.NetType != "0")
                        {
                            isTempSetNetType = true;
                            oldNetType = Global.DeviceInfo.NetType;
                        }

                        // 先将制式设置成自动
                        if (isTempSetNetType)
                        {
                            // Sets nwscanmode to 0 with up to three attempts one second apart. A
                            // response containing "ok" in any case counts as success and updates
                            // NetType to "0". If all three fail, NetType is unchanged and the
                            // switch still goes ahead.
                            for (int i = 0; i < 3; i++)
                            {
                                IntPtr tempResult = new IntPtr();
                                CommonExcute.WriteLog($"ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},AT+QCFG=\"nwscanmode\",0)");
                                tempResult = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, "AT+QCFG=\"nwscanmode\",0");
                                // The response is copied into a managed string before Free
                                // releases the native buffer that the SDK returned.
                                result = Marshal.PtrToStringAnsi(tempResult);
                                SmartPhoneBoxSDK.Free(tempResult);
                                CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{result}]");

                                if (result.ToLower().Contains("ok"))
                                {
                                    Global.DeviceInfo.NetType = "0";
                                    break;
                                }

                                Thread.Sleep(1000);
                            }
                        }
                        CommonExcute.WriteLog("换卡 --> 卡板换卡");
                        CommonExcute.WriteLog($"Send SIMCB_SwitchNext_Multi({simCBName})");
                        // A single attempt, unlike the five retries in the auto-switch loop. A
                        // false result goes straight to the switch-failed dialog.
                        next = SmartPhoneBoxSDK.SIMCB_SwitchNext_Multi(simCBName);
                        CommonExcute.WriteLog("Return SIMCB_SwitchNext_Multi " + next.ToString());

                        if (next)
                        {
                            // 2.模块重启
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongqimokuai");
                            bool reboot = false;
                            // 如果是蓝牙模块，跳过重启
                            if (Global.DeviceInfo.isBtDevice ||
                                Global.DeviceInfo.deviceType == DeviceType.EV785 ||
                                Global.DeviceInfo.deviceType == DeviceType.EV785B ||
                                Global.DeviceInfo.deviceType == DeviceType.EV780MC||
                                Global.DeviceInfo.deviceType == DeviceType.EV785C)
                            {
                                // For Bluetooth devices and the listed EV785, EV785B, EV780MC and
                                // EV785C types, the reboot is skipped and treated as successful.
                                reboot = true;
                            }
                            else
                            {
                                CommonExcute.WriteLog("换卡 --> 重启模块");
                                CommonExcute.WriteLog($"Send RebootModule_Multi({Global.DeviceInfo.deviceName})");
                                reboot = SmartPhoneBoxSDK.RebootModule_Multi(Global.DeviceInfo.deviceName);
                                CommonExcute.WriteLog($"Return RebootModule_Multi {reboot}");
                            }

                            // 3.模块是否注册
                            if (reboot)
                            {
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongqimokuai");
                                // Ensures CheckCloudManageSIMPin runs only once per switch, even
                                // though the CCID is seen on several polling passes.
                                bool getCCIDOk = false;

                                // 循环获取状态
                                for (int i = 0; i < 60; i++)
                                {
                                    // 模块重启状态
                                    if (Global.IsBusy && Global.IsDeviceConnected)
                                    {
                                        // The same 60-pass, three-second polling as the
                                        // auto-switch loop, for about 180 seconds at most. It
                                        // stops early once both CCID and provider are present.
                                        IntPtr ptr = new IntPtr();
                                        CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                        bool getResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref ptr);
                                        CommonExcute.WriteLog("Return GetSIMService_Multi " + getResult.ToString());

                                        if (getResult)
                                        {
                                            // 装换为实体
                                            SIMService_t model = new SIMService_t();
                                            model = (SIMService_t)Marshal.PtrToStructure(ptr, typeof(SIMService_t));

                                            // 释放内存
                                            SmartPhoneBoxSDK.Free(ptr);

                                            CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(model)}");

                                            // 是否注册
                                            if (!string.IsNullOrWhiteSpace(model.sim_ccid))
                                            {

                                                // A CCID alone marks the SIM as registered and
                                                // stores it on the device. Polling continues until a
                                                // provider also appears. If that never happens, the
                                                // not-registered-on-network dialog is shown instead
                                                // of the reboot-failed one.
                                                Global.DeviceInfo.CCID = model.sim_ccid;
                                                if (!getCCIDOk)
                                                {
                                                    //去云平台冻结
                                                    CommonExcute.CheckCloudManageSIMPin(Global.DeviceInfo);
                                                    getCCIDOk = true;
                                                }

                                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhucewangluo");
                                                registerOk = true;
                                            }

                                            // With both values present, the SIM is registered and
                                            // the operator can be queried, so the loop ends.
                                            if (!string.IsNullOrWhiteSpace(model.sim_ccid) && !string.IsNullOrWhiteSpace(model.service_provider))
                                            {
                                                Global.DeviceInfo.CCID = model.sim_ccid;
                                                if (!getCCIDOk)
                                                {
                                                    //去云平台冻结
                                                    CommonExcute.CheckCloudManageSIMPin(Global.DeviceInfo);
                                                    getCCIDOk = true;
                                                }

                                                registerOk = true;
                                                canGetCops = true;
                                                break;
                                            }
                                        }
                                        Thread.Sleep(3000);
                                    }
                                    else
                                    {
                                        // Polling stopped because IsBusy was cleared or the device
                                        // disconnected. The task ends silently, without a result
                                        // dialog.
                                        return;
                                    }
                                }
                                // registerOk false means no CCID appeared in any of the 60 passes,
                                // which is reported as a reboot failure.
                                if (!registerOk)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("chongqimokuaishibai"),
                                        CommonExcute.GetStringByName("cuowu"),
                                                            MessageBoxButton.OK, MessageType.Error);
                                    }));
                                    return;
                                }

                                // A CCID was seen but never a provider, which is reported as a
                                // network registration failure.
                                if (!canGetCops)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("zhucewangluoshibai"),
                                        CommonExcute.GetStringByName("cuowu"),
                                                            MessageBoxButton.OK, MessageType.Error);
                                    }));
                                    return;
                                }

                                // Restores the remembered scan mode only if the new SIM's operator
                                // permits it. "at+cops?" is queried up to three times, one second
                                // apart. The first response line containing "cops" and a double
                                // quote supplies the operator name.
                                if (isTempSetNetType)
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        bool getOperator = false;
                                        IntPtr tempResult = new IntPtr();
                                        CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo?.deviceName},at+cops?)");
                                        tempResult = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo?.deviceName, "at+cops?");
                                        result = Marshal.PtrToStringAnsi(tempResult);
                                        SmartPhoneBoxSDK.Free(tempResult);
                                        CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{result}]");
                                        if (!string.IsNullOrWhiteSpace(result))
                                        {
                                            // Carriage returns are stripped so each line of the AT
                                            // response can be tested on its own.
                                            foreach (string item in result.Replace("\r", "").Split('\n').ToList())
                                            {
                                                if (item.ToLower().Contains("cops") && item.Split('"').Count() > 1)
                                                {
                                                    // Takes the text between the first pair of quotes.
                                                    // For the line +COPS: 0,0,"NAME",7, Split('"') gives
                                                    // [+COPS: 0,0,, NAME, ,7], so index 1 is NAME.
                                                    Global.DeviceInfo.OperatorType = item.Split('"')[1];
                                                    getOperator = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (getOperator)
                                        {
                                            break;
                                        }
                                        Thread.Sleep(1000);
                                    }

                                    // Restores only when the operator is known and its list
                                    // contains the old mode. For example, an old NetType of "3"
                                    // with the value "0,6,8,3" passes and nwscanmode 3 is reissued
                                    // up to three times. Otherwise the device stays on mode 0.
                                    if (!string.IsNullOrWhiteSpace(Global.DeviceInfo.OperatorType) &&
                                        OperatorNetList.Any(t => t.key == Global.DeviceInfo.OperatorType && t.value.Contains(oldNetType)))
                                    {
                                        for (int i = 0; i < 3; i++)
                                        {
                                            IntPtr tempResult = new IntPtr();
                                            CommonExcute.WriteLog($"ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},AT+QCFG=\"nwscanmode\",{oldNetType})");
                                            tempResult = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, "AT+QCFG=\"nwscanmode\"," + oldNetType);
                                            result = Marshal.PtrToStringAnsi(tempResult);
                                            SmartPhoneBoxSDK.Free(tempResult);
                                            CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{result}]");

                                            if (result.ToLower().Contains("ok"))
                                            {
                                                Global.DeviceInfo.NetType = oldNetType;
                                                break;
                                            }

                                            Thread.Sleep(1000);
                                        }
                                    }
                                }

                                // 切卡成功
                                OtherDeviceUseInfoModel otherDeviceUseInfoModel = Global.OtherDeviceUseInfoList.FirstOrDefault(t => t.simcbname == simCBName);
                                // After a successful switch, the call count stored for this board
                                // is reset to 0 and persisted, and the change is logged.
                                if (otherDeviceUseInfoModel != null)
                                {
                                    otherDeviceUseInfoModel.cbcallcount = 0;
                                    Config.UpdateOtherDeviceUseInfo(otherDeviceUseInfoModel);
                                    CommonExcute.WriteLog($"Update SwitchSIM Count = {model?.autoswitchsimenable}");
                                }


                                // InitOperatorInfo runs on the UI thread together with the success
                                // dialog, so Global operator state is rebuilt before the user sees
                                // success.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    Global.InitOperatorInfo();

                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huankachenggong"),
                                    CommonExcute.GetStringByName("tishi"),
                                    MessageBoxButton.OK, MessageType.Info);
                                }));


                            }
                            else
                            {
                                // Reached when the reboot call returned false.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huankashibai"),
                                    CommonExcute.GetStringByName("cuowu"),
                                                        MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                        }
                        else
                        {
                            // Reached when SIMCB_SwitchNext_Multi returned false.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("huankashibai"),
                               CommonExcute.GetStringByName("cuowu"),
                                                   MessageBoxButton.OK, MessageType.Error);
                            }));
                        }
                    }

                    // Reached only when no early return fired. It clears the cached service name
                    // and forces one timer tick so Global state is refreshed at once instead of on
                    // the next tick.
                    Global.SIMServiceName = string.Empty;
                    Global.OnTimerTick(null, null);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                    Global.DeviceInfo.IsBusy = false;
                }
            });

        }
        #endregion

        #region 待接话音
        /// <summary>
        /// Plays the error audio saved under SoftwareAudio, which is stored by base name with no
        /// extension. A blank name or a missing file does nothing.
        /// </summary>
        private void PlayError()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(WaitTransferErrorAudio))
                {
                    string path = $"SoftwareAudio\\{WaitTransferErrorAudio}";
                    if (File.Exists(path))
                    {
                        CommonExcute.PlayAudio(path);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes the stored error audio. A failure to delete is swallowed, and the name is
        /// cleared as long as the file existed. If the file is already gone, the name is kept.
        /// Either way the change reaches the configuration only on Save.
        /// </summary>
        private void DeleteError()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(WaitTransferErrorAudio))
                {
                    string path = $"SoftwareAudio\\{WaitTransferErrorAudio}";
                    if (File.Exists(path))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch
                        {
                        }
                        WaitTransferErrorAudio = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Lets the user pick an .mp3 or .wav file. The name before the last dot becomes
        /// WaitTransferErrorAudio, and the file is copied, overwriting, to SoftwareAudio under that
        /// extensionless name. For example, ring.mp3 becomes SoftwareAudio\ring. A name with no dot
        /// makes LastIndexOf return -1, and Substring then throws; that exception is logged.
        /// </summary>
        private void SelectAudioError()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("yinpinwenjian")}|*.mp3;*.wav";
                fileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                bool? result = fileDialog.ShowDialog();
                if (result.GetValueOrDefault())
                {
                    WaitTransferErrorAudio = fileDialog.SafeFileName.Substring(0, fileDialog.SafeFileName.LastIndexOf('.'));

                    // 复制文件
                    string path = $"SoftwareAudio\\{WaitTransferErrorAudio}";
                    // The copy runs after the property is set. If the copy throws, the property
                    // already names a file that may not exist, and Play then silently does
                    // nothing.
                    File.Copy(fileDialog.FileName, path, true);
                }
            }
            catch (Exception ex)
            {
               CommonExcute.WriteException(ex);
            }
        }


        #endregion

        #region 待接话音
        /// <summary>
        /// Validates WaitTime only when ASIsEnable is set. An empty value is accepted, and a
        /// non-empty value must pass StringIsNumber. An exception inside the check is logged and
        /// the method still returns true.
        /// </summary>
        private bool SaveCheck()
        {
            try
            {
                if (ASIsEnable)
                {
                    if (!string.IsNullOrWhiteSpace(WaitTime) && !CommonExcute.StringIsNumber(WaitTime))
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("dengdaizhuanjieshijianzhinengweizhenshu"),
                       CommonExcute.GetStringByName("cuowu"),
                                           MessageBoxButton.OK, MessageType.Error);
                        return false;
                    }
                }
          
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return true;
        }
        /// <summary>
        /// Plays the main wait-transfer audio from SoftwareAudio by its extensionless name. A blank
        /// name or a missing file does nothing.
        /// </summary>
        private void Play()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(WaitTransferAudio))
                {
                    string path = $"SoftwareAudio\\{WaitTransferAudio}";
                    if (File.Exists(path))
                    {
                        CommonExcute.PlayAudio(path);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Stops whatever CommonExcute is currently playing, whichever of the two audio settings
        /// started it.
        /// </summary>
        private void Stop()
        {
            try
            {
                CommonExcute.StopAudio();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Same rules as DeleteError for the main wait-transfer audio. Delete errors are ignored,
        /// and the name is cleared only if the file existed.
        /// </summary>
        private void Delete()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(WaitTransferAudio))
                {
                    string path = $"SoftwareAudio\\{WaitTransferAudio}";
                    if (File.Exists(path))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch
                        {
                        }
                        WaitTransferAudio = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Same selection and copy flow as SelectAudioError, but writes WaitTransferAudio.
        /// </summary>
        private void SelectAudio()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("yinpinwenjian")}|*.mp3;*.wav";
                fileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                bool? result = fileDialog.ShowDialog();
                if (result.GetValueOrDefault())
                {
                    WaitTransferAudio = fileDialog.SafeFileName.Substring(0, fileDialog.SafeFileName.LastIndexOf('.'));

                    // 复制文件
                    string path = $"SoftwareAudio\\{WaitTransferAudio}";
                    File.Copy(fileDialog.FileName, path, true);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Rebuilds every bound property from Global.PeripheralStateInfo and reloads the bindings.
        /// TaskList offers keys 0 to 2; LastTaskList offers keys 1 and 2, for the second and third
        /// tasks. Any exception, such as a non-numeric or out-of-range task key, is logged and
        /// skips the remaining assignments, including SearchSIMCBBinding.
        /// </summary>
        private void Init()
        {
            try
            {
                // 初始化数据源
                List<KeyValueInfo> source1 = new List<KeyValueInfo>();
                source1.Add(new KeyValueInfo() { key = "0", value = CommonExcute.GetStringByName("zhuanjierengong") });
                source1.Add(new KeyValueInfo() { key = "1", value = CommonExcute.GetStringByName("tonghuafangyin") });
                source1.Add(new KeyValueInfo() { key = "2", value = "AI" });
                TaskList = source1;

                List<KeyValueInfo> source2 = new List<KeyValueInfo>();
                source2.Add(new KeyValueInfo() { key = "1", value = CommonExcute.GetStringByName("tonghuafangyin") });
                source2.Add(new KeyValueInfo() { key = "2", value = "AI" });
                LastTaskList = source2;

                // Save later writes the edited values into this same model reference before
                // persisting it.
                model = Global.PeripheralStateInfo;
                // 自动切卡接口
                AutoSwitchSIMEnable = model.autoswitchsimenable;
                // Each interface device is resolved by name from Global.DeviceList. It is null
                // when the stored name is blank or that device is no longer listed. The setters
                // clear a duplicate from the other interfaces as each one is assigned.
                Interface1Device = Global.DeviceList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(model.interfaceone) && t.deviceName == model.interfaceone);
                Interface2Device = Global.DeviceList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(model.interfacetwo) && t.deviceName == model.interfacetwo);
                Interface3Device = Global.DeviceList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(model.interfacethree) && t.deviceName == model.interfacethree);

                // 任务1,2,3
                TaskOne = !string.IsNullOrWhiteSpace(model.taskone) ? source1[Convert.ToInt32(model.taskone)] : null;
                // Task one indexes source1 directly by key, so "2" gives the AI entry. Tasks two
                // and three subtract 1 because source2 starts at key "1": "2" gives index 1, which
                // is also AI. A key of "0" would give index -1 and throw.
                TaskTwo = !string.IsNullOrWhiteSpace(model.tasktwo) ? source2[Convert.ToInt32(model.tasktwo) - 1] : null;
                TaskThree = !string.IsNullOrWhiteSpace(model.taskthree) ? source2[Convert.ToInt32(model.taskthree) - 1] : null;

                // 待接话音
                ASIsEnable = model.asisenable;
                // WaitTime is kept as text. SaveCheck validates it only when assisted transfer is
                // enabled.
                WaitTime = model.waittime;
                WaitTransferAudio = model.waittransferaudio;

                // 备注
                Remark = model.remark;
                // May not keep the stored value, because the setter replaces it with the cloud
                // count when TempCloudManage is enabled.
                CBCallCountSwitchSIM = model.cbcallcountswitchsim;

                // 待接话音错误
                WaitTransferErrorAudio = model.waittransfererroraudio;

                // 是否使用假性接通
                UseMultiCBEnable = model.usemulticbenable;

                // Runs last, so a failure earlier in Init leaves the previous binding list in
                // place.
                SearchSIMCBBinding();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Saves only if SaveCheck passes. It copies every property into model and persists it with
        /// UpdatePeriPheralState. Only when that returns true is the simcbbinding table rewritten
        /// and Global.SIMCBBindingList replaced. A failed update leaves both the table and Global
        /// unchanged and shows the failure message.
        /// </summary>
        private void Save()
        {
            try
            {
                if (SaveCheck())
                {
                    // 自动切卡
                    model.autoswitchsimenable = AutoSwitchSIMEnable;
                    model.interfaceone = Interface1Device?.deviceName;
                    model.interfacetwo = Interface2Device?.deviceName;
                    model.interfacethree = Interface3Device?.deviceName;

                    // 任务1,2,3
                    model.taskone = TaskOne?.key ?? "";
                    model.tasktwo = TaskTwo?.key ?? "";
                    model.taskthree = TaskThree?.key ?? "";

                    // 待接话音
                    model.asisenable = ASIsEnable;
                    model.waittime = WaitTime;
                    model.waittransferaudio = WaitTransferAudio;

                    // 备注
                    model.remark = Remark;
                    model.cbcallcountswitchsim = CBCallCountSwitchSIM;

                    // 待接话音错误
                    model.waittransfererroraudio = WaitTransferErrorAudio;

                    // 是否使用假性接通
                    model.usemulticbenable = UseMultiCBEnable;

                    if (Config.UpdatePeriPheralState(model))
                    {
                        // 删除所有的绑定信息
                        SQLiteCommon.ExecuteSql($"delete from simcbbinding");


                        foreach(var item in SIMCBBindingList)
                        {
                            // Single quotes in each name are doubled so the value stays inside its
                            // SQL string literal. A null name becomes an empty string between the
                            // quotes.
                            SQLiteCommon.ExecuteSql($"insert into simcbbinding(simcbname,devicename) values('{item.simcbname?.Replace("'", "''")}','{item.devicename?.Replace("'", "''")}')");
                        }
                        // ToList publishes a new list, so later edits to the observable collection
                        // do not reach Global until the next Save.
                        Global.SIMCBBindingList = SIMCBBindingList.ToList();

                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"),
                                       CommonExcute.GetStringByName("tishi"),
                                    MessageBoxButton.OK, MessageType.Info);
                    }
                    else
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"),
                                       CommonExcute.GetStringByName("tishi"),
                        MessageBoxButton.OK, MessageType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region 切换接口
        /// <summary>
        /// Selects audio-switch channel port on a pool thread. If port already equals
        /// Global.CurrASState, nothing is sent. CurrASState and the enable flags change only when
        /// the SDK call returns true. Unlike the SIM methods, this leaves Global.DeviceInfo.IsBusy
        /// untouched.
        /// </summary>
        private void SwitchInterface(int port)
        {
            // 切换需要的时间较长将线程剥离
            Task.Factory.StartNew(() =>
            {
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiqiehuan");
                try
                {
                    if (port != Global.CurrASState)
                    {
                        bool ret = false;
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog($"Send AudioSwich_SetCurChannel({port})");
                            // Convert.ToByte accepts the command values 0 to 2. The SDK call runs
                            // inside SDKLock so it cannot interleave with other SDK traffic.
                            ret = SmartPhoneBoxSDK.AudioSwich_SetCurChannel(Convert.ToByte(port));
                            CommonExcute.WriteLog($"Return AudioSwich_SetCurChannel {ret}");

                        }
                        if (ret)
                        {
                            Global.CurrASState = port;
                            RaiseInterface();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Loads every row of simcbbinding into a new collection and replaces the whole property,
        /// so the view rebinds to the fresh list. A DBNull column becomes an empty string through
        /// ToString.
        /// </summary>
        private void SearchSIMCBBinding()
        {
            try
            {
                var dt = SQLiteCommon.GetDataTableBySql($"select * from simcbbinding");

                var resultData = new ObservableCollection<SIMCBBindingModel>();
                foreach(DataRow dr in dt.Rows)
                {
                    SIMCBBindingModel model = new SIMCBBindingModel();
                    model.simcbname = dr["simcbname"].ToString();
                    model.devicename = dr["devicename"].ToString();

                    resultData.Add(model);
                }

                SIMCBBindingList = resultData;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Raises change notifications for the three computed Interface*Enable properties so the
        /// view re-reads Global.CurrASState.
        /// </summary>
        public void RaiseInterface()
        {
            RaisePropertyChanged(nameof(Interface1Enable));
            RaisePropertyChanged(nameof(Interface2Enable));
            RaisePropertyChanged(nameof(Interface3Enable));
        }
        #endregion

        #region 属性
        DeviceInfo interface1Device;
        /// <summary>
        /// Assigning a device clears any other interface that holds a device with the same name, so
        /// one device never sits on two interfaces. For example, setting Interface1 to D1 while
        /// Interface2 is D1 sets Interface2 to null. Assigning null skips the checks, which ends
        /// the chain of nested setter calls.
        /// </summary>
        public DeviceInfo Interface1Device { get => interface1Device; set { interface1Device = value; RaisePropertyChanged(); if (value != null) { if (value.deviceName == Interface2Device?.deviceName) { Interface2Device = null; } if (value.deviceName == Interface3Device?.deviceName) { Interface3Device = null; } } } }
        DeviceInfo interface2Device;
        public DeviceInfo Interface2Device { get => interface2Device; set { interface2Device = value; RaisePropertyChanged(); if (value != null) { if (value.deviceName == Interface1Device?.deviceName) { Interface1Device = null; } if (value.deviceName == Interface3Device?.deviceName) { Interface3Device = null; } } } }
        DeviceInfo interface3Device;
        public DeviceInfo Interface3Device { get => interface3Device; set { interface3Device = value; RaisePropertyChanged(); if (value != null) { if (value.deviceName == Interface1Device?.deviceName) { Interface1Device = null; } if (value.deviceName == Interface2Device?.deviceName) { Interface2Device = null; } } } }

        List<KeyValueInfo> taskList;
        /// <summary>
        /// Choices for the first task, keys 0 to 2. Init builds it from localized strings on each
        /// navigation.
        /// </summary>
        public List<KeyValueInfo> TaskList { get => taskList; set { taskList = value; RaisePropertyChanged(); } }

        List<KeyValueInfo> lastTaskList;
        /// <summary>
        /// Choices for the second and third tasks, keys 1 and 2 only. This is why Init subtracts 1
        /// when indexing it.
        /// </summary>
        public List<KeyValueInfo> LastTaskList { get => lastTaskList; set { lastTaskList = value; RaisePropertyChanged(); } }


        KeyValueInfo taskOne;
        public KeyValueInfo TaskOne { get => taskOne; set { taskOne = value; RaisePropertyChanged(); } }

        KeyValueInfo taskTwo;
        public KeyValueInfo TaskTwo { get => taskTwo; set { taskTwo = value; RaisePropertyChanged(); } }

        KeyValueInfo taskThree;
        public KeyValueInfo TaskThree { get => taskThree; set { taskThree = value; RaisePropertyChanged(); } }

        bool useMultiCBEnable;
        public bool UseMultiCBEnable
        {
            get => useMultiCBEnable;
            set { useMultiCBEnable = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Backs AutoSwitchSIMEnable. The setter may store a different value from the one assigned.
        /// </summary>
        bool autoswitchsimenable;
        public bool AutoSwitchSIMEnable
        {
            get => autoswitchsimenable;
            set
            { 
                autoswitchsimenable = value;
                // When the temporary cloud settings are enabled and DHBSwitchSIMCount is not
                // blank, the assigned value is ignored. A count of 0 forces false and any other
                // number forces true, so "5" gives true. A non-numeric count makes Convert.ToInt32
                // throw inside the setter.
                if (Global.TempCloudManage.IsEnable && !string.IsNullOrWhiteSpace(Global.TempCloudManage.DHBSwitchSIMCount))
                {
                    if(Convert.ToInt32(Global.TempCloudManage.DHBSwitchSIMCount) == 0)
                    {
                        autoswitchsimenable = false;

                    }
                    else
                    {
                        autoswitchsimenable = true;

                    }
                }
                RaisePropertyChanged(); 
            }
        }

        bool asIsEnable;
        public bool ASIsEnable { get => asIsEnable; set { asIsEnable = value; RaisePropertyChanged(); } }

        string waitTime;
        /// <summary>
        /// Kept as a string so the text box can hold any input until SaveCheck validates it.
        /// </summary>
        public string WaitTime { get => waitTime; set { waitTime = value; RaisePropertyChanged(); } }

        string waitTransferAudio;
        /// <summary>
        /// Holds the extensionless file name under SoftwareAudio, not a full path. Play and Delete
        /// build the path from it.
        /// </summary>
        public string WaitTransferAudio { get => waitTransferAudio; set { waitTransferAudio = value; RaisePropertyChanged(); } }

        string remark;
        public string Remark { get => remark; set { remark = value; RaisePropertyChanged(); } }

        string waitTransferErrorAudio;
        public string WaitTransferErrorAudio { get => waitTransferErrorAudio; set { waitTransferErrorAudio = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Backs CBCallCountSwitchSIM, which the setter may override.
        /// </summary>
        int cbCallCountSwitchSIM;
        public int CBCallCountSwitchSIM
        {
            get => cbCallCountSwitchSIM;
            set
            {
                cbCallCountSwitchSIM = value;
                // With cloud settings enabled and a non-blank DHBSwitchSIMCount, that count
                // replaces the assigned value, so "5" stores 5 whatever the user typed. A
                // non-numeric count throws from the setter.
                if (Global.TempCloudManage.IsEnable && !string.IsNullOrWhiteSpace(Global.TempCloudManage.DHBSwitchSIMCount))
                {
                    cbCallCountSwitchSIM = Convert.ToInt32(Global.TempCloudManage.DHBSwitchSIMCount);
               }

                
                RaisePropertyChanged(); 
            }
        }
        private int autoChangeCount;

        /// <summary>
        /// The in-memory binding list edited by the add, edit and delete commands. Only Save
        /// persists it.
        /// </summary>
        private ObservableCollection<SIMCBBindingModel> simCBBindingList;

        public ObservableCollection<SIMCBBindingModel> SIMCBBindingList { get => simCBBindingList; set { simCBBindingList = value; RaisePropertyChanged(); } }
        private SIMCBBindingModel selectedSIMCBBinding;

        /// <summary>
        /// The binding selected in the view. Edit and delete act on it and do nothing while it is
        /// null.
        /// </summary>
        public SIMCBBindingModel SelectedSIMCBBinding { get => selectedSIMCBBinding; set { selectedSIMCBBinding = value; RaisePropertyChanged(); } }



        #endregion

        /// <summary>
        /// Set by Init from Global.PeripheralStateInfo. Save writes the edited fields into it
        /// before calling UpdatePeriPheralState.
        /// </summary>
        PeripheralModel model;

        /// <summary>
        /// Reloads everything on each visit, so unsaved edits from an earlier visit are discarded.
        /// The interface flags are refreshed only when the audio switch is connected.
        /// </summary>
        public void OnNavigatedTo()
        {
            Init();
            if (Global.IsASConnected)
            {
                RaiseInterface();
            }
        }

        /// <summary>
        /// Always allows leaving the page without prompting, even with unsaved changes.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }
    }
}
