/*
 * Runs a firmware upgrade of the connected device over one of three paths chosen by an integer. It
 * loads the device's basic audio settings together with per-model slider maxima, and copies saved
 * configuration into bindable properties. The remaining properties raise change notifications; the
 * network-mode checks and the sound card selection also send commands to the device. UpdateDevice
 * and InitBasicSet block with Thread.Sleep retries and show dialogs through
 * Application.Current.Dispatcher.Invoke. Most SmartPhoneBoxSDK calls here are made inside
 * RealTimeState.SDKLock so they do not interleave with other SDK users. InitBasicSet calls
 * InitMaxValue first, so the maxima are in place before the channel and local values read from the
 * device are assigned.
 */
using System;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using System.Collections.ObjectModel;
using SmartPhoneBoxApp.Infrastructure;
using System.Runtime.InteropServices;
using io = System.IO;
using System.Windows.Threading;
using System.Linq;
using System.Collections.Generic;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// AutoRepairViewModel
    /// </summary>
    public partial class AutoRepairViewModel : GalaSoft.MvvmLight.ViewModelBase, INavigate
    {

        /// <summary>
        /// updateType selects the transfer: 0 streams the file in chunks through ISPSDK, 1 erases
        /// and downloads through the GDSDK IAP calls, and 2 hands the file path to
        /// SmartPhoneBoxSDK.Update784_Multi. Any other value only sets the busy and updating flags.
        /// Exceptions from any path are logged and not rethrown, and the finally block clears
        /// Global.IsUpdateing on every exit, including the early return inside the chunk loop.
        /// </summary>
        private void UpdateDevice(string updateFile, int updateType = 0)
        {
            try
            {
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishengji");

                Global.IsUpdateing = true;

                // All three transfer paths first send UpgradeControl_Multi for the current device
                // name. Its return value is only logged, so the chosen path runs whether or not
                // that call reports success.
                if (updateType == 0 || updateType == 1 || updateType == 2)
                {
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog($"Send UpgradeControl_Multi({Global.DeviceInfo.deviceName})");
                        var b = SmartPhoneBoxSDK.UpgradeControl_Multi(Global.DeviceInfo.deviceName);
                        CommonExcute.WriteLog("Return UpgradeControl_Multi " + b);
                    }
                }
                if (updateType == 0)
                {
                    // The port is closed here so that the open loop below always starts from a
                    // closed port.
                    ISPSDK.SetInterface();
                    ISPSDK.ClosePort();

                    bool flag = false;
                    // Makes up to 60 attempts one second apart, so about a minute in all. The loop
                    // breaks only once CheckUSBLink reports a link. flag keeps the result of the
                    // last OpenPort call, so a port that opened on the final attempt without a
                    // link still lets the transfer start.
                    for (int j = 0; j < 60; j++)
                    {
                        // Logs every fifth attempt (j = 5, 10, … 55) to keep the log short during
                        // a long wait.
                        if (j > 0 && j % 5 == 0)
                        {
                            CommonExcute.WriteLog($"正在{j}次打开USB升级连接 {flag} ISPSDK.OpenPort");
                        }
                        flag = ISPSDK.OpenPort(false);
                        if (ISPSDK.CheckUSBLink())
                        {
                            CommonExcute.WriteLog($"第{j}次打开USB升级连接成功 {flag} ISPSDK.OpenPort");

                            // SyncPackno runs once the link is up and before any firmware data is
                            // sent.
                            ISPSDK.SyncPackno();
                            break;
                        }
                        Thread.Sleep(1000);
                    }

                    // A false flag means no OpenPort call succeeded on the last attempt; the else
                    // branch below then shows an error dialog and nothing is sent.
                    if (flag)
                    {
                        string md12 = "", md27 = "";
                        byte[] bytes;

                        UpadteModel updateInfo = new UpadteModel();
                        {
                            // The boot version and device ID are read only so they can be written
                            // to the log next to the file name.
                            md12 = ISPSDK.GetDeviceVersion().ToString();
                            md27 = ISPSDK.GetDeviceID().ToString();
                            CommonExcute.WriteLog($"升级固件=[{updateFile}] BootVersion={md12} DevierID={md27}");
                            bytes = null;
                            //读取文件
                            using (var fs = new io.FileStream(updateFile, io.FileMode.Open,io. FileAccess.Read))
                            {
                                // Loads the whole file into memory. The loop handles Read
                                // returning fewer bytes than asked, and it stops if Read returns 0
                                // before the expected length.
                                bytes = new byte[fs.Length];
                                int length = (int)fs.Length;
                                var offset = 0;
                                while (length > 0)
                                {
                                    var num = fs.Read(bytes, offset, length);
                                    if (num == 0)
                                    {
                                        break;
                                    }
                                    offset += num;
                                    length -= num;
                                }

                                length = bytes.Length;
                            }
                            // updateInfo is the one object shared by every retry pass.
                            // isUpdateSeccuess starts true and is only changed by the failure
                            // handlers, which copy isContinue into it. The value it holds after
                            // the loops decides whether a problem report is sent.
                            updateInfo.isContinue = false;
                            updateInfo.isUpdateSeccuess = true;
                            int resendCount = 0;
                            ChanBaoComputer chanBaoComputer;
                            // Each pass builds a new ChanBaoComputer around the same updateInfo
                            // and resets isContinue to false. Another pass happens only if
                            // something during the pass sets isContinue back to true, such as the
                            // 254 result below. Each pass restarts the transfer from offset 0.
                            do
                            {
                                chanBaoComputer = new ChanBaoComputer();
                                chanBaoComputer.info = updateInfo;
                                chanBaoComputer.info.isContinue = false;
                                chanBaoComputer.isCheckResendFlag = false;

                                //USB升级
                                for (int i = 0; i < bytes.Length;)
                                {
                                    // The chunk size is the smaller of 64 and the bytes left.
                                    // Example for a 150-byte file where each call returns 64:
                                    // offsets 0 and 64 send 64 bytes each, and offset 128 sends
                                    // the last 22.
                                    var length = bytes.Length - i >= 64 ? 64 : bytes.Length - i;
                                    //每次取64bytes数据升级
                                    byte[] buff = bytes
                                       .Skip(i)
                                       .Take(length)
                                       .ToArray();

                                    // UpdateAPROM receives the total size, the current offset and
                                    // the chunk. Its return value steers the loop: 0 ends the
                                    // transfer, 255 and 254 are handled as failures, and any other
                                    // value is added to i as the advance.
                                    long ntemp = 0;
                                    try
                                    {
                                        //升级函数
                                        ntemp = ISPSDK.UpdateAPROM(0, (uint)bytes.Length, (uint)i, buff);
                                        // Progress is computed from the offset before it advances,
                                        // so it stays below 1.0. For the 150-byte example the last
                                        // value is 128/150 ≈ 0.853.
                                        Global.IndicateProgressValue = (double)i / (double)(bytes.Length);
                                        // resendCount is declared outside both loops, so the cap
                                        // of 100 applies to the whole upgrade and not to each
                                        // chunk. The 255 and 254 results below also add to this
                                        // count.
                                        while (resendCount < 100 && ISPSDK.CheckResendFlag())
                                        {
                                            ISPSDK.CMDResend();
                                            CommonExcute.WriteLog($"固件更新内容重发: bytes.Length = {bytes.Length} , i = {i} ISPSDK.CMDResend");
                                            resendCount++;
                                        }
                                        // Reaching the cap returns from UpdateDevice at once,
                                        // which skips the ClosePort and the failure report after
                                        // the loops.
                                        if (resendCount >= 100)
                                        {
                                            CommonExcute.WriteLog($"固件更新内容发送100次失败,退出升级 ISPSDK.CMDResend");
                                            return;
                                        }
                                        // For a result of 255, ShowCheckFailed runs on the UI
                                        // thread and the shared resend count is increased.
                                        if (ntemp == 255)
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(chanBaoComputer.ShowCheckFailed));
                                            CommonExcute.WriteLog($"完整性校验ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");
                                            resendCount++;
                                        }
                                        else if (ntemp == 254)
                                        {
                                            // For a result of 254, isContinue and isUpdateSeccuess
                                            // are set true and isCheckResendFlag breaks the chunk
                                            // loop. The code below then reconnects and starts
                                            // another pass from offset 0.
                                            chanBaoComputer.info.isContinue = true;
                                            chanBaoComputer.info.isUpdateSeccuess = chanBaoComputer.info.isContinue;
                                            chanBaoComputer.isCheckResendFlag = true;
                                            CommonExcute.WriteLog($"固件传输ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");
                                            resendCount++;
                                        }
                                        // Only the 254 branch sets this flag, so this break ends
                                        // the chunk loop only after that result.
                                        if (chanBaoComputer.isCheckResendFlag)
                                        {
                                            break;
                                        }
                                    }
                                    catch 
                                    {
                                        // Any exception during a chunk shows ShowUpdateError on
                                        // the UI thread. The success flag then takes the value of
                                        // isContinue as it stands after that dialog returns, and
                                        // the chunk loop ends.
                                        Application.Current.Dispatcher.Invoke(new Action(chanBaoComputer.info.ShowUpdateError));
                                        chanBaoComputer.info.isUpdateSeccuess = chanBaoComputer.info.isContinue;
                                        break;
                                    }

                                    // A return of 0 ends the transfer; any other value moves the
                                    // offset forward by that many bytes.
                                    if (ntemp == 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        i += (int)ntemp;
                                    }
                                }

                                // When a pass ends with isContinue false, the outer loop exits
                                // without reconnecting. This includes a pass in which every chunk
                                // was sent.
                                if (chanBaoComputer.info.isContinue == false)
                                {
                                    break;
                                }
                                // Reconnect loop, reached only after a pass that ended with
                                // isContinue true. It closes the port with 200 ms pauses on each
                                // side, then retries the open. It repeats for as long as
                                // isContinue stays true.
                                do
                                {
                                    //升级成功 等待重启
                                    Thread.Sleep(200);
                                    ISPSDK.ClosePort();
                                    Thread.Sleep(200);

                                    var flag2 = false;
                                    // Makes up to 10 open attempts one second apart. No
                                    // CheckUSBLink test is made on this path.
                                    for (int j = 0; j < 10; j++)
                                    {
                                        flag2 = ISPSDK.OpenPort(false);
                                        if (flag2)
                                        {
                                            break;
                                        }
                                        //如果还未打开 再等待1秒
                                        Thread.Sleep(1000);
                                    }

                                    if (flag2)
                                    {
                                        md12 = ISPSDK.GetDeviceVersion().ToString();
                                        md27 = ISPSDK.GetDeviceID().ToString();
                                        CommonExcute.WriteLog($"升级固件=[{updateFile}] BootVersion={md12} DevierID={md27}");

                                        Thread.Sleep(200);
                                        // As after the first link, SyncPackno is called before the
                                        // next pass sends data.
                                        ISPSDK.SyncPackno();
                                        Thread.Sleep(200);
                                        break;
                                    }

                                    Application.Current.Dispatcher.Invoke(new Action(chanBaoComputer.info.ShowReconnectFailed));
                                    chanBaoComputer.info.isUpdateSeccuess = chanBaoComputer.info.isContinue;

                                } while (chanBaoComputer.info.isContinue == true);
                            } while (chanBaoComputer.info.isContinue == true);

                            // Every path that reaches this point closes the port before the result
                            // is checked.
                            ISPSDK.ClosePort();

                            // When the upgrade failed, a problem report is sent through
                            // SendProblemViewModel.Send.
                            if (!updateInfo.isUpdateSeccuess)
                            {
                                CommonExcute.WriteLog("升级失败 系统自动发送问题反馈");
                                new SendProblemViewModel().Send(false, "System Administrator", "升级失败，系统自动发送问题反馈");
                            }
                        }
                    }
                    else
                    {
                        // The error dialog has to be shown on the UI thread, so it goes through
                        // the dispatcher.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("dakaishengjilianjieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        }));
                    }
                }
                else if (updateType == 1)
                {
                    // The whole file is read into updateData with a single Read call.
                    // Convert.ToInt32 throws OverflowException for a length above int.MaxValue,
                    // and the outer catch logs it.
                    int updateLen = 0;
                    byte[] updateData;
                    using (io.FileStream fs = new io.FileStream(updateFile, io.FileMode.Open))
                    {
                        updateLen = Convert.ToInt32(fs.Length);
                        updateData = new byte[fs.Length];
                        fs.Read(updateData, 0, updateData.Length);
                    }

                    // These are the fixed vid and pid values passed to GD32HIDIAP_OpenDevice on
                    // each attempt.
                    int vid = 0x28D9;
                    int pid = 0x028B;
                    bool flag = false;
                    // 链接需要大概5秒左右时间
                    Thread.Sleep(5000);
                    // After the fixed 5-second wait, up to 40 open attempts follow, 500 ms apart,
                    // which adds about 20 seconds more.
                    for (int j = 0; j < 40; j++)
                    {
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_OpenDevice start");
                        flag = GDSDK.GD32HIDIAP_OpenDevice(vid, pid);
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_OpenDevice end");
                        if (flag)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                    }
                    if (flag)
                    {
                        byte[] cmd_options=new byte[16];
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_ReadOptionByte start");
                        bool readResult = GDSDK.GD32HIDIAP_ReadOptionByte(cmd_options);
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_ReadOptionByte end");
                        // The erase and download continue only if the option-byte read succeeds
                        // and its first byte equals 0xA5. Otherwise this path ends with no dialog.
                        if (readResult && cmd_options[0] == 0xA5)
                        {
                            int address = 0x08011800;
                            int base_address = 0;
                            CommonExcute.WriteLog("GDSDK.GD32HIDIAP_GetEraseBaseAddress start");
                            bool baseAddressResult = GDSDK.GD32HIDIAP_GetEraseBaseAddress(ref base_address);
                            CommonExcute.WriteLog("GDSDK.GD32HIDIAP_GetEraseBaseAddress end");
                            // The erase runs only when the fixed start address is at or above the
                            // base address reported by the device.
                            if (baseAddressResult && address >= base_address)
                            {
                                // This is integer division, so any remainder is dropped. For
                                // example, 5000 bytes gives 2 pages.
                                int pagesCount = updateLen / 2048;
                                CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Erase start");
                                bool eraseResult = GDSDK.GD32HIDIAP_Erase(address, updateLen, pagesCount);
                                CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Erase end");
                                if (eraseResult)
                                {
                                    CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Download start");
                                    bool downResult = GDSDK.GD32HIDIAP_Download(updateData, updateLen);
                                    CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Download end");
                                    // LeaveIAP and CloseDevice run only after a successful
                                    // download. A failure at any earlier step ends this path with
                                    // only its start and end log lines.
                                    if (downResult)
                                    {
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_LeaveIAP start");
                                        GDSDK.GD32HIDIAP_LeaveIAP();
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_LeaveIAP end");
                                        GDSDK.GD32HIDIAP_CloseDevice();
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_CloseDevice end");
                                    }
                                }
                            }
                        }
                    }
                }
                else if (updateType == 2)
                {
                    // The null-conditional operator lets a missing DeviceInfo pass a null name to
                    // the SDK instead of throwing here. The file path goes straight to the SDK,
                    // and this call is made outside SDKLock.
                    CommonExcute.WriteLog($"Send Update784_Multi({Global.DeviceInfo?.deviceName})");
                    var b = SmartPhoneBoxSDK.Update784_Multi(Global.DeviceInfo?.deviceName, updateFile);
                    CommonExcute.WriteLog("Return Update784_Multi " + b);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so callers cannot tell a failed upgrade
                // from a successful one through this method.
                CommonExcute.WriteException(ex);
            }
            finally
            {
                Global.IsUpdateing = false;
            }
        }
        /// <summary>
        /// Loads the basic settings from a device and maps them onto the bindable audio, VoLTE and
        /// call-report properties. CommonExcute.IsWsDevice devices skip this part and get only the
        /// maxima from InitMaxValue. The busy indicator is cleared in the finally block, even after
        /// a logged exception.
        /// </summary>
        private void InitBasicSet()
        {
            try
            {
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiazaishezhi");
                InitMaxValue();
                if (!CommonExcute.IsWsDevice(Global.DeviceInfo))
                {
                    var basicPtr = IntPtr.Zero;
                    bool flag = false;
                    // Makes up to three attempts one second apart. The lock is held only for each
                    // call, so other SDK users can run during the sleeps.
                    for (int j = 0; j < 3; j++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog($"Send GetBasicSettings_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            flag = SmartPhoneBoxSDK.GetBasicSettings_Multi(Global.DeviceInfo.deviceName, ref basicPtr);
                            CommonExcute.WriteLog($"Return GetBasicSettings_Multi " + flag.ToString());
                        }
                        if (flag)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    if (flag)
                    {
                        // The structure is copied into managed memory before SmartPhoneBoxSDK.Free
                        // releases the buffer. Reversing the two steps would read memory that has
                        // already been released.
                        BasicModel = (BasicSettings)Marshal.PtrToStructure(basicPtr, typeof(BasicSettings));
                        SmartPhoneBoxSDK.Free(basicPtr);

                        // These are the same 17 models that InitMaxValue gives a maximum of 60.
                        // For them, gain and volume are divided by 1000 before the Byte cast, so
                        // 45000 becomes 45. All other models use the raw first element.
                        if (Global.DeviceInfo.deviceType == DeviceType.EV782F || Global.DeviceInfo.deviceType == DeviceType.EV701 || Global.DeviceInfo.deviceType == DeviceType.EV701A || Global.DeviceInfo.deviceType == DeviceType.EV702 || Global.DeviceInfo.deviceType == DeviceType.EV780 || Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C || Global.DeviceInfo.deviceType == DeviceType.EV780B || Global.DeviceInfo.deviceType == DeviceType.EV780MC || Global.DeviceInfo.deviceType == DeviceType.EV784 || Global.DeviceInfo.deviceType == DeviceType.EV785M || Global.DeviceInfo.deviceType == DeviceType.EV782 || Global.DeviceInfo.deviceType == DeviceType.EV782E || Global.DeviceInfo.deviceType == DeviceType.EV782C || Global.DeviceInfo.deviceType == DeviceType.EV785A || Global.DeviceInfo.deviceType == DeviceType.EV785E)
                        {
                            ChannelValue = (Byte)(BasicModel.mobile_module_gain[0] / 1000);
                            LocalValue = (Byte)(BasicModel.mobile_module_volume[0] / 1000);
                        }
                        else
                        {
                            ChannelValue = (int)BasicModel.mobile_module_gain[0];
                            LocalValue = (int)BasicModel.mobile_module_volume[0];
                        }

                        // VolteEnable is true only when the delay configuration equals 0.
                        VolteEnable = BasicModel.talking_ivr_delay_time_cfg == 0;

                        // Any nonzero call_monitor_enable value gives true.
                        CallReportEnable = Convert.ToBoolean(BasicModel.call_monitor_enable);
                    }

                    // This is set for every device that is not a Ws device, even when the settings
                    // read failed.
                    AutoChangeCMDA = false;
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
        }
        /// <summary>
        /// GetValueOrDefault turns a missing flag into false. The user name and password are copied
        /// as stored, so they may be null.
        /// </summary>
        private void InitConfigInfo()
        {
            config = Config.GetConfigSet();
            CloudManageEnable = config.CloudManageEnable.GetValueOrDefault();
            CloudManageUserName = config.CloudManageUserName;
            CloudManagePassword = config.CloudManagePassword;
            BeforeDialCheckPin = config.BeforeDialCheckPin.GetValueOrDefault();
            ShowHmdEnable = config.ShowHmdEnable.GetValueOrDefault();
        }
        /// <summary>
        /// Sets the channel and local slider maxima by device type. A type missing from the switch
        /// keeps whatever maxima were set before. An exception, such as one caused by a null
        /// Global.DeviceInfo, is logged.
        /// </summary>
        private void InitMaxValue()
        {
            try
            {
                switch (Global.DeviceInfo.deviceType)
                {
                    case DeviceType.EV611:
                        ChannelMaxValue = 100;
                        LocalMaxValue = 15;
                        break;
                    case DeviceType.EV710:
                        ChannelMaxValue = 100;
                        LocalMaxValue = 15;
                        break;
                    case DeviceType.EV710MC:
                        ChannelMaxValue = 100;
                        LocalMaxValue = 15;
                        break;
                    case DeviceType.EV720:
                        ChannelMaxValue = 10;
                        LocalMaxValue = 10;
                        break;
                    case DeviceType.EV780:
                    case DeviceType.EV780MC:
                    case DeviceType.EV785:
                    case DeviceType.EV785B:
                    case DeviceType.EV785C:
                    case DeviceType.EV780B:
                    case DeviceType.EV784:
                    case DeviceType.EV785M:
                    case DeviceType.EV785E:
                    case DeviceType.EV702:
                    case DeviceType.EV701:
                    case DeviceType.EV701A:
                    case DeviceType.EV782:
                    case DeviceType.EV782E:
                    case DeviceType.EV782C:
                    case DeviceType.EV785A:
                    case DeviceType.EV782F:
                        ChannelMaxValue = 60;
                        LocalMaxValue = 60;
                        break;
                    case DeviceType.EV580:
                    case DeviceType.EV850U:
                        ChannelMaxValue = 10;
                        LocalMaxValue = 10;
                        break;
                    case DeviceType.EV880U:
                        ChannelMaxValue = 10;
                        LocalMaxValue = 10;
                        break;
                    case DeviceType.MT7688:
                        ChannelMaxValue = 100;
                        LocalMaxValue = 100;
                        break;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #region less common properties
        /// <summary>
        /// This raises its own notification, so SelectedDeviceType can drive it just by assigning
        /// to it.
        /// </summary>
        public bool LPXFEnable
        {
            get
            {
                return lpxfEnable;
            }
            set
            {
                lpxfEnable = value;
                this.RaisePropertyChanged("LPXFEnable");
            }
        }
        /// <summary>
        /// A non-blank selection enables LPXF and a null, empty or whitespace one disables it.
        /// LPXFEnable is notified before SelectedDeviceType.
        /// </summary>
        public string SelectedDeviceType
        {
            get
            {
                return selectedDeviceType;
            }
            set
            {
                selectedDeviceType = value;
                if (string.IsNullOrWhiteSpace(selectedDeviceType))
                {
                    LPXFEnable = false;
                }
                else
                {
                    LPXFEnable = true;
                }
                this.RaisePropertyChanged("SelectedDeviceType");
            }
        }
        public ObservableCollection<string> DeviceTypeList
        {
            get
            {
                return deviceTypeList;
            }
            set
            {
                deviceTypeList = value;
                this.RaisePropertyChanged("DeviceTypeList");
            }
        }
        public int VoiceValue
        {
            get
            {
                return voiceValue;
            }
            set
            {
                voiceValue = value;
                this.RaisePropertyChanged("VoiceValue");
            }
        }
        /// <summary>
        /// This has no backing field; it is computed from IsMicRunning and is always the opposite
        /// of MicStopEnable.
        /// </summary>
        public bool MicStartEnable
        {
            get
            {
                return !IsMicRunning;
            }
        }
        public bool MicStopEnable
        {
            get
            {
                return IsMicRunning;
            }
        }
        public ObservableCollection<MicrophoneSoundCardModel> SoundCardList
        {
            get
            {
                return soundCardList;
            }
            set
            {
                soundCardList = value;
                this.RaisePropertyChanged("SoundCardList");
            }
        }
        /// <summary>
        /// When MC41 is connected and a card is chosen, the audio switch is moved to the channel of
        /// the matching device. That call is made outside SDKLock.
        /// </summary>
        public MicrophoneSoundCardModel SelectedSoundCard
        {
            get
            {
                return selectedSoundCard;
            }
            set
            {
                selectedSoundCard = value;
                if (value != null && Global.MC41Connected)
                {
                    // Matches the first device whose deviceName appears inside the sound card
                    // name. A device with an empty name would match any card.
                    var dtModel = Global.DeviceList.FirstOrDefault(t => selectedSoundCard.name.Contains(t.deviceName));
                    if (dtModel != null)
                    {
                        // A negative Channels value skips the switch command. Otherwise the value
                        // is cast to Byte before it is sent.
                        if (dtModel.Channels >= 0)
                        {
                            CommonExcute.WriteLog($"Send AudioSwich_SetCurChannel({dtModel.Channels})");
                            var b = SmartPhoneBoxSDK.AudioSwich_SetCurChannel((Byte)dtModel.Channels);
                            CommonExcute.WriteLog("Return AudioSwich_SetCurChannel " + b);
                        }
                    }
                }
                this.RaisePropertyChanged("SelectedSoundCard");
            }
        }

        public ObservableCollection<SpeakerModel> SpeakerList
        {
            get
            {
                return speakerList;
            }
            set
            {
                speakerList = value;
                this.RaisePropertyChanged("SpeakerList");
            }
        }
        public SpeakerModel SelectedSpeaker
        {
            get
            {
                return selectedSpeaker;
            }
            set
            {
                selectedSpeaker = value;
                this.RaisePropertyChanged("SelectedSpeaker");
            }
        }
        /// <summary>
        /// The setter also notifies the two computed button states, because they have no setters of
        /// their own.
        /// </summary>
        public bool IsRecordRun
        {
            get
            {
                return isRecordRun;
            }
            set
            {
                isRecordRun = value;
                this.RaisePropertyChanged("IsRecordRun");
                this.RaisePropertyChanged("StartRecordEnable");
                this.RaisePropertyChanged("StopRecordEnable");
            }
        }
        public bool StartRecordEnable
        {
            get
            {
                return !IsRecordRun;
            }
        }
        public bool StopRecordEnable
        {
            get
            {
                return IsRecordRun;
            }
        }
        public String IMEI
        {
            get
            {
                return imei;
            }
            set
            {
                imei = value;
                this.RaisePropertyChanged("IMEI");
            }
        }
        public Visibility OperatorEnable
        {
            get
            {
                return operatorEnable;
            }
            set
            {
                operatorEnable = value;
                this.RaisePropertyChanged("OperatorEnable");
            }
        }
        public Visibility GSMEnable
        {
            get
            {
                return gsmEnable;
            }
            set
            {
                gsmEnable = value;
                this.RaisePropertyChanged("GSMEnable");
            }
        }
        public Visibility CDMAEnable
        {
            get
            {
                return cdmaEnable;
            }
            set
            {
                cdmaEnable = value;
                this.RaisePropertyChanged("CDMAEnable");
            }
        }
        public Visibility CDMA2000Enable
        {
            get
            {
                return cdma2000Enable;
            }
            set
            {
                cdma2000Enable = value;
                this.RaisePropertyChanged("CDMA2000Enable");
            }
        }
        public Visibility WCDMAEnable
        {
            get
            {
                return wcdmaEnable;
            }
            set
            {
                wcdmaEnable = value;
                this.RaisePropertyChanged("WCDMAEnable");
            }
        }
        public Visibility LTEEnable
        {
            get
            {
                return lteEnable;
            }
            set
            {
                lteEnable = value;
                this.RaisePropertyChanged("LTEEnable");
            }
        }
        public Visibility NetSelectEnable
        {
            get
            {
                return netSelectEnable;
            }
            set
            {
                netSelectEnable = value;
                this.RaisePropertyChanged("NetSelectEnable");
                this.RaisePropertyChanged("ShowNetTypeEnable");
            }
        }
        /// <summary>
        /// This is Visible only when NetSelectEnable is Collapsed. A Hidden NetSelectEnable
        /// therefore also collapses this element.
        /// </summary>
        public Visibility ShowNetTypeEnable
        {
            get
            {
                return NetSelectEnable == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public string NetContent
        {
            get
            {
                return netContent;
            }
            set
            {
                netContent = value;
                this.RaisePropertyChanged("NetContent");
            }
        }
        /// <summary>
        /// Checking any of the network options sends ChangeNet; unchecking sends nothing. EV785C
        /// uses mode 1 with its own codes, and all other models use mode 0. For Auto the code is
        /// "0" in mode 0 and "2" in mode 1.
        /// </summary>
        public bool AutoNetCheck
        {
            get
            {
                return autoNetCheck;
            }
            set
            {
                autoNetCheck = value;
                if (value)
                {
                    var result = Global.DeviceInfo.deviceType == DeviceType.EV785C ? 1 : 0;
                    ChangeNet(result == 0 ? "0" : "2", result);
                }
                this.RaisePropertyChanged("AutoNetCheck");
            }
        }
        /// <summary>
        /// The code pairs (mode 0 / mode 1) are: GSM "1"/"3", CDMA "8"/"9", WCDMA "2"/"1" and LTE
        /// "3"/"5". Mode 0 "2" (WCDMA) and mode 1 "2" (Auto) share a code string, so the code alone
        /// does not identify the option without the mode.
        /// </summary>
        public bool GSMCheck
        {
            get
            {
                return gsmCheck;
            }
            set
            {
                gsmCheck = value;
                if (value)
                {
                    var result = Global.DeviceInfo.deviceType == DeviceType.EV785C ? 1 : 0;
                    ChangeNet(result == 0 ? "1" : "3", result);
                }
                this.RaisePropertyChanged("GSMCheck");
            }
        }
        public bool CDMACheck
        {
            get
            {
                return cdmaCheck;
            }
            set
            {
                cdmaCheck = value;
                if (value)
                {
                    var result = Global.DeviceInfo.deviceType == DeviceType.EV785C ? 1 : 0;
                    ChangeNet(result == 0 ? "8" : "9", result);
                }
                this.RaisePropertyChanged("CDMACheck");
            }
        }
        public bool CDMA2000Check
        {
            get
            {
                return cdma2000Check;
            }
            set
            {
                cdma2000Check = value;
                if (value)
                {
                    ChangeNet("8", 0);
                }
                this.RaisePropertyChanged("CDMA2000Check");
            }
        }
        public bool WCDMACheck
        {
            get
            {
                return wcdmaCheck;
            }
            set
            {
                wcdmaCheck = value;
                if (value)
                {
                    var result = Global.DeviceInfo.deviceType == DeviceType.EV785C ? 1 : 0;
                    ChangeNet(result == 0 ? "2" : "1", result);
                }
                this.RaisePropertyChanged("WCDMACheck");
            }
        }
        public bool LTECheck
        {
            get
            {
                return lteCheck;
            }
            set
            {
                lteCheck = value;
                if (value)
                {
                    var result = Global.DeviceInfo.deviceType == DeviceType.EV785C ? 1 : 0;
                    ChangeNet(result == 0 ? "3" : "5", result);
                }
                this.RaisePropertyChanged("LTECheck");
            }
        }
        public string SelectFileName
        {
            get
            {
                return selectFileName;
            }
            set
            {
                selectFileName = value;
                this.RaisePropertyChanged("SelectFileName");
            }
        }
        /// <summary>
        /// The comparison uses the localized text for the resource key "dakai", so it follows the
        /// language that is loaded. Any other value, including null, takes the else branches.
        /// </summary>
        public string Switch1Content
        {
            get
            {
                return switch1Content;
            }
            set
            {
                switch1Content = value;

                if (value == CommonExcute.GetStringByName("dakai"))
                {
                    Open1Enable = false;
                }
                else
                {
                    Open1Enable = true;
                }
                if (value == CommonExcute.GetStringByName("dakai"))
                {
                    Close1Enable = true;
                }
                else
                {
                    Close1Enable = false;
                }
                this.RaisePropertyChanged("Switch1Content");
            }
        }
        /// <summary>
        /// This also compares against the "dakai" text. A match enables Open2 and disables Close2;
        /// any other value does the reverse.
        /// </summary>
        public string Switch2Content
        {
            get
            {
                return switch2Content;
            }
            set
            {
                switch2Content = value;
                if (value == CommonExcute.GetStringByName("dakai"))
                {
                    Open2Enable = true;
                }
                else
                {
                    Open2Enable = false;
                }
                if (value == CommonExcute.GetStringByName("dakai"))
                {
                    Close2Enable = false;
                }
                else
                {
                    Close2Enable = true;
                }
                this.RaisePropertyChanged("Switch2Content");
            }
        }
        #endregion
    }
}
