using NAudio.CoreAudioApi;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WebSocketSharp;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通话录音、声卡音量、MT7688(WebSocket)设备和弹屏
    /// </summary>
    public partial class Global
    {
        #region 通话录音

        /// <summary>
        /// 开始本地通话录音(一个通话可有多段，挂机时合并)
        /// </summary>
        public static void NewRecordStart(DeviceInfo excuteDeviceInfo, string phone, bool isPhoneOut)
        {
            try
            {
                // A second start during the same call is ignored, so only one capture per device
                // writes at a time.
                if (excuteDeviceInfo.NewRecordIsRuning)
                {
                    return;
                }
                // Segment names are device name, phone number with invalid file name characters
                // removed, and the start time to the second.
                string name = $"{excuteDeviceInfo.deviceName}_{SafeFileName(phone)}_{DateTime.Now:yyyyMMddHHmmss}.wav";
                // The folder is kept per device so the merge at stop looks in the same folder even
                // if the configured path changes meanwhile.
                excuteDeviceInfo.NewRecordPath = ConfigInfo.RecordPath;
                excuteDeviceInfo.NewWaveInEventRecord = StartRecordFile(excuteDeviceInfo, Path.Combine(ConfigInfo.RecordPath, name), () => excuteDeviceInfo.NewRecordFileUsing = false);
                if (excuteDeviceInfo.NewWaveInEventRecord == null)
                {
                    return;
                }
                excuteDeviceInfo.NewRecordFileUsing = true;
                excuteDeviceInfo.NewRecordIsRuning = true;
                excuteDeviceInfo.RecordState = true;
                excuteDeviceInfo.IsRecording = true;
                excuteDeviceInfo.NewRecordCurrFileName = name;
                (excuteDeviceInfo.NewRecordList ?? (excuteDeviceInfo.NewRecordList = new List<string>())).Add(name);
                DeviceRedis redis = GetDeviceRedis(excuteDeviceInfo, phone, isPhoneOut);
                redis.NewRecordList.Add(name);
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 开始录音 [{name}]");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 停止本地录音。isEnd 为 false 时只暂停(设备断开)，各段留到重连后继续；为 true 时合并成一个文件记入通话记录
        /// </summary>
        public static void NewRecordStop(DeviceInfo excuteDeviceInfo, bool isEnd = true)
        {
            try
            {
                if (excuteDeviceInfo.NewRecordIsRuning)
                {
                    // Waits for the writer to close so the segment can be read by the merge.
                    StopRecordFile(excuteDeviceInfo.NewWaveInEventRecord, () => excuteDeviceInfo.NewRecordFileUsing);
                }
                excuteDeviceInfo.NewRecordIsRuning = false;
                excuteDeviceInfo.RecordState = false;
                excuteDeviceInfo.IsRecording = false;
                excuteDeviceInfo.NewWaveInEventRecord = null;
                // With isEnd false the segment list is kept so recording can continue into it
                // after reconnect. The flags above are cleared in both cases.
                if (!isEnd || excuteDeviceInfo.NewRecordList == null || excuteDeviceInfo.NewRecordList.Count == 0)
                {
                    return;
                }
                string dir = excuteDeviceInfo.NewRecordPath ?? ConfigInfo.RecordPath;
                string file = MergeRecordFiles(dir, excuteDeviceInfo.NewRecordList);
                // Both the device list and the reconnect copy are cleared so these segments are
                // never merged twice.
                excuteDeviceInfo.NewRecordList.Clear();
                DeviceRedisList.FirstOrDefault(t => t.DeviceName == excuteDeviceInfo.deviceName)?.NewRecordList.Clear();
                if (file == null)
                {
                    return;
                }
                SaveCallLogInfo saveInfo = SaveCallLogInfoList.FirstOrDefault(t => t?.devicename == excuteDeviceInfo.deviceName);
                if (saveInfo != null)
                {
                    saveInfo.recordpath = file;
                }
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 停止录音 [{file}]");
                //网络版上传到服务器，未成功的下次启动时补传
                if (ProgramType == PType.LAN && ftpCommon != null)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            bool isUpload = ftpCommon.UploadFile(file, Path.Combine(dir, file));
                            LanDBCommon.Insert(new RecordUpload() { userid = LoginUser.ID, recordpath = file, isupload = isUpload });
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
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
        /// 开始Web自动录音(网站配置开启时)，通话ID记入TempTaskList，设备重连后可找回
        /// </summary>
        private static void WebAutoNewRecordStart(DeviceInfo excuteDeviceInfo, string phone, bool isPhoneOut)
        {
            try
            {
                // A missing web config counts as auto-record disabled. The running flag stops a
                // second capture from opening for the same device.
                if (WebConfigInfo?.autorecordenable != true || excuteDeviceInfo.NewWebRecordIsRuning)
                {
                    return;
                }
                // The task entry per device is reused while it exists, so every segment of one
                // call, including those after a reconnect, shares the same talkID.
                TempTaskIDModel task = TempTaskList.FirstOrDefault(t => t.deviceName == excuteDeviceInfo.deviceName);
                if (task == null)
                {
                    task = new TempTaskIDModel() { deviceName = excuteDeviceInfo.deviceName, talkID = excuteDeviceInfo.ConstTalkID, isPhoneOut = isPhoneOut };
                    TempTaskList.Add(task);
                }
                excuteDeviceInfo.ConstTalkID = task.talkID;
                List<string> list = excuteDeviceInfo.NewWebRecordList ?? (excuteDeviceInfo.NewWebRecordList = new List<string>());
                // Segment names are talkID plus a zero-based index taken before the add, e.g. the
                // third segment of talk "abc" is "abc_2.wav".
                string name = $"{task.talkID}_{list.Count}.wav";
                excuteDeviceInfo.NewWebRecordPath = ConfigInfo.RecordPath;
                excuteDeviceInfo.NewWebWaveInEventRecord = StartRecordFile(excuteDeviceInfo, Path.Combine(ConfigInfo.RecordPath, name), () => excuteDeviceInfo.NewWebRecordFileUsing = false);
                if (excuteDeviceInfo.NewWebWaveInEventRecord == null)
                {
                    excuteDeviceInfo.WebAutoRecordErrorType = 1;
                    return;
                }
                excuteDeviceInfo.NewWebRecordFileUsing = true;
                excuteDeviceInfo.NewWebRecordIsRuning = true;
                excuteDeviceInfo.NewWebRecordCurrFileName = name;
                excuteDeviceInfo.WebRecordStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                list.Add(name);
                GetDeviceRedis(excuteDeviceInfo, phone, isPhoneOut).NewWebRecordList.Add(name);
            }
            catch (Exception ex)
            {
                excuteDeviceInfo.WebAutoRecordErrorType = 1;
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 停止Web自动录音。isEnd 为 false 时只暂停；isUpload 为 true 时按网站配置上传录音文件
        /// </summary>
        private static void WebAutoNewRecordStop(DeviceInfo excuteDeviceInfo, bool isEnd = true, bool isUpload = true, string talkID = "")
        {
            try
            {
                if (excuteDeviceInfo.NewWebRecordIsRuning)
                {
                    StopRecordFile(excuteDeviceInfo.NewWebWaveInEventRecord, () => excuteDeviceInfo.NewWebRecordFileUsing);
                    excuteDeviceInfo.WebRecordStopTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                excuteDeviceInfo.NewWebRecordIsRuning = false;
                excuteDeviceInfo.NewWebWaveInEventRecord = null;
                if (!isEnd || excuteDeviceInfo.NewWebRecordList == null || excuteDeviceInfo.NewWebRecordList.Count == 0)
                {
                    return;
                }
                // A passed talkID replaces ConstTalkID before the merged file is renamed and
                // uploaded under it.
                if (!string.IsNullOrWhiteSpace(talkID))
                {
                    excuteDeviceInfo.ConstTalkID = talkID;
                }
                string dir = excuteDeviceInfo.NewWebRecordPath ?? ConfigInfo.RecordPath;
                string file = MergeRecordFiles(dir, excuteDeviceInfo.NewWebRecordList);
                excuteDeviceInfo.NewWebRecordList.Clear();
                DeviceRedisList.FirstOrDefault(t => t.DeviceName == excuteDeviceInfo.deviceName)?.NewWebRecordList.Clear();
                // Removing the task entry makes the next call create a new one with a fresh talk
                // ID.
                TempTaskList.RemoveAll(t => t.deviceName == excuteDeviceInfo.deviceName);
                if (file == null)
                {
                    excuteDeviceInfo.WebAutoRecordErrorType = 1;
                    return;
                }
                // The merged file is copied with overwrite and then deleted instead of moved,
                // because File.Move fails when a file with the talk ID name is already there.
                string path = Path.Combine(dir, $"{excuteDeviceInfo.ConstTalkID}.wav");
                File.Copy(Path.Combine(dir, file), path, true);
                File.Delete(Path.Combine(dir, file));
                //文件名类型1、3、4上传mp3
                string type = WebConfigInfo.autorecordfilenametype;
                if (type == "1" || type == "3" || type == "4")
                {
                    // The recording is 8 kHz and the MP3 encoder is fed 44.1 kHz 16-bit with the
                    // same channel count; the encoder writes 64 kbps. The WAV at path is left on
                    // disk.
                    string mp3 = Path.ChangeExtension(path, ".mp3");
                    using (var reader = new WaveFileReader(path))
                    using (var resampler = new MediaFoundationResampler(reader, new WaveFormat(44100, 16, reader.WaveFormat.Channels)))
                    {
                        MediaFoundationEncoder.EncodeToMp3(resampler, mp3, 64000);
                    }
                    path = mp3;
                }
                excuteDeviceInfo.NewWebRecordPath = path;
                if (isUpload && WebConfigInfo.autouploadenable == true && !string.IsNullOrWhiteSpace(WebConfigInfo.autouploadurl))
                {
                    string url = WebConfigInfo.autouploadurl;
                    // Keys and values are paired by position.
                    List<string> keys = new List<string> { "callId", "IMEI", "pid", "userWid" };
                    List<string> values = new List<string> { excuteDeviceInfo.ConstTalkID, excuteDeviceInfo.deviceName, WebConfigInfo.pid, WebConfigInfo.userwid };
                    // The upload runs off the calling thread and its result is only logged.
                    Task.Factory.StartNew(() => CommonExcute.WriteLog($"上传录音 [{path}] {CommonExcute.PostUploadFile(url, path, "file", keys, values)}"));
                }
            }
            catch (Exception ex)
            {
                excuteDeviceInfo.WebAutoRecordErrorType = 1;
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 设备断开时保留的录音信息
        /// </summary>
        private static DeviceRedis GetDeviceRedis(DeviceInfo excuteDeviceInfo, string phone, bool isPhoneOut)
        {
            // There is one entry per device name, and the phone and direction are overwritten on
            // each start.
            DeviceRedis redis = DeviceRedisList.FirstOrDefault(t => t.DeviceName == excuteDeviceInfo.deviceName);
            if (redis == null)
            {
                redis = new DeviceRedis() { DeviceName = excuteDeviceInfo.deviceName, NewRecordList = new List<string>(), NewWebRecordList = new List<string>() };
                DeviceRedisList.Add(redis);
            }
            redis.PhoneNumber = phone;
            redis.IsPhoneOut = isPhoneOut;
            return redis;
        }

        /// <summary>
        /// 用设备声卡录音到文件(8K 16位 双声道)
        /// </summary>
        private static WaveInEvent StartRecordFile(DeviceInfo excuteDeviceInfo, string file, Action stopped)
        {
            int index = GetWaveInIndex(excuteDeviceInfo.InAudioName);
            if (index < 0)
            {
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 录音没有找到声卡[{excuteDeviceInfo.InAudioName}]");
                return null;
            }
            // The record folder is created first because the writer needs it to exist.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            // 8000 Hz × 2 bytes × 2 channels = 32000 bytes per second of recording.
            WaveInEvent waveIn = new WaveInEvent() { DeviceNumber = index, WaveFormat = new WaveFormat(8000, 16, 2) };
            WaveFileWriter writer = new WaveFileWriter(file, waveIn.WaveFormat);
            waveIn.DataAvailable += (s, a) => writer.Write(a.Buffer, 0, a.BytesRecorded);
            // Disposing the writer finishes the WAV file, and only after that does stopped() clear
            // the "file in use" flag that StopRecordFile polls. This is why the flag must be set
            // true right after a successful start.
            waveIn.RecordingStopped += (s, a) =>
            {
                writer.Dispose();
                waveIn.Dispose();
                stopped();
            };
            waveIn.StartRecording();
            excuteDeviceInfo.RecordStartTime = DateTime.Now;
            return waveIn;
        }

        /// <summary>
        /// 停止录音并等文件写完(最多3秒)
        /// </summary>
        private static void StopRecordFile(WaveInEvent waveIn, Func<bool> fileUsing)
        {
            waveIn?.StopRecording();
            // Waits at most 60 × 50 ms = 3 s and returns as soon as the flag drops. After a
            // timeout it returns anyway, so the file may still be open when the merge runs.
            for (int i = 0; i < 60 && fileUsing(); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 多段录音合并到第一段的文件，返回文件名；没有可用的录音返回 null
        /// </summary>
        private static string MergeRecordFiles(string dir, List<string> files)
        {
            // Segments whose file is gone are skipped. With none left it returns null, and with
            // one it returns that name without rewriting anything.
            List<string> exists = files.Where(t => File.Exists(Path.Combine(dir, t))).ToList();
            if (exists.Count <= 1)
            {
                return exists.FirstOrDefault();
            }
            // The temporary file sits in the same folder under a "merge_" prefix. It takes the
            // first segment's format, and every segment has that format because all come from the
            // 8 kHz, 16-bit, stereo capture.
            string temp = Path.Combine(dir, "merge_" + exists[0]);
            using (WaveFileReader first = new WaveFileReader(Path.Combine(dir, exists[0])))
            using (WaveFileWriter writer = new WaveFileWriter(temp, first.WaveFormat))
            {
                first.CopyTo(writer);
                foreach (string item in exists.Skip(1))
                {
                    using (WaveFileReader reader = new WaveFileReader(Path.Combine(dir, item)))
                    {
                        reader.CopyTo(writer);
                    }
                }
            }
            // The originals are deleted only after all readers and the writer are closed; then the
            // temporary file takes the first segment's name.
            exists.ForEach(t => File.Delete(Path.Combine(dir, t)));
            File.Move(temp, Path.Combine(dir, exists[0]));
            return exists[0];
        }

        /// <summary>
        /// Matches by case-insensitive substring and returns the first device found; an empty name
        /// or no match gives -1.
        /// </summary>
        private static int GetWaveInIndex(string audioName)
        {
            if (string.IsNullOrWhiteSpace(audioName))
            {
                return -1;
            }
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                if (WaveIn.GetCapabilities(i).ProductName.ToUpper().Contains(audioName.ToUpper()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Null gives an empty string.
        /// </summary>
        private static string SafeFileName(string name)
        {
            return string.Concat((name ?? string.Empty).Where(t => !Path.GetInvalidFileNameChars().Contains(t)));
        }

        #endregion

        #region 设备打开后的设置

        /// <summary>
        /// 按配置设置设备USB声卡的系统音量：空闲和通话中的扬声器音量、麦克风音量(0-100)
        /// </summary>
        private static void SetVolume(DeviceInfo excuteDeviceInfo, bool isTalking = false)
        {
            try
            {
                if (ConfigInfo.IsAutoSetUSBAudio != true || CommonExcute.IsWsDevice(excuteDeviceInfo))
                {
                    return;
                }
                //声卡名称在打开设备后才匹配出来
                for (int i = 0; i < 20 && string.IsNullOrWhiteSpace(excuteDeviceInfo.OutAudioName); i++)
                {
                    Thread.Sleep(500);
                }
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                SetEndpointVolume(enumerator, DataFlow.Render, excuteDeviceInfo.OutAudioName, isTalking ? ConfigInfo.USBSpeakerTalking : ConfigInfo.USBSpeaker);
                SetEndpointVolume(enumerator, DataFlow.Capture, excuteDeviceInfo.InAudioName, ConfigInfo.USBMicrophone);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private static void SetEndpointVolume(MMDeviceEnumerator enumerator, DataFlow flow, string audioName, string volume)
        {
            // A non-numeric volume is skipped. The value is clamped to 0–100 and scaled, e.g. 35 →
            // 0.35 and 150 → 1.0. Every active endpoint whose name contains audioName is set, and
            // the log shows the unclamped value.
            if (string.IsNullOrWhiteSpace(audioName) || !int.TryParse(volume, out int value))
            {
                return;
            }
            foreach (MMDevice device in enumerator.EnumerateAudioEndPoints(flow, NAudio.CoreAudioApi.DeviceState.Active))
            {
                if (device.FriendlyName.ToUpper().Contains(audioName.ToUpper()))
                {
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = Math.Max(0, Math.Min(100, value)) / 100f;
                    CommonExcute.WriteLog($"设置音量 [{device.FriendlyName}] = {value}");
                }
            }
        }

        /// <summary>
        /// 打开设备的通话监测(call_monitor_enable)，设备才会主动上报通话状态
        /// </summary>
        private static void SetDeviceAutoSendState(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (CommonExcute.IsWsDevice(excuteDeviceInfo))
                {
                    return;
                }
                IntPtr ptr = IntPtr.Zero;
                bool isGet;
                // SDK calls are serialized on SDKLock.
                lock (RealTimeState.SDKLock)
                {
                    CommonExcute.WriteLog($"Send GetBasicSettings_Multi({excuteDeviceInfo.deviceName},IntPtr)");
                    isGet = SmartPhoneBoxSDK.GetBasicSettings_Multi(excuteDeviceInfo.deviceName, ref ptr);
                    CommonExcute.WriteLog("Return GetBasicSettings_Multi " + isGet);
                }
                if (!isGet || ptr == IntPtr.Zero)
                {
                    return;
                }
                // The structure is copied out before the native buffer is freed, so settings stays
                // valid after Free.
                BasicSettings settings = (BasicSettings)Marshal.PtrToStructure(ptr, typeof(BasicSettings));
                SmartPhoneBoxSDK.Free(ptr);
                // The device is written only when monitoring is off, so an already set box gets no
                // extra call.
                if (settings.call_monitor_enable != 1)
                {
                    settings.call_monitor_enable = 1;
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog($"Send SetBasicSettings_Multi({excuteDeviceInfo.deviceName},[{CommonExcute.ObjectToString(settings)}])");
                        bool isSet = SmartPhoneBoxSDK.SetBasicSettings_Multi(excuteDeviceInfo.deviceName, settings);
                        CommonExcute.WriteLog("Return SetBasicSettings_Multi " + isSet);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 新连接的设备把当前状态推送给Web客户端
        /// </summary>
        private static void WebAdbShellEvent(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // Any work state other than the four listed is reported as idle.
                CMDCallState state = excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED ? CMDCallState.CMD_CONTROL_CALL_CONNECTED
                    : excuteDeviceInfo.deviceWorkState == DeivceWorkState.INCOMING ? CMDCallState.CMD_CONTROL_CALL_INCOMING
                    : excuteDeviceInfo.deviceWorkState == DeivceWorkState.OUTGOING ? CMDCallState.CMD_CONTROL_CALL_OUTGOING
                    : excuteDeviceInfo.deviceWorkState == DeivceWorkState.RINGBACK ? CMDCallState.CMD_CONTROL_CALL_RINGBACK : CMDCallState.CMD_CONTROL_CALL_IDLE;
                SendWsState(ReturnType.RealTimeState, excuteDeviceInfo.deviceName, new { state = (int)state, number = excuteDeviceInfo.PhoneNumber, ccid = excuteDeviceInfo.CCID });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion

        #region MT7688

        /// <summary>
        /// 连接WiFi盒子(MT7688)。地址取自本地配置表 config 的 mt7688url 列(ws://主机:端口)，未设置则不连接。
        /// 盒子与本机WebSocket服务同一协议：命令应答(CommandResponse)放入WsResultList供Ws_*命令按cid取，
        /// 实时状态(RealTimeState: dynamicdata.state 为CMDCallState值、dynamicdata.number)、新短信、按键按SDK回调同样处理
        /// </summary>
        private static void OpenDeviceMT7688()
        {
            try
            {
                DataTable dt = SQLiteCommon.GetDataTableBySql("select * from config");
                string url = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("mt7688url") ? dt.Rows[0]["mt7688url"].ToString() : string.Empty;
                // There is no reconnect while the current socket is open. Only the first row of
                // config is read, and a missing column means no connect.
                if (string.IsNullOrWhiteSpace(url) || (WsMT7688 != null && WsMT7688.ReadyState == WebSocketState.Open))
                {
                    return;
                }
                WebSocket ws = new WebSocket(url);
                ws.OnOpen += (s, a) => MT7688Connected();
                ws.OnMessage += (s, a) => MT7688Message(a.Data);
                ws.OnClose += (s, a) =>
                {
                    DeviceInfo device = DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.MT7688);
                    CommonExcute.WriteLog($"MT7688 断开 code = [{a.Code}]");
                    // Only the socket currently stored in WsMT7688 disconnects the device. A
                    // socket that was replaced and closes later is ignored.
                    if (device != null && ws == WsMT7688)
                    {
                        DeviceUnConnection(device, phoneNoticeList.FirstOrDefault(t => t.deviceInfo == device));
                    }
                };
                // Stored before Connect, so a close raised while connecting already matches the
                // check in OnClose.
                WsMT7688 = ws;
                CommonExcute.WriteLog($"MT7688 连接 [{url}]");
                ws.Connect();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private static void MT7688Connected()
        {
            // At most one MT7688 device exists; a reconnect keeps the existing entry and its
            // lists.
            if (DeviceList.Any(t => t.deviceType == DeviceType.MT7688))
            {
                return;
            }
            DeviceInfo device = new DeviceInfo()
            {
                deviceName = "MT7688",
                deviceType = DeviceType.MT7688,
                deviceWorkState = DeivceWorkState.IDLE,
                NewRecordList = new List<string>(),
                NewWebRecordList = new List<string>(),
                streamTask = new CommonTaskNew(),
                LastCallTime = new DateTime()
            };
            // DeviceList is changed on the UI thread.
            Application.Current.Dispatcher.Invoke(() => DeviceList.Add(device));
            DeviceList = DeviceList;
            AutoCallList.Add(new AutoCallState() { deviceInfo = device });
            DeviceCallStateList.Add(new DeviceCallState() { deviceInfo = device, state = CommonExcute.GetStringByName("kongxian") });
            // The box becomes the current device only when no other device is connected.
            if (!IsDeviceConnected)
            {
                DeviceInfo = device;
            }
            SendWsState(ReturnType.DeviceConnectedState, device.deviceName, new DeviceState() { state = true, devicename = device.deviceName });
        }

        private static void MT7688Message(string data)
        {
            try
            {
                CommonExcute.WriteLog($"MT7688 Receive: {data}");
                JObject message = JObject.Parse(data);
                string type = (string)message["type"];
                JToken dynamicdata = message["dynamicdata"];
                DeviceInfo device = DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.MT7688);
                // Command responses are stored before the device check, so Ws_* commands get
                // answers even with no device entry.
                if (type == ReturnType.CommandResponse.ToString())
                {
                    lock (WsResultList)
                    {
                        WsResultList.Add(message.ToObject<ServerResult>());
                    }
                }
                else if (device == null)
                {
                    return;
                }
                else if (type == ReturnType.RealTimeState.ToString() && dynamicdata is JObject state)
                {
                    // A missing state reads as 0, and codes outside CMDCallState are dropped.
                    int code = (int?)state["state"] ?? 0;
                    string number = (string)state["number"];
                    if (Enum.IsDefined(typeof(CMDCallState), code))
                    {
                        // Going through streamTask keeps state changes and keys in arrival order
                        // for the device.
                        device.streamTask.AddTask(() => CallStateChanged(device, (CMDCallState)code, number));
                    }
                }
                else if (type == ReturnType.DTMF.ToString())
                {
                    string key = dynamicdata?.ToString();
                    device.streamTask.AddTask(() => DtmfReceived(device, key));
                }
                else if (type == ReturnType.NewSMS.ToString())
                {
                    Task.Factory.StartNew(() => ReadNewSMS(device));
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion

        /// <summary>
        /// 来电/去电弹屏
        /// </summary>
        public static class ScreenPopupManage
        {
            public static void ScreenPopup(string deviceIndex, string phoneNumber)
            {
                // An unknown device index shows nothing.
                DeviceInfo device = DeviceList.FirstOrDefault(t => t.deviceIndex == deviceIndex);
                if (device == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // There is one popup per device and it is reused. Closing removes it so the
                    // next call creates a new window.
                    PhoneNotice notice = phoneNoticeList.FirstOrDefault(t => t.deviceInfo == device);
                    if (notice == null)
                    {
                        notice = new PhoneNotice();
                        notice.deviceInfo = device;
                        notice.Closed += (s, a) => phoneNoticeList.Remove(notice);
                        phoneNoticeList.Add(notice);
                    }
                    notice.viewModel.CurrDeviceInfo = device;
                    notice.viewModel.DeviceName = device.deviceName;
                    notice.viewModel.DeviceType = device.deviceType.ToString();
                    notice.viewModel.PhoneNumber = phoneNumber;
                    notice.viewModel.CallType = CommonExcute.GetStringByName(device.IsPhoneOut ? "huchu" : "huru");
                    // Answering is offered only for incoming calls that are still ringing.
                    notice.viewModel.AnswerEnable = !device.IsPhoneOut && device.deviceWorkState == DeivceWorkState.INCOMING;
                    notice.viewModel.TransferState = string.Empty;
                    notice.Show();
                });
            }
        }

        /// <summary>
        /// 把语音识别结果推送给WebSocket客户端
        /// </summary>
        public static class WebSocketHelper
        {
            public static void SendWebSocket(ResultModel resultModel)
            {
                SendWsState(ReturnType.SpeechRecogn, resultModel.deviceName, resultModel);
            }
        }

        /// <summary>
        /// 连接其他WebSocket的设备(OtherWebsocketList)：本机也连到设备设置的同一地址，收到的消息记日志
        /// </summary>
        public static class TaskWebSocketClient
        {
            private static WebSocket client;

            public static bool IsConnected => client != null && client.ReadyState == WebSocketState.Open;

            public static void ReconnectWebSocket()
            {
                try
                {
                    DeviceInfo device = DeviceInfo;
                    // This only applies to the current device and only when its type is in
                    // OtherWebsocketList.
                    if (device == null || !OtherWebsocketList.Contains(device.deviceType))
                    {
                        return;
                    }
                    IntPtr ptr = IntPtr.Zero;
                    bool isGet;
                    lock (RealTimeState.SDKLock)
                    {
                        isGet = SmartPhoneBoxSDK.GetWebsocketInfo_Multi(device.deviceName, ref ptr);
                    }
                    if (!isGet || ptr == IntPtr.Zero)
                    {
                        return;
                    }
                    OtherWebSocketInfo info = (OtherWebSocketInfo)Marshal.PtrToStructure(ptr, typeof(OtherWebSocketInfo));
                    SmartPhoneBoxSDK.Free(ptr);
                    if (info.isEnable != 1 || string.IsNullOrWhiteSpace(info.ipAdd))
                    {
                        return;
                    }
                    string url = $"ws://{info.ipAdd}:{info.ipPort}";
                    if (IsConnected && client.Url.ToString().TrimEnd('/') == url)
                    {
                        return;
                    }
                    // The old connection is closed without waiting before it is replaced.
                    client?.CloseAsync();
                    client = new WebSocket(url);
                    client.OnMessage += (s, a) => CommonExcute.WriteLog($"TaskWebSocket Receive: {a.Data}");
                    CommonExcute.WriteLog($"TaskWebSocket 连接 [{url}]");
                    client.Connect();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            }
        }
    }
}
