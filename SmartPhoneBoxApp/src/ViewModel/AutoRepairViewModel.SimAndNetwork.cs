/*
 * Drives the SIM, network and call checks of the auto-repair page. Init loads saved settings and
 * the audio output list into bound properties. It then starts background tasks that fill in the
 * base-station data, the operator and network-mode choices, and the second websocket settings. The
 * repair actions talk to the module through SmartPhoneBoxSDK, mostly with AT commands; most are
 * retried up to three times, one second apart, and a reply containing "ok" in any case counts as
 * success. ReplaceSIM and SIMXF run on a worker task, hold Common.Global.IsBusy while they work
 * and report through dialogs invoked on the UI dispatcher. NetworkTest, SignTest and DialTest
 * block the calling thread and return their result instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 自动返修设置
    /// </summary>
    public partial class AutoRepairViewModel : ViewModelBase, Infrastructure.INavigate
    {
        #region 窗口控制方法
        /// <summary>
        /// Copies the saved switches from Common.Global.ConfigInfo, reading a null nullable flag as
        /// false, then starts three independent tasks whose order is not fixed. Any of them may
        /// finish after Init returns, so bound properties can still change later from worker
        /// threads.
        /// </summary>
        public void Init()
        {
            try
            {
                IsInCallAudioEnable = Common.Global.ConfigInfo.IsInCallAudioEnable ?? false;
                RecordErrorNoRebootDeviceEnable = Common.Global.ConfigInfo.recorderrorreconnectdevice ?? false;
                InCallAudioFile = Common.Global.ConfigInfo.InCallAudioFile;
                FMQInCallEnable = Common.Global.ConfigInfo.FMQInCallEnable ?? false;
                InCallAudioDevice = Common.Global.ConfigInfo.InCallAudioDevice;
                var audioList = new ObservableCollection<string>();
                // Lists the WaveOut output devices by index, 0 to DeviceCount-1; a machine with no
                // output device gives an empty list rather than an error.
                for (int i = 0; i < NAudio.Wave.WaveOut.DeviceCount; i++)
                {
                    var caps = NAudio.Wave.WaveOut.GetCapabilities(i);
                    audioList.Add(caps.ProductName);
                }

                AudioList = audioList;

                // Base-station data is read only when a device is connected; the other two tasks
                // start either way.
                if (Common.Global.IsDeviceConnected)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() => {
                        //初始化基站信息
                        InitBasicSet();
                    
                    });
                }

                // Runs on a worker thread because the wait below can sleep once a second for as
                // long as the device values stay blank.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        //初始化保存的相关参数
                        InitConfigInfo();

                        // IsIniting keeps a second Init call from starting another poll while an
                        // earlier one is still waiting.
                        if (!IsIniting)
                        {
                            IsIniting = true;
                            bool isFindModule = false;
                            #region 从设备中获取网络设置情况
                            //如果第一次获取为空，需要等等
                            while (true)
                            {
                                #region 不同模块不同方式获取
                                if (Common.Global.DeviceInfo != null)
                                {
                                    if (Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV780 ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785 ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785B ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785C ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV782 ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.Undefined)
                                    {
                                        //网络类型和运营商都不为空
                                        if (!string.IsNullOrWhiteSpace(Common.Global.DeviceInfo.NetType)
                                            && !string.IsNullOrWhiteSpace(Common.Global.DeviceInfo.OperatorType))
                                        {
                                            // Only these four types show the operator and
                                            // network-mode choices. Example: an EV785C reporting
                                            // OperatorType "CHN-UNICOM" and NetType "2" sets
                                            // isFindModule and reaches the two calls below.
                                            if (Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV780 ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785 ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785B ||
                                        Common.Global.DeviceInfo.deviceType == Common.DeviceType.EV785C)
                                            {
                                                isFindModule = true;
                                                break;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }

                                #endregion
                                Thread.Sleep(1000);
                            }
                            // OperatorEnable is shown only when the poll ended on one of the four
                            // types with both values filled in.
                            if (isFindModule)
                            {
                                //初始化运营商
                                this.OperatorEnable = Visibility.Visible;
                                // Continuing the example: "CHN-UNICOM" is normalized to
                                // "chn-unicom", which shows WCDMA and LTE. EV785C belongs to
                                // family 1, where code "2" checks AutoNetCheck.
                                this.InitNetEnableByOperatorType(Common.Global.DeviceInfo.OperatorType);
                                this.InitNetTypeByNet(Common.Global.DeviceInfo.NetType);
                            }
                            else
                            {
                                this.OperatorEnable = Visibility.Collapsed;
                            }
                            IsIniting = false;
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Exceptions in this task are only logged; properties set before the
                        // failure keep their new values.
                        Common.CommonExcute.WriteException(ex);
                    }
                });
                Task.Factory.StartNew(() =>
                {
                    // Runs whether or not a device is connected; a failure is logged inside
                    // InitOtherWebsocket.
                    InitOtherWebsocket();
                });
            }
            catch (Exception ex)
            {
                // This catch covers only the synchronous part of Init; exceptions thrown inside
                // the started tasks do not reach it.
                Common.CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the second websocket target for the current device. The SDK returns a native
        /// buffer, which is copied into OtherWebSocketInfo and released with SmartPhoneBoxSDK.Free
        /// before any field is used. When the SDK call returns false, the three properties keep
        /// their previous values.
        /// </summary>
        private void InitOtherWebsocket()
        {
            try
            {
                IntPtr pWSInfo = new IntPtr();
                if (SmartPhoneBoxSDK.GetWebsocketInfo_Multi(Common.Global.DeviceInfo.deviceName, ref pWSInfo))
                {
                    OtherWebSocketInfo wsInfo = new OtherWebSocketInfo();
                    wsInfo = (OtherWebSocketInfo)Marshal.PtrToStructure(pWSInfo, typeof(OtherWebSocketInfo));
                    SmartPhoneBoxSDK.Free(pWSInfo);
                    // Only isEnable == 1 counts as enabled; any other byte value shows as
                    // disabled.
                    this.OtherWebsocketEnable = wsInfo.isEnable == 1 ? true : false;
                    this.OtherWebsocketIP = wsInfo.ipAdd;
                    // ipPort is text. A non-numeric value makes Convert.ToInt32 throw, which is
                    // logged; the enable flag and IP are already updated by then, but the port
                    // keeps its old value.
                    this.OtherWebsocketPort = System.Convert.ToInt32(wsInfo.ipPort.ToString());
                }
            }
            catch(Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Writes the page's second websocket settings back to the device. If the entry is enabled
        /// with a blank IP, the method stops without any message. A disabled entry can be saved
        /// with a blank IP.
        /// </summary>
        private void SaveOtherWebsocket()
        {
            try
            {
                bool isCanSave = true; ;
                if (OtherWebsocketEnable && string.IsNullOrWhiteSpace(OtherWebsocketIP))
                {
                    isCanSave = false;
                }
                if (isCanSave)
                {
                    OtherWebSocketInfo wsInfo = new OtherWebSocketInfo();
                    wsInfo.isEnable = (byte)(OtherWebsocketEnable ? 1 : 0);
                    wsInfo.ipAdd = OtherWebsocketIP;
                    wsInfo.ipPort = OtherWebsocketPort.ToString();
                    // The heartbeat bytes are a fixed value written on every save, not taken from
                    // the page.
                    wsInfo.heartBeat = new byte[] { 0, 30 };
                    var isSave = SmartPhoneBoxSDK.SetWebsocketInfo_Multi(Common.Global.DeviceInfo.deviceName, wsInfo);
                    // The result dialog is invoked through the application dispatcher, so this
                    // method can be called from a worker thread.
                    Application.Current.Dispatcher.Invoke(() => {
                        if (isSave)
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("baocunchenggong"), Common.CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Question);
                        }
                        else
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("baocunshibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 根据运营商信息更新，网络模式可选范围
        /// </summary>
        /// <param name="operatorType"></param>
        private void InitNetEnableByOperatorType(string operatorType)
        {
            try
            {
                // The operator name is lower-cased and its spaces removed before matching, so
                // "China Mobile" and "CMCC" both reach the first branch. A null operatorType
                // throws here, and the exception is only logged.
                switch (operatorType.ToLower().Replace(" ", ""))
                {
                    case "cmcc":
                    case "chinamobile":
                        //中国移动
                        NetSelectEnable = Visibility.Visible;
                        GSMEnable = Visibility.Visible;
                        LTEEnable = Visibility.Visible;

                        CDMAEnable = Visibility.Collapsed;
                        CDMA2000Enable = Visibility.Collapsed;
                        WCDMAEnable = Visibility.Collapsed;
                        break;
                    case "chn-ct-lte":
                    case "chn-telecom":
                    case "chn-ct":

                        //中国电信
                        NetSelectEnable = Visibility.Visible;
                        GSMEnable = Visibility.Collapsed;
                        CDMAEnable = Visibility.Visible;
                        // For telecom cards, an EV785C hides the CDMA2000 choice; other devices
                        // show it.
                        CDMA2000Enable = Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV785C ? Visibility.Collapsed : Visibility.Visible;
                        WCDMAEnable = Visibility.Collapsed;
                        LTEEnable = Visibility.Visible;
                        break;
                    case "chn-unicom":
                        //中国联通
                        NetSelectEnable = Visibility.Visible;
                        GSMEnable = Visibility.Collapsed;
                        CDMAEnable = Visibility.Collapsed;
                        // Hidden, unlike the Collapsed used elsewhere, keeps the option's layout
                        // space while not drawing it.
                        CDMA2000Enable = Visibility.Hidden;
                        WCDMAEnable = Visibility.Visible;
                        LTEEnable = Visibility.Visible;

                        break;
                    // An unknown operator hides the whole selection and shows its name instead.
                    // The individual option visibilities keep whatever they were last set to.
                    default:
                        //不是以上三家运营商时，显示运营商名称
                        NetSelectEnable = Visibility.Collapsed;
                        NetContent = operatorType;
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 根据当前网络设置网络的单选情况
        /// </summary>
        /// <param name="type"></param>
        private void InitNetTypeByNet(string type)
        {
            try
            {
                // Picks a code table by module family. A device type in neither list, or a null
                // DeviceInfo, leaves -1, and no option is checked.
                var modulelx = -1;
                // EV780 is in family 0 and EV785C in family 1, as in the net-type start-up of
                // Global.DeviceStatus.
                if (Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV780 ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV785 ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV785B ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV780MC ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV782 ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV782E){
                    modulelx = 0;
                }
                else if (Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV785C ||
                    Common.Global.DeviceInfo?.deviceType == Common.DeviceType.EV782C)
                {
                    modulelx = 1;
                }
                if (modulelx==0)
                {
                    // Family 0 codes: 0 auto, 1 GSM, 2 WCDMA, 3 LTE, 6 CDMA, 8 CDMA2000. Only the
                    // matching flag is set to true; the others are not cleared here, and an
                    // unlisted code changes nothing.
                    switch (type)
                    {
                        case "0":
                            AutoNetCheck = true;
                            break;
                        case "1":
                            GSMCheck = true;
                            break;
                        case "2":
                            WCDMACheck = true;
                            break;
                        case "3":
                            LTECheck = true;
                            break;
                        case "6":
                            CDMACheck = true;
                            break;
                        case "8":
                            CDMA2000Check = true;
                            break;
                        default:
                            break;
                    }
                }
                else if (modulelx == 1)
                {
                    // Family 1 uses a different table, so the same code means another network. "2"
                    // is auto here but WCDMA in family 0, and "3" is GSM here but LTE there. No
                    // code in this table selects CDMA2000.
                    switch (type)
                    {
                        case "2":
                            AutoNetCheck = true;
                            break;
                        case "3":
                            GSMCheck = true;
                            break;
                        case "1":
                            WCDMACheck = true;
                            break;
                        case "5":
                            LTECheck = true;
                            break;
                        case "9":
                            CDMACheck = true;
                            break;
                        default:
                            break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 换卡处理，重启模块，判断注册信息
        /// </summary>
        private void ReplaceSIM()
        {
            // Runs only for a connected main device; otherwise the call does nothing and shows
            // nothing. The finally block below clears both busy flags on every exit, including the
            // early return when the poll is cancelled.
            if (Common.Global.IsDeviceConnected && Common.CommonExcute.IsMainDevice(Common.Global.DeviceInfo))
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Common.Global.IsBusy = true;
                        Common.Global.DeviceInfo.IsBusy = true;
                        Common.Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaichongqimokuai");
                        // An MT7688 is restarted through the websocket helper and gets no
                        // registration poll and no result dialog.
                        if (Common.Global.DeviceInfo?.deviceType == Common.DeviceType.MT7688)
                        {
                            //7688重启模块
                            Common.WsCommonExcute.Ws_ReStart();
                        }
                        else
                        {
                            // SDKLock is held across the reboot and the whole registration poll.
                            // Any other code that takes the same lock waits up to the full poll
                            // time.
                            lock (Common.RealTimeState.SDKLock)
                            {
                                Common.CommonExcute.WriteLog("换卡 --> 重启模块");
                                Common.CommonExcute.WriteLog(string.Format("Send RebootModule_Multi({0})", Common.Global.DeviceInfo.deviceName));
                                bool isReboot = false;
                                // A false return skips the poll and shows the failure dialog at
                                // once.
                                isReboot = SmartPhoneBoxSDK.RebootModule_Multi(Common.Global.DeviceInfo.deviceName);
                                Common.CommonExcute.WriteLog(string.Format("Return RebootModule_Multi {0}", isReboot));
                                if (isReboot)
                                {
                                    Common.Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaichongqimokuai");
                                    // Polls at most 60 times, 3 s apart, for about 3 minutes. The
                                    // loop stops early once both the CCID and the provider are
                                    // reported. A timeout shows the failure dialog instead of the
                                    // success dialog.
                                    bool isRegistered = false;
                                    for (int i = 0; i < 60; i++)
                                    {
                                        // If Common.Global.IsBusy is cleared elsewhere or the
                                        // device disconnects, the task ends at once without any
                                        // dialog.
                                        if (Common.Global.IsBusy && Common.Global.IsDeviceConnected)
                                        {
                                            IntPtr pServiceInfo = new IntPtr();
                                            Common.CommonExcute.WriteLog(string.Format("Send GetSIMService_Multi({0},IntPtr)", Common.Global.DeviceInfo.deviceName));
                                            var intRst = SmartPhoneBoxSDK.GetSIMService_Multi(Common.Global.DeviceInfo.deviceName, ref pServiceInfo);
                                            Common.CommonExcute.WriteLog("Return GetSIMService_Multi " + intRst);
                                            if (intRst)
                                            {
                                                SIMService_t sIMService = new SIMService_t();
                                                sIMService = (SIMService_t)Marshal.PtrToStructure(pServiceInfo, typeof(SIMService_t));
                                                // The native buffer is released right after copying;
                                                // the copy is what gets logged and tested.
                                                SmartPhoneBoxSDK.Free(pServiceInfo);
                                                Common.CommonExcute.WriteLog(string.Format("GetSIMService_Multi Model: {0}", Common.CommonExcute.ObjectToString(sIMService)));
                                                //已识别到SIM卡
                                                if (!string.IsNullOrWhiteSpace(sIMService.sim_ccid))
                                                {
                                                    // The busy text moves to the registration stage as
                                                    // soon as a CCID appears, before any provider is
                                                    // known.
                                                    Common.Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaizhucewangluo");
                                                }
                                                if (!string.IsNullOrWhiteSpace(sIMService.sim_ccid) && !string.IsNullOrWhiteSpace(sIMService.service_provider))
                                                {
                                                    isRegistered = true;
                                                    break;
                                                }   
                                            }
                                            Thread.Sleep(3000);
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                    // Dialogs run on the UI thread. On success, InitOperatorInfo
                                    // refreshes the stored operator data before the success
                                    // message is shown.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (isRegistered)
                                        {
                                            Common.Global.InitOperatorInfo();
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("huankachenggong"), Common.CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Question);
                                        }
                                        else
                                        {
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("huankashibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                                        }
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("huankashibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        Common.Global.IsBusy = false;
                        Common.Global.DeviceInfo.IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// SIM修复: with a card the module reads (its CCID), the VoLTE setting of this page is
        /// applied again, the module restarted and its network registration checked (SetVolte).
        /// isAuto leaves out the result message.
        /// </summary>
        private void SIMXF(bool isAuto)
        {
            if (!Common.Global.IsDeviceConnected) return;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only the global busy flag is set here; ReplaceSIM also marks
                    // DeviceInfo.IsBusy.
                    Common.Global.IsBusy = true;
                    Common.Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaixiufu");
                    // GetCCID and SetVolte take SDKLock for each AT command only, not across their waits.
                    bool result = !string.IsNullOrWhiteSpace(GetCCID()) && SetVolte(VolteEnable);
                    // With isAuto true the result is dropped, so an automatic run shows no dialog
                    // on either success or failure.
                    if (!isAuto)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName(result ? "xiufuwancheng" : "xiufushibai"), Common.CommonExcute.GetStringByName(result ? "tishi" : "cuowu"), MessageBoxButton.OK, result ? WpfUIKit.Controls.MessageType.Success : WpfUIKit.Controls.MessageType.Error);
                        });
                    }
                }
                catch (Exception ex)
                {
                    Common.CommonExcute.WriteException(ex);
                }
                finally
                {
                    Common.Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 执行拨号操作并等待结果返回,结果返回后挂断电话
        /// </summary>
        /// <returns>拨号返回结果（接通算1，未接通算0）</returns>
        private bool DialTest(string phonenumber)
        {
            // Starts false and stays false on every failure path, so only a reply of type 1 within
            // the wait returns true.
            bool isSuc = false;
            try
            {
                //先强制等待处理状态
                for (int i = 0; i < 10; i++)
                {
                    // Waits up to 10 s for the device to become IDLE, then dials whatever the
                    // state is.
                    if (Common.Global.DeviceInfo.deviceWorkState == Common.DeivceWorkState.IDLE)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                // One CallRepairModel per device name is kept in Common.Global.CallRepairList and
                // reused across calls; a device seen for the first time gets a new entry.
                var model = Common.Global.CallRepairList.FirstOrDefault(t => t.deviceName == Common.Global.DeviceInfo.deviceName);
                if (model == null)
                {
                    model = new Common.CallRepairModel();
                    model.deviceName = Common.Global.DeviceInfo.deviceName;
                    Common.Global.CallRepairList.Add(model);
                }
                // isReturn is cleared before dialing so that a reply left over from an earlier
                // call is not read as this call's result. After this point the method only reads
                // isReturn and type while it waits.
                model.isReturn = false;
                //执行拨号,尝试3次，每次执行时间用间隔1秒防止出现均失败问题
                for (int i = 0; i < 3; i++)
                {
                    Common.CommonExcute.WriteLog(string.Format("Send Dial_Multi({0},{1})", Common.Global.DeviceInfo.deviceName, phonenumber));
                    isSuc = SmartPhoneBoxSDK.Dial_Multi(Common.Global.DeviceInfo.deviceName, phonenumber);
                    Common.CommonExcute.WriteLog("Return Dial_Multi " + isSuc.ToString());
                    if (isSuc)
                    {
                        break;
                    }
                    //执行失败，1S后进行下一次处理
                    Thread.Sleep(1000);
                }
                if (isSuc)
                {
                    // Placing the call is not yet a success; only the reply decides it.
                    isSuc = false;
                    //等待接通和挂断，一共已经2分钟
                    for (int i = 0; i < 120; i++)
                    {
                        //如果设备取消了，则结束休眠
                        if (!Common.Global.IsBusy || !Common.Global.IsDeviceConnected)
                        {
                            break;
                        }
                        // Example: a reply with type 1 after 8 s sets isSuc, hangs up and ends the
                        // wait. A reply with any other type ends the wait as a failure without
                        // hanging up here.
                        if (model.isReturn)
                        {
                            //已收到命令，判断是否已接通
                            if (model.type == 1)
                            {
                                isSuc = true;
                                Common.CommonExcute.CommHangUp(Common.Global.DeviceInfo);
                                break;
                            }
                            else
                            {
                                isSuc = false;
                                break;
                            }
                        }
                        else
                        {
                            //没收到，继续等
                            Thread.Sleep(1000);
                            continue;
                        }
                    }
                    // Hangs up whenever no reply came, whether the 120 s ran out or the wait was
                    // cancelled.
                    if (!model.isReturn)
                    {
                        Common.CommonExcute.CommHangUp(Common.Global.DeviceInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
            Common.CommonExcute.WriteLog(string.Format("DialTest({0}) [{1}]", phonenumber, isSuc));
            return isSuc;
        }
        /// <summary>
        /// 设置VOLTE
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        private bool SetVolte(bool enable)
        {
            // Runs a fixed AT sequence, retrying each step up to three times, 1 s apart. When
            // enabling, it first selects the ROW_Generic_3GPP configuration; then it sets AUTOSEL
            // and IMS, restarts with at+cfun=1,1, waits 30 s and polls registration. The first
            // failed step returns false without running the later ones, so a failed setting never
            // triggers the restart.
            string strRst = string.Empty;
            bool isSuc = false;
            bool isRestart = false;
            bool isCREG = false;
            try
            {
                if (enable)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},'AT+QMBNCFG=\"SELECT\",\"ROW_Generic_3GPP\"')", Common.Global.DeviceInfo.deviceName));
                        lock (Common.RealTimeState.SDKLock)
                        {
                            IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, "AT+QMBNCFG=\"SELECT\",\"ROW_Generic_3GPP\"");
                            strRst = Marshal.PtrToStringAnsi(pIP);
                            SmartPhoneBoxSDK.Free(pIP);
                        }
                        Common.CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi {0}", strRst));
                        if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                        {
                            isSuc = true;
                            break;
                        }
                        isSuc = false;
                        Thread.Sleep(1000);
                    }
                    if (!isSuc)
                    {
                        return false;
                    }
                }
                Thread.Sleep(1000);
                //设置自动选择
                for (int i = 0; i < 3; i++)
                {
                    // AUTOSEL is the inverse of enable: 0 when VoLTE is turned on with the fixed
                    // selection above, 1 when it is turned off.
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},'AT+QMBNCFG=\"AUTOSEL\",{1}')", Common.Global.DeviceInfo.deviceName, (!enable ? 1 : 0)));
                    lock (Common.RealTimeState.SDKLock)
                    {
                        IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, string.Format("AT+QMBNCFG=\"AUTOSEL\",{0}", (!enable ? 1 : 0)));
                        strRst = Marshal.PtrToStringAnsi(pIP);
                        SmartPhoneBoxSDK.Free(pIP);
                    }
                    Common.CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi {0}", strRst));
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isSuc = true;
                        break;
                    }
                    isSuc = false;
                    Thread.Sleep(1000);
                }
                if (!isSuc)
                {
                    return false;
                }
                Thread.Sleep(1000);
                //打开或者关闭VOLTE
                for (int i = 0; i < 3; i++)
                {
                    // IMS follows enable directly: 1 to turn on, 0 to turn off.
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},'AT+QCFG=\"IMS\",{1}')", Common.Global.DeviceInfo.deviceName, (enable ? 1 : 0)));
                    lock (Common.RealTimeState.SDKLock)
                    {
                        IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, string.Format("AT+QCFG=\"IMS\",{0}", (enable ? 1 : 0)));
                        strRst = Marshal.PtrToStringAnsi(pIP);
                        SmartPhoneBoxSDK.Free(pIP);
                    }
                    Common.CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi {0}", strRst));
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isSuc = true;
                        break;
                    }
                    isSuc = false;
                    Thread.Sleep(1000);
                }
                if (!isSuc)
                {
                    return false;
                }
                //重启模块
                for (int i = 0; i < 3; i++)
                {
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},'at+cfun=1,1')", Common.Global.DeviceInfo.deviceName));
                    lock (Common.RealTimeState.SDKLock)
                    {
                        IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, "at+cfun=1,1");
                        strRst = Marshal.PtrToStringAnsi(pIP);
                        SmartPhoneBoxSDK.Free(pIP);
                    }
                    Common.CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi {0}", strRst));
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isRestart = true;
                        break;
                    }
                    isRestart = false;
                    Thread.Sleep(1000);
                }
                // Without an accepted restart there is no registration check, and the method
                // fails.
                if (!isRestart)
                {
                    return false;
                }
                //等待30秒开始判断注册状态
                Thread.Sleep(30 * 1000);
                
                // Up to 60 queries, 1 s apart, so the worst case after the restart is about 30 s
                // plus 60 s. The first reply containing "ok" ends the poll, and it counts as
                // registered only if it contains "0,1". So "+CREG: 0,2" followed by OK returns
                // false at once instead of waiting.
                for (int i = 0; i < 60; i++)
                {

                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},'at+creg?')", Common.Global.DeviceInfo.deviceName));
                    lock (Common.RealTimeState.SDKLock)
                    {
                        IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, "at+creg?");
                        strRst = Marshal.PtrToStringAnsi(pIP);
                        SmartPhoneBoxSDK.Free(pIP);
                    }
                    Common.CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi {0}", strRst));
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isCREG = strRst.Contains("0,1");
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (!isCREG)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false, the same as a failed step.
                Common.CommonExcute.WriteException(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 根据输入内容检测对应网络的工作状态
        /// </summary>
        /// <param name="type"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        private bool NetworkTest(string type, string number)
        {
            bool isSuc = false;
            try
            {
                // Switches the module's scan mode to type, passing the caller's code into the AT
                // command unchanged. If no reply contains "ok" within three tries, no call is
                // placed and the result is false.
                bool isOk = false;
                string strRst = string.Empty;
                //切换到对应网络
                for (int i = 0; i < 3; i++)
                {
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},{1})", Common.Global.DeviceInfo.deviceName, string.Format("AT+QCFG=\"nwscanmode\",{0}", type)));
                    IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, string.Format("AT+QCFG=\"nwscanmode\",{0}", type));
                    strRst = Marshal.PtrToStringAnsi(pIP);
                    SmartPhoneBoxSDK.Free(pIP);
                    Common.CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + strRst);
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isOk = true;
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (isOk)
                {
                    //进行拨号测试
                    isSuc = DialTest(number);
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
            // Each call logs its arguments and result, including failures caught above.
            Common.CommonExcute.WriteLog(string.Format("NetworkTest({0},{1}) [{2}]", type, number, isSuc));
            return isSuc;
        }
        /// <summary>
        /// 根据输入内容检测对应网络的信号值
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int SignTest(string type)
        {
            // Returns -1 when the mode switch or the signal query fails, or when the reply has no
            // csq line; otherwise it returns the first number of the +CSQ reply.
            int rstSign = -1;
            try
            {
                bool isOk = false;
                bool isSign = false;
                string strRst = string.Empty;
                //切换到对应网络
                for (int i = 0; i < 3; i++)
                {
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},{1})", Common.Global.DeviceInfo.deviceName, string.Format("AT+QCFG=\"nwscanmode\",{0}", type)));
                    IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, string.Format("AT+QCFG=\"nwscanmode\",{0}", type));
                    strRst = Marshal.PtrToStringAnsi(pIP);
                    SmartPhoneBoxSDK.Free(pIP);
                    Common.CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + strRst);
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isOk = true;
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (isOk)
                {
                    Thread.Sleep(1000);
                    for (int i = 0; i < 3; i++)
                    {
                        Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},{1})", Common.Global.DeviceInfo.deviceName, "at+csq"));
                        strRst = Marshal.PtrToStringAnsi(SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, "at+csq"));
                        Common.CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + strRst);
                        if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                        {
                            isSign = true;
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    if (isSign)
                    {

                        // Example: "+CSQ: 23,99\r\n\r\nOK" loses its \r and splits into "+CSQ:
                        // 23,99", "" and "OK". The first line containing csq becomes "23,99" after
                        // spaces and the prefix are removed, and the part before the comma gives
                        // 23.
                        strRst = strRst.Replace("\r", "");
                        string sign = strRst.Split('\n').FirstOrDefault(t => t.ToLower().Contains("csq"));
                        if (sign != null)
                        {
                            sign = sign.Replace(" ", "").Replace("+CSQ:", "");
                            // A non-numeric first field makes Convert.ToInt32 throw; the catch
                            // logs it, and -1 is returned.
                            rstSign = Convert.ToInt32(sign.Split(',')[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
            Common.CommonExcute.WriteLog(string.Format("SignTest({0}) [{1}]", type, rstSign));
            return rstSign;
        }
        /// <summary>
        /// 获取SIM卡的CCID
        /// </summary>
        /// <returns></returns>
        private string GetCCID()
        {
            // Returns the empty string, never null, when the query fails or the reply has no ccid
            // line; SIMXF treats that as a card the module cannot read.
            string rstCCID = string.Empty;
            try
            {
                string strRst = string.Empty;
                bool isIccid = false;
                //按照获取iccid尝试3次
                for (int i = 0; i < 3; i++)
                {
                    Common.CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},{1})", Common.Global.DeviceInfo.deviceName, "at+iccid"));
                    lock (Common.RealTimeState.SDKLock)
                    {
                        IntPtr pIP = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Common.Global.DeviceInfo.deviceName, "at+iccid");
                        strRst = Marshal.PtrToStringAnsi(pIP);
                        SmartPhoneBoxSDK.Free(pIP);
                    }
                    Common.CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + strRst);
                    if (!string.IsNullOrEmpty(strRst) && strRst.ToLower().Contains("ok"))
                    {
                        isIccid = true;
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (isIccid)
                {

                    // Parsed like the signal reply: each \r is dropped and the first line
                    // containing ccid in any case is taken. Spaces and the +ICCID: prefix are then
                    // removed, so "+ICCID: <digits>" yields just the digits.
                    strRst = strRst.Replace("\r", "");
                    string iccid = strRst.Split('\n').FirstOrDefault(t => t.ToLower().Contains("ccid"));
                    if (iccid != null)
                    {
                        rstCCID = iccid.Replace(" ", "").Replace("+ICCID:", "");
                    }
                }
            }
            catch (Exception ex)
            {
                Common.CommonExcute.WriteException(ex);
            }
            return rstCCID;
        }
        #endregion

    }
}
