/*
 * Handles what happens when a phone box device drops off, adds rounded-up call minutes to the
 * cloud talk-time counters, and starts and stops the audio played to the far end of a call. Most
 * methods hand their work to a background task and catch and log their own exceptions, so callers
 * never see a failure. Devices reached over WebSocket commands get playback through WsCommonExcute
 * calls. Each such call is tried up to three times, one second apart, and IsPlayAudioTask records
 * that playback started so the stop methods send a stop only when needed. Other devices play a
 * file from the SoftwareAudio folder through NAudio, sharing WaveOutOpposite,
 * AudioFileReaderOpposite and IVRPlayAudioTimer on the DeviceInfo between the start and stop
 * methods. Each start method calls its matching stop first, so one device never has two players or
 * timers running.
 */
using ZENVIVEL.Data;
using NAudio.Wave;
using NPOI.SS.Formula.Functions;
using NPOI.Util;
using NPOI.XWPF.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Application = System.Windows.Application;
using DataTable = System.Data.DataTable;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using MessageBox = System.Windows.Forms.MessageBox;
using Screen = System.Windows.Forms.Screen;
using Window = System.Windows.Window;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// Runs on a background task and does nothing unless both TempCloudManage.IsEnable and
        /// TalkTimeEnable are set. It turns the call's talk time, a string of seconds, into whole
        /// minutes rounded up, adds them to the database row for the call's ccid, and applies the
        /// same increment to the cached list so both show the same total. A talktime that
        /// Convert.ToInt32 cannot parse throws inside the try and is only logged.
        /// </summary>
        private static void AddCloudTalkTime(CallLogRecord callModel)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (TempCloudManage.IsEnable && TempCloudManage.TalkTimeEnable)
                    {
                        string ccid = callModel.ccid;
                        string sqlText = string.Empty;
                        // Calls with no ccid, or with an empty talktime or exactly "0", add
                        // nothing. A value such as "00" passes this test and then rounds to 0
                        // minutes below.
                        if (!string.IsNullOrWhiteSpace(ccid) && !string.IsNullOrWhiteSpace(callModel.talktime) && callModel.talktime != "0")
                        {
                            // Ceiling division to minutes. For example "125" gives 125 / 60 = 2,
                            // and the remainder 5 adds one for 3 minutes. "120" stays at 2, and
                            // "59" becomes 0 + 1 = 1.
                            int talkTime = Convert.ToInt32(callModel.talktime) / 60;

                            if (Convert.ToInt32(callModel.talktime) % 60 != 0)
                            {
                                talkTime = talkTime + 1;
                            }

                            // The increment is done in SQL (talktime = talktime + n), so it adds
                            // to whatever the row holds rather than overwriting it. Backslashes
                            // and single quotes in ccid are doubled so the value stays inside the
                            // quoted literal.
                            sqlText = string.Format("update cloudtalktimemanage set talktime = talktime + {0} where ccid = '{1}'"
                                , talkTime, ccid.Replace("\\", "\\\\").Replace("'", "''"));

                            App.newEntityCommon.ExecuteSql(sqlText);

                            // The cache lookup uses the unescaped ccid. When no cached entry
                            // matches, only the database row changes.
                            CloudTalkTimeManage? newTimeModel = TempCloudTalkTimeManageList.FirstOrDefault(t => t.CCID == ccid);

                            if (newTimeModel != null)
                            {
                                newTimeModel.TalkTime += talkTime;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.WriteException();
                }
            });
        }


        /// <summary>
        /// 设备硬件链接断开
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void DeviceUnConnection(DeviceInfo excuteDeviceInfo, PhoneNotice? nowPhoneNotice)
        {
            // The whole teardown runs on a background task while holding RealTimeState.OpenLock,
            // so it does not interleave with other code that takes the same lock. The steps run in
            // order: drop the device from the list, log unexpected drops, release the AXB slot,
            // stop recordings, close the pop-up, clear the per-device call state, notify clients,
            // choose a current device, then reopen devices.
            Task.Factory.StartNew(() =>
            {
                lock (RealTimeState.OpenLock)
                {
                    try
                    {
                        if (excuteDeviceInfo != null)
                        {
                            // Invoke is synchronous, so DeviceList no longer holds this device by
                            // the time the later checks run. These include the DeviceList.Any and
                            // DeviceList[0] steps further down.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DeviceList.Remove(excuteDeviceInfo);
                            });

                            // IsAPICloseConnect marks a disconnect that was requested on purpose.
                            // Only other disconnects get a disconnectedinfo row with the device's
                            // name, day, timestamp and last work state. The insert runs on its own
                            // task, so the teardown does not wait for the database.
                            if (!excuteDeviceInfo.IsAPICloseConnect)
                            {
                                //设备连接正常失败之后 记录断开连接之前的状态
                                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        #region 记录断开连接之前的状态

                                        // Single quotes are doubled so the name can sit inside the
                                        // SQL literal. A null name is formatted by string.Format
                                        // as an empty value.
                                        string deviceName = excuteDeviceInfo.deviceName?.Replace("'", "''");
                                        string updateDate = DateTime.Now.ToString("yyyy-MM-dd");
                                        string updateDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        string deviceState = excuteDeviceInfo.deviceWorkState.ToString();
                                        string sqlText = string.Empty;
                                        sqlText = string.Format("insert into disconnectedinfo(devicename,updatedate,updatedatetime,devicestate) values('{0}','{1}','{2}','{3}')", deviceName, updateDate, updateDateTime, deviceState);
                                        App.entityCommon.ExecuteSql(sqlText);

                                        #endregion
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.WriteException();
                                    }

                                });

                            }

                            // The flag is cleared after it has been read. A later drop of the same
                            // DeviceInfo object is then logged unless the flag is set again first.
                            excuteDeviceInfo.IsAPICloseConnect = false;

                            bool isAXBDevice = false;

                            // The AXB slot is released only when transfer dialing is on,
                            // double-AXB mode is on and TransferDialType is "2". The device must
                            // also appear, by exact case-sensitive name, in the comma-separated
                            // ConfigInfo.DeviceInfoA list. For example, with "a1,a2", the name
                            // "a2" matches but " a2" does not.
                            if (ConfigInfo.TransferDial == true)
                            {
                                if (ConfigInfo.DoubleAXBVersion == true && ConfigInfo.TransferDialType == "2")
                                {
                                    if (ConfigInfo.DeviceInfoA.Split(',').ToList().Any(t => t == excuteDeviceInfo?.deviceName))
                                    {
                                        isAXBDevice = true;
                                    }

                                    CommonExcute.WriteLog($"isAXBDevice = {isAXBDevice}");

                                    if (isAXBDevice)
                                    {
                                        // AXBUseLock guards the pair isAXBUseing and
                                        // axbUseDeviceName. The slot is freed only when this
                                        // device is its current holder, so dropping an A device
                                        // that is not using it leaves another device's claim
                                        // untouched.
                                        lock (AXBUseLock)
                                        {
                                            if (DeviceInfoX.axbUseDeviceName == excuteDeviceInfo.deviceName)
                                            {
                                                CommonExcute.WriteLog($"AXB Using unlock true xdevice = {DeviceInfoX.axbUseDeviceName} device = {excuteDeviceInfo.deviceName}");
                                                DeviceInfoX.isAXBUseing = false;
                                                DeviceInfoX.axbUseDeviceName = string.Empty;
                                            }
                                            else
                                            {
                                                CommonExcute.WriteLog($"AXB Using unlock false xdevice = {DeviceInfoX.axbUseDeviceName} device = {excuteDeviceInfo.deviceName}");
                                            }
                                        }
                                    }
                                }
                            }

                            // Both the local and the web auto recordings for this device are
                            // stopped before its call state is cleared below.
                            NewRecordStop(excuteDeviceInfo, false);

                            WebAutoNewRecordStop(excuteDeviceInfo, false, false, string.Empty);

                            if (nowPhoneNotice != null)
                            {
                                // The pop-up is a window, so it is removed from phoneNoticeList
                                // and closed on the dispatcher thread.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    phoneNoticeList.Remove(nowPhoneNotice);
                                    nowPhoneNotice.Close();

                                    CommonExcute.WriteLog($"弹屏关闭(断开连接)");
                                }));
                            }

                            // Only the first pending call-log entry with this device name is
                            // removed.
                            SaveCallLogInfoList.Remove(SaveCallLogInfoList.FirstOrDefault(t => t?.devicename == excuteDeviceInfo.deviceName));

                            // When the WebSocket server is enabled, every connected client
                            // receives a DeviceConnectedState message with state false for this
                            // device.
                            if (ConfigInfo.WebSocketEnable == true)
                            {
                                ServerResult serverResult = new ServerResult() { type = ReturnType.DeviceConnectedState.ToString(), devicename = excuteDeviceInfo.deviceName, dynamicdata = new DeviceState() { state = false, devicename = excuteDeviceInfo.deviceName } };
                                ServerExcute.SendAllClientMsg(CommonExcute.ObjectToString(serverResult));
                            }

                            // Each of these removes only the first call-state entry and the first
                            // auto-call entry for the device. Removing the auto-call entry is also
                            // what makes a running IVRMaxTimeExcute loop for this device return
                            // early.
                            DeviceCallStateList.Remove(DeviceCallStateList.FirstOrDefault(t => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName));

                            AutoCallList.Remove(AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName));

                            // A disconnected AS03 device resets CurrASState to -1.
                            if (excuteDeviceInfo.deviceType == DeviceType.AS03)
                            {
                                CurrASState = -1;
                            }

                            DeviceList = DeviceList;

                            // The current device is replaced only when it is null. It falls back
                            // to the first remaining device, or, when none are left, to a
                            // placeholder with an empty name and type UnKnown, so later code still
                            // gets a non-null DeviceInfo.
                            if (DeviceInfo == null)
                            {
                                if (DeviceList.Count > 0)
                                {
                                    DeviceInfo = DeviceList[0];
                                }
                                else
                                {
                                    DeviceInfo = new DeviceInfo() { deviceName = string.Empty, deviceType = DeviceType.UnKnown };
                                }
                            }

                            // MC41Connected is recomputed from the remaining devices and is true
                            // while any AS04 is still listed.
                            MC41Connected = DeviceList.Any(t => t.deviceType == DeviceType.AS04);
                            // Waits one second and then calls OpenDevice, all while still holding
                            // OpenLock.
                            Thread.Sleep(1000);

                            OpenDevice();


                            // Sends the IsDeviceConnected change notice before UpdateMC41State
                            // runs.
                            NotifyStaticPropertyChanged("IsDeviceConnected");

                            UpdateMC41State();
                        }


                    }
                    catch (Exception ex)
                    {
                        ex.WriteException();
                    }
                }
            });
        }

        /// <summary>
        /// Changes no values. It only raises change notifications for the six SIM call minute and
        /// count properties, so anything bound to them reads them again.
        /// </summary>
        public static void InitSIMCallMinuteCount()
        {
            try
            {
                NotifyStaticPropertyChanged("SIMCallMinuteEnable");
                NotifyStaticPropertyChanged("SIMCallCountEnable");
                NotifyStaticPropertyChanged("SIMCallMinute");
                NotifyStaticPropertyChanged("SIMCallCount");
                NotifyStaticPropertyChanged("SIMCallCountUnConnected");
                NotifyStaticPropertyChanged("SIMCallCountConnected");
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }


        /// <summary>
        /// 在线回传信息时间
        /// </summary>
        /// <param name="autoCallStateModel"></param>
        /// <returns></returns>
        private static bool IVRWaitTimeExcute(AutoCallState autoCallStateModel)
        {

            try
            {

                return true;
            }
            catch (Exception ex)
            {
                ex.WriteException();
                return false;
            }
        }
        /// <summary>
        /// IVR超时时间
        /// </summary>
        /// <param name="autoCallStateModel"></param>
        private static void IVRMaxTimeExcute(AutoCallState autoCallStateModel, DeviceInfo excuteDeviceInfo)
        {
            // Runs on a background task as a watchdog for the IVR playback. It checks once a
            // second for up to IVRMaxTime rounds. If the call has ended or been handed off, it
            // returns without touching the audio. Otherwise, after the last round it stops the
            // outgoing audio and hangs up. For example, IVRMaxTime = 30 gives about 30 seconds of
            // checks before the forced stop.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // An IVRMaxTime of zero or less turns the limit off completely: no checks, no
                    // stop, no hang-up.
                    if (autoCallStateModel.IVRMaxTime > 0)
                    {
                        for (int i = 0; i < autoCallStateModel.IVRMaxTime; i++)
                        {
                            //强制结束
                            if (!AutoCallList.Any(t => t.deviceInfo.deviceName == autoCallStateModel?.deviceInfo?.deviceName) || !DeviceList.Any(t => t.deviceName == autoCallStateModel?.deviceInfo?.deviceName) || autoCallStateModel.deviceInfo?.deviceWorkState == DeivceWorkState.IDLE || autoCallStateModel.deviceInfo?.isTransfer == true)
                            {
                                // The early return fires in four cases: the auto-call entry for
                                // the device is gone, the device is no longer in DeviceList, the
                                // device has gone IDLE, or the call is being transferred. The log
                                // prints these four tests in that order, followed by the state
                                // model.
                                CommonExcute.WriteLog($"IVR最大播放时长中途返回" +
                                    $" {!AutoCallList.Any(t => t.deviceInfo.deviceName == autoCallStateModel?.deviceInfo?.deviceName)}," +
                                    $"{!DeviceList.Any(t => t.deviceName == autoCallStateModel?.deviceInfo?.deviceName)}," +
                                    $"{autoCallStateModel.deviceInfo?.deviceWorkState == DeivceWorkState.IDLE}," +
                                    $"{autoCallStateModel.deviceInfo?.isTransfer == true}" +
                                    $" model=[{(autoCallStateModel != null ? CommonExcute.ObjectToString(autoCallStateModel) : "null")}]");
                                return;
                            }
                            // Each round sleeps one second after its checks, so the total wait is
                            // IVRMaxTime seconds plus the time the checks take.
                            Thread.Sleep(1000);
                        }

                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放至IVR最大时长_停止播放");

                        // The audio is stopped even if a transfer began after the last check. The
                        // hang-up happens only when isTransfer is exactly false, so a null
                        // deviceInfo (where null == false is false) skips the hang-up.
                        OutCallAudioStop(excuteDeviceInfo);

                        if (autoCallStateModel.deviceInfo?.isTransfer == false)
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放至IVR最大时长触发_挂机");
                            CommonExcute.CommHangUp(autoCallStateModel.deviceInfo);
                        }

                    }

                }
                catch (Exception ex)
                {
                    ex.WriteException();
                }
            });
        }


        /// <summary>
        /// 外呼等待对方挂断
        /// </summary>
        /// <param name="autoCallStateModel"></param>
        private static void WaitHangUp(AutoCallState autoCallStateModel)
        {
            Task.Factory.StartNew(() =>
            {
            });
        }

        #region IVR
        /// <summary>
        /// Plays the greeting for an incoming call. An MT7688 device is asked to play
        /// ConfigInfo.InCallPlayFile itself. Any other device plays SoftwareAudio\InCallPlayFile
        /// locally, on a loop, through the output device matched by OutAudioName. If anything
        /// throws, the method stops the timer, waits a second and starts over by calling itself,
        /// and it keeps doing this for as long as the start keeps throwing.
        /// </summary>
        private static void InCallPlayStart(DeviceInfo excuteDeviceInfo)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (excuteDeviceInfo?.deviceType == DeviceType.MT7688)
                    {
                        if (!string.IsNullOrWhiteSpace(ConfigInfo?.InCallPlayFile))
                        {
                            bool isInCallPlayStart = false;

                            // Up to three attempts with a one-second pause after each failure,
                            // including the last, so giving up takes about three seconds.
                            // IsPlayAudioTask is set only on success, and InCallPlayStop relies on
                            // it.
                            for (int i = 0; i < 3; i++)
                            {
                                isInCallPlayStart = WsCommonExcute.Ws_StartPlayAudio(ConfigInfo.InCallPlayFile);
                                if (isInCallPlayStart == true)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }



                            if (isInCallPlayStart)
                            {
                                excuteDeviceInfo.IsPlayAudioTask = true;

                                CommonExcute.WriteLog($"[{"MT7688"}] 来电放音");
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{"MT7688"}] 来电放音失败");

                            }
                        }
                        else
                        {
                            CommonExcute.WriteLog($"[{"MT7688"}] 来电放音失败，没有设置呼出播放语音");
                        }

                    }
                    else
                    {
                        int outIndex = 0;
                        string playFile = string.Empty;
                        // Any earlier local playback is stopped first. Its timer is halted and its
                        // reader disposed, so a second call never leaves two timers replaying the
                        // file.
                        InCallPlayStop(excuteDeviceInfo);

                        ObservableCollection<string> observableCollection = new ObservableCollection<string>();

                        // Output devices are listed in NAudio device-number order, so an item's
                        // index in this list is the DeviceNumber that selects it.
                        for (int i = 0; i < WaveOut.DeviceCount; i++)
                        {
                            var cap = WaveOut.GetCapabilities(i);

                            observableCollection.Add(cap.ProductName);
                        }

                        // Device 0 is used when OutAudioName is empty or matches nothing.
                        // Otherwise the first device whose product name contains OutAudioName,
                        // ignoring case, wins. For example, "usb" picks "Speakers (USB Audio)".
                        outIndex = 0;

                        if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.OutAudioName))
                        {
                            if (observableCollection.Any(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())))
                            {
                                outIndex = observableCollection.IndexOf(observableCollection.FirstOrDefault(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())));
                            }
                        }

                        // The path is relative, so it is resolved against the process's current
                        // working directory.
                        playFile = $"{"SoftwareAudio"}\\{ConfigInfo.InCallPlayFile}";

                        if (File.Exists(playFile))
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 来电放音");

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // This reader is opened only to read the file's length for the
                                // repeat interval. Each tick then assigns its own fresh reader for
                                // playback.
                                excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);
                                // A 12-second file gives an interval of 15 seconds.
                                TimeSpan playInterval = excuteDeviceInfo.AudioFileReaderOpposite.TotalTime + new TimeSpan(0, 0, 3);
                                excuteDeviceInfo.IVRPlayAudioTimer = new DispatcherTimer();
                                // The tick fires on the dispatcher thread but passes the audio
                                // work to a task. That task stops the previous output, opens the
                                // file again, binds a new WaveOut to the chosen device and plays
                                // it, so each repeat starts from the beginning.
                                excuteDeviceInfo.IVRPlayAudioTimer.Tick += (s, a) =>
                                {
                                    ((DispatcherTimer)s).Interval = playInterval;
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            excuteDeviceInfo.WaveOutOpposite?.Stop();

                                            excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);

                                            excuteDeviceInfo.WaveOutOpposite = new WaveOut();

                                            excuteDeviceInfo.WaveOutOpposite.DeviceNumber = outIndex;

                                            excuteDeviceInfo.WaveOutOpposite.Init(excuteDeviceInfo.AudioFileReaderOpposite);

                                            excuteDeviceInfo.WaveOutOpposite.Play();

                                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 来电放音 FileName = [{playFile}]");
                                        }
                                        catch (Exception ex)
                                        {
                                            ex.WriteException();
                                        }
                                    });

                                };
                                excuteDeviceInfo.IVRPlayAudioTimer.Start();
                                // The first tick uses the default zero interval and plays almost
                                // at once; each tick then sets the interval, so later ticks
                                // repeat the file every TotalTime plus 3 seconds.
                            });
                        }
                        else
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 没有找到呼入播放语音文件 " + playFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Stopping the timer first keeps an orphaned timer from replaying while the
                    // retry builds a new one.
                    ex.WriteException();

                    excuteDeviceInfo.IVRPlayAudioTimer?.Stop();
                    Thread.Sleep(1000);
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 来电放音异常 重新开启");
                    InCallPlayStart(excuteDeviceInfo);
                }
            });



        }

        /// <summary>
        /// Synchronous counterpart of InCallPlayStart, selected by the same MT7688 type check. For
        /// MT7688 it sends the device-side stop only if IsPlayAudioTask is set, clearing the flag
        /// first, so repeated stops send one command. For other devices it halts the repeat timer
        /// on the dispatcher, then stops and drops the output and disposes the reader. A null
        /// device reaches the else branch, and the resulting exception is logged.
        /// </summary>
        private static void InCallPlayStop(DeviceInfo excuteDeviceInfo)
        {
            try
            {

                if (excuteDeviceInfo?.deviceType == DeviceType.MT7688)
                {
                    if (excuteDeviceInfo.IsPlayAudioTask == true)
                    {
                        excuteDeviceInfo.IsPlayAudioTask = false;

                        WsCommonExcute.Ws_StopPlayAudio();

                        CommonExcute.WriteLog($"[{"MT7688"}] 来电放音停止");
                    }

                }
                else
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 呼入播放语音结束");

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        excuteDeviceInfo.IVRPlayAudioTimer?.Stop();
                    });

                    excuteDeviceInfo.WaveOutOpposite?.Stop();
                    excuteDeviceInfo.WaveOutOpposite = null;

                    excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                    excuteDeviceInfo.AudioFileReaderOpposite = null;
                }
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }

        /// <summary>
        /// Plays the outgoing-call greeting and mirrors InCallPlayStart. It first records a use of
        /// function 2 for the device through DeviceUseFunctionInfoCheck. It chooses the device-side
        /// path with IsWsDevice rather than a device-type check, and it uses
        /// ConfigInfo.OutCallAudioFile. If anything throws, it stops the timer, waits a second and
        /// starts over.
        /// </summary>
        private static void OutCallAudioStart(DeviceInfo excuteDeviceInfo)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo?.deviceName, 2);

                    if (CommonExcute.IsWsDevice(excuteDeviceInfo))
                    {
                        //启动去电语音播放
                        if (!string.IsNullOrWhiteSpace(ConfigInfo?.OutCallAudioFile))
                        {

                            bool isOutCallAudioFile = false;

                            // Same retry rule as the incoming path: three attempts, one second
                            // apart. IsPlayAudioTask is set on success so OutCallAudioStop knows
                            // to send a stop.
                            for (int i = 0; i < 3; i++)
                            {
                                isOutCallAudioFile = WsCommonExcute.Ws_StartPlayAudio(ConfigInfo.OutCallAudioFile);
                                if (isOutCallAudioFile == true)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }

                            if (isOutCallAudioFile)
                            {
                                excuteDeviceInfo.IsPlayAudioTask = true;

                                CommonExcute.WriteLog($"[{"MT7688"}] 去电放音");
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{"MT7688"}] 去电放音失败");

                            }
                        }
                        else
                        {
                            CommonExcute.WriteLog($"[{"MT7688"}] 去电放音失败，没有设置呼出播放语音");
                        }

                    }
                    else
                    {
                        int outIndex = 0;
                        string playFile = string.Empty;
                        // The earlier playback is stopped first. OutCallAudioStop also pauses 100
                        // ms before returning, so the new playback below starts after that pause.
                        OutCallAudioStop(excuteDeviceInfo);

                        ObservableCollection<string> observableCollection = new ObservableCollection<string>();

                        for (int i = 0; i < WaveOut.DeviceCount; i++)
                        {
                            var cap = WaveOut.GetCapabilities(i);

                            observableCollection.Add(cap.ProductName);
                        }

                        // outIndex stays 0 unless a product name contains OutAudioName, ignoring
                        // case. The first such name wins.
                        if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.OutAudioName))
                        {
                            if (observableCollection.Any(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())))
                            {
                                outIndex = observableCollection.IndexOf(observableCollection.FirstOrDefault(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())));
                            }
                        }

                        playFile = $"{"SoftwareAudio"}\\{ConfigInfo.OutCallAudioFile}";

                        if (File.Exists(playFile))
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 去电放音 DeviceIndex = [{outIndex}]");

                            Application.Current.Dispatcher.Invoke(() =>
                            {

                                excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);
                                TimeSpan playInterval = excuteDeviceInfo.AudioFileReaderOpposite.TotalTime + new TimeSpan(0, 0, 3);
                                excuteDeviceInfo.IVRPlayAudioTimer = new DispatcherTimer();
                                excuteDeviceInfo.IVRPlayAudioTimer.Tick += (s, a) =>
                                {
                                    ((DispatcherTimer)s).Interval = playInterval;
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            excuteDeviceInfo.WaveOutOpposite?.Stop();
                                            // Each repeat disposes the previous reader before
                                            // opening a new one, so only one file handle per
                                            // device stays open across repeats.
                                            excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();

                                            excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);
                                            excuteDeviceInfo.WaveOutOpposite = new WaveOut();
                                            excuteDeviceInfo.WaveOutOpposite.DeviceNumber = outIndex;
                                            excuteDeviceInfo.WaveOutOpposite.Init(excuteDeviceInfo.AudioFileReaderOpposite);
                                            excuteDeviceInfo.WaveOutOpposite.Play();

                                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 去电放音 FileName = [{playFile}]");
                                        }
                                        catch (Exception ex)
                                        {
                                            ex.WriteException();
                                        }

                                    });

                                };
                                excuteDeviceInfo.IVRPlayAudioTimer.Start();
                                // The first tick fires immediately with the default interval and
                                // sets the interval, then the greeting repeats every file length
                                // plus 3 seconds, e.g. a 12 s file replays every 15 s.
                            });
                        }
                        else
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 没有找到呼出播放语音文件 " + playFile);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The retry calls the whole method again, including the
                    // DeviceUseFunctionInfoCheck call at its start.
                    ex.WriteException();
                    excuteDeviceInfo.IVRPlayAudioTimer?.Stop();
                    Thread.Sleep(1000);
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 去电放音异常 重新开启");
                    OutCallAudioStart(excuteDeviceInfo);
                }
            });
        }

        /// <summary>
        /// Public, because the IVR time limit also calls it. Devices reached over WebSocket get a
        /// stop command only when IsPlayAudioTask shows that playback was started, and the flag is
        /// cleared first. Local playback is torn down in order: timer halted on the dispatcher so
        /// no new repeat begins, output stopped and dropped, reader disposed, then a 100 ms pause
        /// before returning.
        /// </summary>
        public static void OutCallAudioStop(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (CommonExcute.IsWsDevice(excuteDeviceInfo))
                {
                    if (excuteDeviceInfo.IsPlayAudioTask == true)
                    {
                        excuteDeviceInfo.IsPlayAudioTask = false;

                        WsCommonExcute.Ws_StopPlayAudio();

                        CommonExcute.WriteLog($"[{"MT7688"}] 去电放音停止");
                    }

                }
                else
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 呼出播放语音结束");
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        excuteDeviceInfo.IVRPlayAudioTimer?.Stop();
                    });
                    excuteDeviceInfo.WaveOutOpposite?.Stop();
                    excuteDeviceInfo.WaveOutOpposite = null;

                    excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                    excuteDeviceInfo.AudioFileReaderOpposite = null;
                    Thread.Sleep(100);
                }

            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }
        #endregion


        /// <summary>
        /// Plays the transfer prompt once, not on a loop. On a WebSocket device it first switches
        /// the audio path with Ws_SetLocalToRemote(false), in up to three tries, and starts the
        /// file only if that switch succeeded and a file is configured. Locally it prepares the
        /// output, sends the SDK audio-routing call, schedules TransferAudioStop for when the file
        /// ends, and then plays. The outer try covers scheduling the task, and the inner one covers
        /// the work itself.
        /// </summary>
        private static void TransferAudioStart(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (CommonExcute.IsWsDevice(excuteDeviceInfo))
                        {
                            bool isTrans = false;
                            for (int i = 0; i < 3; i++)
                            {
                                //开启业务放音通道
                                isTrans = WsCommonExcute.Ws_SetLocalToRemote(false);
                                if (isTrans == true)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }

                            // The else branch logs the same message both when no file is
                            // configured and when all three channel switches failed.
                            if (!string.IsNullOrWhiteSpace(ConfigInfo?.TransferAudioFile) && isTrans)
                            {
                                //启动去电语音播放
                                bool isOutCallAudioFile = false;

                                // The start is tried three times, one second apart. A success sets
                                // IsPlayAudioTask.
                                for (int i = 0; i < 3; i++)
                                {
                                    isOutCallAudioFile = WsCommonExcute.Ws_StartPlayAudio(ConfigInfo.TransferAudioFile);
                                    if (isOutCallAudioFile == true)
                                    {
                                        break;
                                    }
                                    Thread.Sleep(1000);
                                }

                                if (isOutCallAudioFile)
                                {
                                    excuteDeviceInfo.IsPlayAudioTask = true;

                                    CommonExcute.WriteLog($"[{"MT7688"}] 去电放音");
                                }
                                else
                                {
                                    CommonExcute.WriteLog($"[{"MT7688"}] 去电放音失败");

                                }
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{"MT7688"}] 去电放音失败，没有设置呼出播放语音");
                            }
                        }
                        else
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo}] 播放转接语音开始");

                            //开放音音频通道
                            ObservableCollection<string> observableCollection = new ObservableCollection<string>();

                            for (int i = 0; i < WaveOut.DeviceCount; i++)
                            {
                                var cap = WaveOut.GetCapabilities(i);

                                observableCollection.Add(cap.ProductName);
                            }

                            int outIndex = 0;

                            if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.OutAudioName))
                            {
                                if (observableCollection.Any(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())))
                                {
                                    outIndex = observableCollection.IndexOf(observableCollection.FirstOrDefault(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())));
                                }
                            }

                            string playFile = $"{"SoftwareAudio"}\\{ConfigInfo.TransferAudioFile}";

                            // Any existing output is stopped before it is replaced. The old reader
                            // is not touched here.
                            if (File.Exists(playFile))
                            {
                                excuteDeviceInfo.WaveOutOpposite?.Stop();

                                excuteDeviceInfo.WaveOutOpposite = new WaveOut();

                                excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);

                                excuteDeviceInfo.WaveOutOpposite.DeviceNumber = outIndex;

                                excuteDeviceInfo.WaveOutOpposite.Init(excuteDeviceInfo.AudioFileReaderOpposite);

                                // RealTimeState.SDKLock keeps this SmartPhoneBoxSDK call from
                                // running at the same time as other SDK calls that take the lock.
                                // The argument 0 is passed as it stands, and the result is only
                                // logged.
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"Send SetAudioEnable_Headset_to_Channel_Multi({excuteDeviceInfo.deviceName},0)");

                                    bool ret = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(excuteDeviceInfo.deviceName, 0);

                                    CommonExcute.WriteLog($"Return SetAudioEnable_Headset_to_Channel_Multi " + ret);
                                }

                                //执行完插桩音频后，关闭插桩音频发送
                                Task.Factory.StartNew(() =>
                                {
                                    // The cast applies to TotalSeconds before the multiplication.
                                    // A 12.2-second file gives (int)12.2 = 12, so 12 * 1000 + 500
                                    // = 12500 ms. The countdown starts just before Play is called
                                    // below.
                                    Thread.Sleep((int)excuteDeviceInfo.AudioFileReaderOpposite.TotalTime.TotalSeconds * 1000 + 500);
                                    TransferAudioStop(excuteDeviceInfo);
                                });

                                excuteDeviceInfo.WaveOutOpposite.Play();
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 没有找到转接语音文件 " + playFile);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.WriteException();
                    }
                });
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }

        /// <summary>
        /// Ends the transfer prompt. On a WebSocket device it always sends the stop and then
        /// switches the audio back with Ws_SetRemoteToLocal(true), without checking
        /// IsPlayAudioTask. Locally it stops and drops the output and disposes the reader. There is
        /// no timer to halt, because the transfer prompt plays once, and TransferAudioStart's
        /// delayed task calls this method when the file ends.
        /// </summary>
        private static void TransferAudioStop(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (CommonExcute.IsWsDevice(excuteDeviceInfo))
                {
                    WsCommonExcute.Ws_StopPlayAudio();

                    WsCommonExcute.Ws_SetRemoteToLocal(true);
                }
                else
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放转接语音结束");
                    excuteDeviceInfo.WaveOutOpposite?.Stop();
                    excuteDeviceInfo.WaveOutOpposite = null;

                    excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                    excuteDeviceInfo.AudioFileReaderOpposite = null;
                }
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }
    }
}
