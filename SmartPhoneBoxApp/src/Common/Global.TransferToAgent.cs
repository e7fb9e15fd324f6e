using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.ViewModel;
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using WpfUIKit;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// 转人工
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        public static void TransferArtificial(DeviceInfo excuteDeviceInfo, bool notWait = false, bool isForce = false)
        {
            // TransferLock serialises transfers, so two devices cannot both pass the
            // no-one-transferred check at once.
            lock (TransferLock)
            {
                PhoneNotice nowPhoneNotice = phoneNoticeList.FirstOrDefault(t => t.deviceInfo == excuteDeviceInfo);
                // With transfer tips disabled, no tip audio or ring is played, whatever the caller
                // passed.
                if (ConfigInfo.IsTransferTips == false) notWait = true;
                try
                {
                    //已有人转人工
                    //第一个
                    DeviceInfo model = DeviceList.FirstOrDefault(t => t.isTransfer == true);
                    // A transfer proceeds only while no device has isTransfer set, so at most one
                    // device holds the transfer. isForce bypasses that check.
                    if (model == null || isForce == true)
                    {
                        // With a null device, null == false is false, so this branch logs the
                        // already-transferred message instead of transferring.
                        if (excuteDeviceInfo?.isTransfer == false || isForce == true)
                        {
                            if (isForce == true)
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 强制转接人工");
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 转接人工");
                            }
                            excuteDeviceInfo.isTransfer = true;
                            // Requires a matching SaveCallLogInfoList entry. Without one, the
                            // exception goes to the catch below after the device flag is already
                            // set, and monitoring and recognition are not stopped.
                            SaveCallLogInfoList.FirstOrDefault(t => t.deviceInfo == excuteDeviceInfo).isTransfer = true;
                            //结束话务监控
                            OutCallAudioStop(excuteDeviceInfo);
                            //结束机器人应答
                            SpeechRecognStop(excuteDeviceInfo);
                            if (!notWait)
                            {
                                //转接提醒UI
                                if (ConfigInfo.IsTransferEnable == true)
                                {
                                    TransferAudioStart(excuteDeviceInfo);
                                }
                                if (ConfigInfo.IsArtificialRingEnable == true)
                                {
                                    //转接提醒语音
                                    ArtificialRingStart(excuteDeviceInfo);
                                }
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                });
                            }
                            Task.Factory.StartNew(() =>
                            {
                            });
                        }
                        else
                        {
                            CommonExcute.WriteLog("人工已转接,无需重复调用");
                        }
                    }
                    else
                    {
                        Task.Factory.StartNew(() =>
                        {
                        });
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// 人工铃声通知开启
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void ArtificialRingStart(DeviceInfo excuteDeviceInfo)
        {
            // Runs on a pool task so the caller, which may hold TransferLock, is not held up by
            // buzzer retries or dispatcher calls.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (ConfigInfo.FMQInCallEnable == true)
                    {
                        //蜂鸣器响
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声[蜂鸣器]开始");
                        // Up to 3 attempts with a 1 s pause after each failure, so about 3 s at
                        // most when the buzzer never answers.
                        for (int i = 0; i < 3; i++)
                        {
                            CommonExcute.WriteLog($"Send Set_buzz_ring_Multi({excuteDeviceInfo.deviceName},1)");
                            bool ret = SmartPhoneBoxSDK.Set_buzz_ring_Multi(excuteDeviceInfo.deviceName, 1);
                            CommonExcute.WriteLog($"Return Set_buzz_ring_Multi " + ret);
                            if (ret == true) break;
                            Thread.Sleep(1000);
                        }
                        // Runs whether or not the buzzer call succeeded.
                        CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo?.deviceName, 0);
                    }
                    else
                    {
                        //语音
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声开始");
                        ObservableCollection<string> waveOuts = new ObservableCollection<string>();
                        // Product names are collected in device-number order, so an index into
                        // this list is a WaveOut DeviceNumber.
                        int deviceCount = WaveOut.DeviceCount;
                        for (int waveOutDevice = 0; waveOutDevice < deviceCount; waveOutDevice++)
                        {
                            WaveOutCapabilities capabilities = WaveOut.GetCapabilities(waveOutDevice);
                            waveOuts.Add(capabilities.ProductName);
                        }
                        if (waveOuts.Count > 0)
                        {
                            // The relative path resolves against the process working directory.
                            string playFile = $"{"SoftwareAudio"}\\{ConfigInfo.ArtificialRingFile}";
                            // InCallDeviceIndex is static and shared by every device and by both
                            // ring types. The artificial ring also selects its sound card by
                            // InCallAudioDevice.
                            InCallDeviceIndex = -1;
                            //先查找指定名称播放
                            InCallDeviceIndex = waveOuts.IndexOf(ConfigInfo.InCallAudioDevice);
                            if (InCallDeviceIndex == -1)
                            {
                                // An unmatched or empty configured name falls back to device 0.
                                InCallDeviceIndex = 0;
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声默认声卡");
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声 " + ConfigInfo.InCallAudioDevice);
                            }
                            if (File.Exists(playFile))
                            {
                                // Assigned before the dispatcher hop so a stop that runs in
                                // between can clear it and cancel the timer start. Its TotalTime
                                // also sets the repeat interval.
                                excuteDeviceInfo.AudioFileReaderLocal = new AudioFileReader(playFile);
                                AudioFileReader startReader = excuteDeviceInfo.AudioFileReaderLocal;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    //已结束播放则不再启动定时器
                                    if (excuteDeviceInfo.AudioFileReaderLocal != startReader) return;
                                    TimeSpan playInterval = startReader.TotalTime;
                                    // Created inside Dispatcher.Invoke so the timer belongs to the
                                    // UI thread and its Tick runs there. A new timer starts with a
                                    // zero interval, so the first tick fires at once.
                                    excuteDeviceInfo.LocalPlayAudioTimer = new System.Windows.Threading.DispatcherTimer();
                                    excuteDeviceInfo.LocalPlayAudioTimer.Tick += (s, a) =>
                                    {
                                        //首次立即播放，之后按铃声时长重复
                                        ((System.Windows.Threading.DispatcherTimer)s).Interval = playInterval;
                                        // Playback is moved off the UI thread so creating and
                                        // initialising WaveOut never blocks ticks or the stop
                                        // call.
                                        Task.Factory.StartNew(() =>
                                        {
                                            try
                                            {
                                                //播放声音设备
                                                excuteDeviceInfo.WaveOutLocal?.Stop();
                                                // Each repeat replaces AudioFileReaderLocal. That is
                                                // why the stop path disposes both the reader it
                                                // captured and whatever is assigned after.
                                                excuteDeviceInfo.AudioFileReaderLocal = new AudioFileReader(playFile);
                                                excuteDeviceInfo.WaveOutLocal = new WaveOut();
                                                excuteDeviceInfo.WaveOutLocal.DeviceNumber = InCallDeviceIndex;
                                                excuteDeviceInfo.WaveOutLocal.Init(excuteDeviceInfo.AudioFileReaderLocal);
                                                excuteDeviceInfo.WaveOutLocal.Play();
                                            }
                                            catch (Exception ex)
                                            {
                                                CommonExcute.WriteException(ex);
                                            }
                                        });
                                    };
                                    excuteDeviceInfo.LocalPlayAudioTimer.Start();
                                });
                            }
                            else
                            {
                                CommonExcute.WriteLog("没有找到人工铃声语音文件 " + playFile);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 人工铃声通知关闭
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void ArtificialRingStop(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (ConfigInfo.FMQInCallEnable == true)
                {
                    //蜂鸣器响
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声[蜂鸣器]结束");
                    for (int i = 0; i < 3; i++)
                    {
                        CommonExcute.WriteLog($"Send Set_buzz_ring_Multi({excuteDeviceInfo.deviceName},0)");
                        bool ret = SmartPhoneBoxSDK.Set_buzz_ring_Multi(excuteDeviceInfo.deviceName, 0);
                        CommonExcute.WriteLog($"Return Set_buzz_ring_Multi " + ret);
                        if (ret == true) break;
                        Thread.Sleep(1000);
                    }
                    CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo?.deviceName, 0);
                }
                else
                {
                    //语音
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放人工铃声结束");
                    //关闭音频定时器
                    AudioFileReader stoppedReader = null;
                    // The timer is stopped and the reader detached on the UI thread first, so no
                    // further Tick can start playback after the device below is stopped.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        excuteDeviceInfo.LocalPlayAudioTimer?.Stop();
                        stoppedReader = excuteDeviceInfo.AudioFileReaderLocal;
                        excuteDeviceInfo.AudioFileReaderLocal = null;
                    });
                    //播放声音设备
                    excuteDeviceInfo.WaveOutLocal?.Stop();
                    excuteDeviceInfo.WaveOutLocal = null;
                    // Disposed only after WaveOut has stopped, so the reader is not read while
                    // playback is still using it.
                    stoppedReader?.Dispose();
                    // Catches a reader that a tick task assigned after the UI step above had
                    // already captured and cleared the field.
                    excuteDeviceInfo.AudioFileReaderLocal?.Dispose();
                    excuteDeviceInfo.AudioFileReaderLocal = null;
                    //接到线路
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog($"Send SetAudioEnable_Channel_To_Headset_Multi({excuteDeviceInfo.deviceName},1)");
                        // Only the channel-to-headset route is restored here. The artificial ring
                        // never switches the USB audio route, unlike the incoming-call ring.
                        bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(excuteDeviceInfo.deviceName, 1);
                        CommonExcute.WriteLog($"Return SetAudioEnable_Channel_To_Headset_Multi " + ret);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 来电通知开启
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void InCallAudioStart(DeviceInfo excuteDeviceInfo)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (ConfigInfo.FMQInCallEnable == true)
                    {
                        //蜂鸣器响
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声[蜂鸣器]开始");
                        for (int i = 0; i < 3; i++)
                        {
                            CommonExcute.WriteLog($"Send Set_buzz_ring_Multi({excuteDeviceInfo.deviceName},1)");
                            bool ret = SmartPhoneBoxSDK.Set_buzz_ring_Multi(excuteDeviceInfo.deviceName, 1);
                            CommonExcute.WriteLog($"Return Set_buzz_ring_Multi " + ret);
                            if (ret == true) break;
                            Thread.Sleep(1000);
                        }
                        CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo?.deviceName, 0);
                    }
                    else
                    {
                        //语音
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声开始");
                        ObservableCollection<string> waveOuts = new ObservableCollection<string>();
                        int deviceCount = WaveOut.DeviceCount;
                        for (int waveOutDevice = 0; waveOutDevice < deviceCount; waveOutDevice++)
                        {
                            WaveOutCapabilities capabilities = WaveOut.GetCapabilities(waveOutDevice);
                            waveOuts.Add(capabilities.ProductName);
                        }
                        if (waveOuts.Count > 0)
                        {
                            string playFile = $"{"SoftwareAudio"}\\{ConfigInfo.InCallAudioFile}";
                            InCallDeviceIndex = -1;
                            //先查找指定名称播放
                            InCallDeviceIndex = waveOuts.IndexOf(ConfigInfo.InCallAudioDevice);
                            if (InCallDeviceIndex == -1)
                            {
                                InCallDeviceIndex = 0;
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声默认声卡");
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声 " + ConfigInfo.InCallAudioDevice);
                            }
                            if (File.Exists(playFile))
                            {
                                excuteDeviceInfo.AudioFileReaderLocal = new AudioFileReader(playFile);
                                AudioFileReader startReader = excuteDeviceInfo.AudioFileReaderLocal;
                                // Before the ring plays, the headset is switched from the line to
                                // the PC's USB audio: channel off (0), then USB on (1).
                                // InCallAudioStop reverses this.
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"Send SetAudioEnable_Channel_To_Headset_Multi({excuteDeviceInfo.deviceName},0)");
                                    bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(excuteDeviceInfo.deviceName, 0);
                                    CommonExcute.WriteLog($"Return SetAudioEnable_Channel_To_Headset_Multi " + ret);
                                    CommonExcute.WriteLog($"Send SetAudioEnable_USBAudio_To_Headset_Multi({excuteDeviceInfo.deviceName},1)");
                                    ret = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_Headset_Multi(excuteDeviceInfo.deviceName, 1);
                                    CommonExcute.WriteLog($"Return SetAudioEnable_USBAudio_To_Headset_Multi " + ret);
                                }
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    //已结束播放则不再启动定时器
                                    if (excuteDeviceInfo.AudioFileReaderLocal != startReader) return;
                                    TimeSpan playInterval = startReader.TotalTime;
                                    excuteDeviceInfo.LocalPlayAudioTimer = new System.Windows.Threading.DispatcherTimer();
                                    excuteDeviceInfo.LocalPlayAudioTimer.Tick += (s, a) =>
                                    {
                                        //首次立即播放，之后按铃声时长重复
                                        ((System.Windows.Threading.DispatcherTimer)s).Interval = playInterval;
                                        Task.Factory.StartNew(() =>
                                        {
                                            try
                                            {
                                                //播放声音设备
                                                excuteDeviceInfo.WaveOutLocal?.Stop();
                                                excuteDeviceInfo.AudioFileReaderLocal = new AudioFileReader(playFile);
                                                excuteDeviceInfo.WaveOutLocal = new WaveOut();
                                                excuteDeviceInfo.WaveOutLocal.DeviceNumber = InCallDeviceIndex;
                                                excuteDeviceInfo.WaveOutLocal.Init(excuteDeviceInfo.AudioFileReaderLocal);
                                                excuteDeviceInfo.WaveOutLocal.Play();
                                            }
                                            catch (Exception ex)
                                            {
                                                CommonExcute.WriteException(ex);
                                            }
                                        });
                                    };
                                    excuteDeviceInfo.LocalPlayAudioTimer.Start();
                                });
                            }
                            else
                            {
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}]没有找到来电铃声语音文件 " + playFile);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 来电通知关闭
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="ishangup"></param>
        public static void InCallAudioStop(DeviceInfo excuteDeviceInfo, bool ishangup = false)
        {
            try
            {
                if (ConfigInfo.FMQInCallEnable == true)
                {
                    //蜂鸣器响
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声[蜂鸣器]结束");
                    // Kept outside the loop so the last attempt's result remains after up to 3
                    // tries.
                    bool ret = false;
                    for (int i = 0; i < 3; i++)
                    {
                        CommonExcute.WriteLog($"Send Set_buzz_ring_Multi({excuteDeviceInfo.deviceName},0)");
                        ret = SmartPhoneBoxSDK.Set_buzz_ring_Multi(excuteDeviceInfo.deviceName, 0);
                        CommonExcute.WriteLog($"Return Set_buzz_ring_Multi " + ret);
                        if (ret == true) break;
                        Thread.Sleep(1000);
                    }
                    CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo?.deviceName, 0);
                }
                else
                {
                    //语音
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 播放来电铃声结束");
                    //关闭音频定时器
                    AudioFileReader stoppedReader = null;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        excuteDeviceInfo.LocalPlayAudioTimer?.Stop();
                        stoppedReader = excuteDeviceInfo.AudioFileReaderLocal;
                        excuteDeviceInfo.AudioFileReaderLocal = null;
                    });
                    //播放声音设备
                    excuteDeviceInfo.WaveOutLocal?.Stop();
                    excuteDeviceInfo.WaveOutLocal = null;
                    stoppedReader?.Dispose();
                    excuteDeviceInfo.AudioFileReaderLocal?.Dispose();
                    excuteDeviceInfo.AudioFileReaderLocal = null;
                    //接到线路
                    if (ishangup == false)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            // Reverse order of the start: the line is enabled before USB audio is
                            // disabled.
                            CommonExcute.WriteLog($"Send SetAudioEnable_Channel_To_Headset_Multi({excuteDeviceInfo.deviceName},1)");
                            bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(excuteDeviceInfo.deviceName, 1);
                            CommonExcute.WriteLog($"Return SetAudioEnable_Channel_To_Headset_Multi " + ret);
                            CommonExcute.WriteLog($"Send SetAudioEnable_USBAudio_To_Headset_Multi({excuteDeviceInfo.deviceName},0)");
                            ret = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_Headset_Multi(excuteDeviceInfo.deviceName, 0);
                            CommonExcute.WriteLog($"Return SetAudioEnable_USBAudio_To_Headset_Multi " + ret);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 自动上传通话记录
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="callRecord"></param>
        /// <param name="tempConstTalkID"></param>
        /// <param name="NewWebRecordPath"></param>
        /// <param name="WebExtraPara"></param>
        /// <param name="WebAutoRecordErrorType"></param>
        public static void WebAutoUploadlog(DeviceInfo excuteDeviceInfo, CallRecord callRecord, string tempConstTalkID, string NewWebRecordPath, object WebExtraPara, int WebAutoRecordErrorType)
        {
            try
            {
                if (ConfigInfo.WebSocketEnable == true)
                {
                    // Uploading needs WebSocket enabled, auto upload on, and a non-blank URL;
                    // otherwise the call record is dropped silently.
                    if (WebConfigInfo.autouploadlogenable == true && !string.IsNullOrWhiteSpace(WebConfigInfo.autouploadlogurl))
                    {
                        //是否优先上传手机号
                        string phonenumber = ViewModelLocator.CMSIMStateVM.CCIDPhoneNumberList?.FirstOrDefault(t => t.ccid == excuteDeviceInfo?.CCID)?.phonenumber;
                        AutoUploadLogResult _AutoUploadLogResult = new AutoUploadLogResult();
                        _AutoUploadLogResult.type = "calllog";
                        _AutoUploadLogResult.content = new List<AutoUploadLogContent>();
                        AutoUploadLogContent _AutoUploadLog = new AutoUploadLogContent();
                        _AutoUploadLog.IMEI = excuteDeviceInfo?.deviceName;
                        _AutoUploadLog.pid = WebConfigInfo.pid;
                        _AutoUploadLog.userWid = WebConfigInfo.userwid;
                        // Type 0 is treated as outgoing: the own SIM number is the caller and the
                        // dialled number the callee. An unknown own number is sent as an empty
                        // string.
                        _AutoUploadLog.caller = callRecord.type == 0 ? phonenumber ?? string.Empty : callRecord.number;//不一定真实，但是不参与计费计算
                        _AutoUploadLog.callee = callRecord.type == 0 ? callRecord.number : phonenumber ?? string.Empty;
                        _AutoUploadLog.callId = tempConstTalkID;
                        _AutoUploadLog.callDirection = callRecord.type == 0 ? "1" : "0";//呼叫方向，0呼入、1呼出
                        // Only state 2 counts as answered.
                        _AutoUploadLog.callFlag = callRecord.state == 2 ? "1" : "0";//呼叫标识，1接听、0未接听
                        _AutoUploadLog.ccid = excuteDeviceInfo?.CCID ?? string.Empty;
                        _AutoUploadLog.txcospath = WebConfigInfo.txcospath;
                        if (!string.IsNullOrWhiteSpace(callRecord.answertime))
                        {
                            // Seconds from answer to end, e.g. answer 10:00:05 and end 10:01:35
                            // give "90". An unparsable time throws into the outer catch, and
                            // nothing is uploaded.
                            _AutoUploadLog.duration = (Convert.ToDateTime(callRecord.endtime) - Convert.ToDateTime(callRecord.answertime)).TotalSeconds.ToString();
                        }
                        else
                        {
                            _AutoUploadLog.duration = "0";
                        }
                        _AutoUploadLog.startTime = callRecord.starttime;
                        _AutoUploadLog.answerTime = callRecord.answertime;
                        _AutoUploadLog.endTime = callRecord.endtime;
                        // EV785 maps to "5" and EV780 to "1"; any other type, or a null device,
                        // maps to "3".
                        _AutoUploadLog.deviceType = excuteDeviceInfo?.deviceType == DeviceType.EV785 ? "5"
                            : (excuteDeviceInfo?.deviceType == DeviceType.EV780 ? "1" : "3");

                        // Keeps the last path segment after unifying separators, e.g.
                        // "rec/2/a.wav" gives "a.wav". A null or empty path gives "".
                        List<string> recordfilelist = (NewWebRecordPath ?? string.Empty).Replace("/", "\\").Split(new char[] { '\\' }).ToList();
                        var recordfilename = recordfilelist[recordfilelist.Count - 1];
                        _AutoUploadLog.recordFileName = recordfilename;
                        // Name types 1, 3 and 4 report the file as mp3. Every ".wav" in the name
                        // is replaced.
                        if (WebConfigInfo.autorecordfilenametype == "1" || WebConfigInfo.autorecordfilenametype == "3" || WebConfigInfo.autorecordfilenametype == "4")
                        {
                            //mp3
                            _AutoUploadLog.recordFileName = _AutoUploadLog?.recordFileName?.Replace(".wav", ".mp3");
                        }
                        _AutoUploadLog.extraparam = WebExtraPara;
                        _AutoUploadLog.recordstate = WebAutoRecordErrorType.ToString();
                        _AutoUploadLog.talktime = "0";
                        if (!string.IsNullOrWhiteSpace(_AutoUploadLog.answerTime) && !string.IsNullOrWhiteSpace(_AutoUploadLog.endTime))
                        {
                            try
                            {
                                // Same value as duration, but a parse failure here is only logged
                                // and leaves "0".
                                _AutoUploadLog.talktime = (Convert.ToDateTime(_AutoUploadLog.endTime) - Convert.ToDateTime(_AutoUploadLog.answerTime)).TotalSeconds.ToString();
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                        }
                        _AutoUploadLog.ringtime = "0";
                        // Ring time runs from start to answer, or from start to end when
                        // unanswered. Start 10:00:00 and answer 10:00:05 give "5"; unanswered and
                        // ended at 10:00:30 gives "30". A parse failure here aborts the whole
                        // upload.
                        if (!string.IsNullOrWhiteSpace(_AutoUploadLog.startTime))
                        {
                            if (!string.IsNullOrWhiteSpace(_AutoUploadLog.answerTime) || !string.IsNullOrWhiteSpace(_AutoUploadLog.endTime))
                            {
                                DateTime tempfullDateTime = Convert.ToDateTime(_AutoUploadLog.endTime);
                                if (!string.IsNullOrWhiteSpace(_AutoUploadLog.answerTime))
                                {
                                    tempfullDateTime = Convert.ToDateTime(_AutoUploadLog.answerTime);
                                }
                                _AutoUploadLog.ringtime = (tempfullDateTime - Convert.ToDateTime(_AutoUploadLog.startTime)).TotalSeconds.ToString();
                            }
                        }
                        _AutoUploadLog.autouploadtype = WebConfigInfo.autouploadtype;
                        _AutoUploadLogResult.content.Add(_AutoUploadLog);
                        // Serialised before the task starts, so retries send one fixed snapshot.
                        string json = CommonExcute.ObjectToString(_AutoUploadLogResult);
                        string result = string.Empty;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Up to 3 posts; "-1" is the only result treated as a send failure
                                // and triggers a 1 s pause.
                                for (int i = 0; i < 3; i++)
                                {
                                    result = CommonExcute.PostJsonUrl(WebConfigInfo.autouploadlogurl, json, "application/json", "utf8", 10000);
                                    if (result != "-1")
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Thread.Sleep(1000);
                                    }
                                }
                                bool issuccess = false;
                                //成功标志类型，0-成功标志不管返回什么都算成功,1-成功判断是否有true字符
                                if (WebConfigInfo.autouploadlogtype == "1")
                                {
                                    // Case-insensitive substring match, so any reply containing
                                    // "true" counts, and "-1" never does.
                                    if (result.ToLower().Contains("true"))
                                    {
                                        issuccess = true;
                                    }
                                    else
                                    {
                                        issuccess = false;
                                    }
                                }
                                else
                                {
                                    // For every other type, any reply except "-1" is success.
                                    if (result != "-1")
                                    {
                                        issuccess = true;
                                    }
                                    else
                                    {
                                        issuccess = false;
                                    }
                                }

                                // On failure the JSON is stored with recount 0 for later resend;
                                // single quotes are doubled so it fits the SQL string literal.
                                if (issuccess == true)
                                {
                                    CommonExcute.WriteLog($"自动上传通话记录推送成功 url=[{WebConfigInfo.autouploadlogurl}],json=[{json}]");
                                }
                                else
                                {
                                    //保存推送失败话单至数据库中专门推送话单
                                    SQLiteCommon.ExecuteSql($"insert into weberrorcalllogjson(json,recount) values('{(json ?? string.Empty).Replace("'", "''")}','0')");
                                    CommonExcute.WriteLog($"自动上传通话记录推送失败 url=[{WebConfigInfo.autouploadlogurl}],json=[{json}]");
                                }
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
