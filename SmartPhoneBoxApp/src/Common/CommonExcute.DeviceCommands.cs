using Aliyun.OSS;
using AxWMPLib;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.Common
{
    public static partial class CommonExcute
    {
        #region 设备

        /// <summary>
        /// 通过 WebSocket 连接的设备（MT7688）
        /// </summary>
        public static bool IsWsDevice(DeviceInfo deviceInfo)
        {
            // A null deviceInfo gives false, so callers fall through to the SDK path.
            return deviceInfo?.deviceType == DeviceType.MT7688;
        }

        /// <summary>
        /// 执行AT指令：WebSocket 设备走 Ws_AT，其他走 SDK
        /// </summary>
        private static string ExcuteAt(DeviceInfo deviceInfo, string command, string logCommand = null)
        {
            // WebSocket devices get the command without a device name and outside SDKLock.
            if (IsWsDevice(deviceInfo))
            {
                return WsCommonExcute.Ws_AT(command);
            }
            string result;
            // SDKLock serializes native SDK calls; sending, reading the reply and freeing its
            // buffer all happen under one lock.
            lock (RealTimeState.SDKLock)
            {
                // logCommand lets a masked form be logged in place of the real command, as the PIN
                // command does.
                WriteLog($"Send ExcuteAtCommand_Multi({deviceInfo?.deviceName},{logCommand ?? command})");
                IntPtr ptr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(deviceInfo?.deviceName, command);
                // The native string is copied before the buffer is freed. A zero pointer gives
                // null, which becomes an empty string below.
                result = Marshal.PtrToStringAnsi(ptr);
                if (ptr != IntPtr.Zero)
                {
                    SmartPhoneBoxSDK.Free(ptr);
                }
                WriteLog($"Return ExcuteAtCommand_Multi [{result}]");
            }
            return result ?? string.Empty;
        }

        /// <summary>
        /// 关闭所有已打开的设备
        /// </summary>
        public static void CloseAllDevice()
        {
            try
            {
                // 在界面线程调用，同其他关闭设备处不取 SDKLock
                foreach (DeviceInfo item in Global.DeviceList.Where(t => !IsWsDevice(t)).ToList())
                {
                    WriteLog($"Send CloseDevice_Multi({item.deviceName})");
                    SmartPhoneBoxSDK.CloseDevice_Multi(item.deviceName);
                    WriteLog("Return CloseDevice_Multi");
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 设置模块网络制式（AT+QCFG="nwscanmode"），成功后记入 NetType
        /// </summary>
        public static bool ChangeDeviceNet(DeviceInfo deviceInfo, string netType)
        {
            try
            {
                // This makes up to three attempts, 1 second apart. A reply containing "ok" in any
                // letter case counts as success.
                for (int i = 0; i < 3; i++)
                {
                    if (ExcuteAt(deviceInfo, $"AT+QCFG=\"nwscanmode\",{netType}").ToLower().Contains("ok"))
                    {
                        deviceInfo.NetType = netType;
                        return true;
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// 按CCID前缀后的两位判断运营商（Global.NewSimServiceList）
        /// </summary>
        public static string GetNewSIMService(DeviceInfo deviceInfo)
        {
            string ccid = deviceInfo?.CCID;
            // Positions 4 and 5 are read, so at least 6 characters are needed; for example,
            // "1234567890" gives "56".
            if (string.IsNullOrWhiteSpace(ccid) || ccid.Length < 6)
            {
                return string.Empty;
            }
            string code = ccid.Substring(4, 2);
            // The result is an empty string when the list is not loaded or no entry lists the
            // code.
            return Global.NewSimServiceList?.FirstOrDefault(t => t.CodeList.Contains(code))?.ServiceName ?? string.Empty;
        }

        /// <summary>
        /// 本机号码还没有记录的CCID，用 AT+CNUM 读出号码记入 ccidphonenumber
        /// </summary>
        public static void InitSIMNumber(DeviceInfo deviceInfo)
        {
            try
            {
                string ccid = deviceInfo?.CCID;
                if (string.IsNullOrWhiteSpace(ccid))
                {
                    return;
                }
                DataTable dt = SQLiteCommon.GetDataTableBySql("select phone from ccidphonenumber where ccid = @ccid", new SQLiteParameter("@ccid", ccid));
                // A recorded non-blank number is kept, so AT+CNUM is sent only when none is
                // stored.
                if (dt.Rows.Count > 0 && !string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString()))
                {
                    return;
                }
                // +CNUM: "","13800000000",129
                Match match = Regex.Match(ExcuteAt(deviceInfo, "AT+CNUM"), "\\+CNUM:[^\\n]*?\"(\\+?\\d{5,})\"");
                // The pattern takes the first quoted run of 5 or more digits (an optional leading
                // +) on the +CNUM line. The sample above gives 13800000000. Nothing is written
                // when it does not match.
                if (match.Success)
                {
                    // Deleting and then inserting keeps one row per CCID and replaces a row whose
                    // phone is blank.
                    SQLiteCommon.ExecuteSql("delete from ccidphonenumber where ccid = @ccid", new SQLiteParameter("@ccid", ccid));
                    SQLiteCommon.ExecuteSql("insert into ccidphonenumber(ccid,phone) values(@ccid,@phone)", new SQLiteParameter("@ccid", ccid), new SQLiteParameter("@phone", match.Groups[1].Value));
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 上锁失败过的CCID：PIN 错误会消耗卡的重试次数，本次运行不再尝试
        /// </summary>
        private static readonly HashSet<string> simPinFailSet = new HashSet<string>();

        /// <summary>
        /// With add true, this records the CCID and returns whether it was new; with add false, it
        /// only tests membership. The lock allows calls from several threads.
        /// </summary>
        private static bool IsSimPinFail(string ccid, bool add)
        {
            lock (simPinFailSet)
            {
                return add ? simPinFailSet.Add(ccid) : simPinFailSet.Contains(ccid);
            }
        }

        /// <summary>
        /// 虚商云开启并配置了SIM卡PIN时，给当前卡上锁（at+clck），记入 ccidpin
        /// </summary>
        public static void CheckCloudManageSIMPin(DeviceInfo deviceInfo)
        {
            try
            {
                CloudManage cloudManage = Global.TempCloudManage;
                if (Global.ConfigInfo?.CloudManageEnable != true || cloudManage == null || !cloudManage.IsEnable
                    || string.IsNullOrWhiteSpace(cloudManage.DHBSIMPIN) || deviceInfo == null || string.IsNullOrWhiteSpace(deviceInfo.CCID)
                    || IsSimPinFail(deviceInfo.CCID, false))
                {
                    return;
                }
                // Mode 2 only queries the lock state and does not change it.
                string state = ExcuteAt(deviceInfo, "at+clck=\"SC\",2");
                if (!state.ToLower().Contains("ok"))
                {
                    return;
                }
                // "+CLCK: 1" 已上锁
                state = state.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("OK", "").Replace("+CLCK:", "");
                // After stripping, only an exact "0" (unlocked) goes on. "1" or any unexpected
                // text leaves the card untouched.
                if (state != "0")
                {
                    return;
                }
                string pin = cloudManage.DHBSIMPIN;
                // The third argument puts the command in the log with the PIN masked.
                if (ExcuteAt(deviceInfo, $"at+clck=\"SC\",1,\"{pin}\"", "at+clck=\"SC\",1,\"****\"").ToLower().Contains("ok"))
                {
                    SQLiteParameter[] para =
                    {
                        new SQLiteParameter("@ccid", deviceInfo.CCID),
                        new SQLiteParameter("@pin", pin),
                        new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                    };
                    // The update runs first and the insert follows only when no row matched. One
                    // parameter array serves both statements.
                    if (SQLiteCommon.ExecuteSql("update ccidpin set pin = @pin,isenable = '1',updatetime = @time where ccid = @ccid", para) == 0)
                    {
                        SQLiteCommon.ExecuteSql("insert into ccidpin(ccid,pin,isenable,updatetime) values(@ccid,@pin,'1',@time)", para);
                    }
                    WriteLog($"[{deviceInfo.deviceName}] 虚商云SIM卡PIN已设置 CCID=[{deviceInfo.CCID}]");
                }
                else
                {
                    // The CCID is recorded only after a failed lock attempt, so later calls in
                    // this run skip it.
                    IsSimPinFail(deviceInfo.CCID, true);
                    WriteLog($"[{deviceInfo.deviceName}] 虚商云SIM卡PIN设置失败 CCID=[{deviceInfo.CCID}]");
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        #endregion

        #region 可用性检查

        /// <summary>
        /// 本机的激活记录已找到（只查一次）
        /// </summary>
        private static bool isActivationFound;

        /// <summary>
        /// 设备能否使用：已连接的设备、虚商云允许的设备、未被接口禁用、本机有激活记录。
        /// 结果写入 DeviceEnable，不可用时按需提示。
        /// </summary>
        public static bool CheckDeviceEnable(DeviceInfo deviceInfo, bool isShowMessage)
        {
            string message = null;
            try
            {
                // The checks run in order and the first failure sets the message; activation is
                // queried only when the earlier checks pass.
                CloudManage cloudManage = Global.TempCloudManage;
                if (deviceInfo == null || !Global.DeviceList.Any(t => t.deviceName == deviceInfo.deviceName) || !string.IsNullOrEmpty(deviceInfo.TempDeivceEnablePassword))
                {
                    message = GetStringByName("meiyoukeyongshebei");
                }
                else if (cloudManage != null && cloudManage.IsEnable && cloudManage.IsBindingDeviceName
                    && !(cloudManage.DeviceNameList ?? string.Empty).Split(',').Any(t => t == deviceInfo.deviceName))
                {
                    message = $"{GetStringByName("dangqianxushangyunjinzhishiyongshebei")} {deviceInfo.deviceName}";
                }
                else if (!CheckDeviceActivation())
                {
                    message = $"[{deviceInfo.deviceName}] {GetStringByName("weijihuo")}";
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                // Any exception makes the device count as unavailable.
                message = GetStringByName("meiyoukeyongshebei");
            }
            bool enable = message == null;
            if (deviceInfo != null)
            {
                // The flag is written even when false, so a failing check clears an earlier true.
                deviceInfo.DeviceEnable = enable;
            }
            if (!enable)
            {
                WriteLog($"CheckDeviceEnable [{deviceInfo?.deviceName}] {message}");
                if (isShowMessage)
                {
                    // Invoke runs the dialog on the UI thread and blocks the caller until it
                    // returns.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogWindow.ShowMessage(message, GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Error);
                    });
                }
            }
            return enable;
        }

        /// <summary>
        /// 本机（PCCode、PCName）在 deviceactivationinfo 中有记录，没有则为未激活
        /// </summary>
        private static bool CheckDeviceActivation()
        {
            // Only a positive result is cached, so a miss queries again on the next call. No query
            // is made while StringListIsNull holds for PCCode and PCName.
            if (!isActivationFound && !StringListIsNull(Global.PCCode, Global.PCName))
            {
                // AppEntityLock serializes every use of App.entityCommon in this class.
                lock (RealTimeState.AppEntityLock)
                {
                    isActivationFound = App.entityCommon.GetList<DeviceActivationInfo>().Any(t => t.PCCode == Global.PCCode && t.PCName == Global.PCName);
                }
            }
            return isActivationFound;
        }

        /// <summary>
        /// 已记录过的设备功能（设备名|功能号），每次运行每项只写一次
        /// </summary>
        private static readonly HashSet<string> deviceUseFunctionSet = new HashSet<string>();

        /// <summary>
        /// 记录设备用过的功能：0 蜂鸣器、1 DTMF、2 通话放音、3 Web接口、4 AI识别（deviceusefunctioninfo）
        /// </summary>
        public static void DeviceUseFunctionInfoCheck(string deviceName, int function)
        {
            // The range 0–4 matches the five flags indexed below.
            if (string.IsNullOrWhiteSpace(deviceName) || function < 0 || function > 4)
            {
                return;
            }
            lock (deviceUseFunctionSet)
            {
                // Add fails for a pair already seen, so each device/function pair reaches the
                // database at most once per run unless the write throws.
                if (!deviceUseFunctionSet.Add(deviceName + "|" + function))
                {
                    return;
                }
            }
            // The database work runs off the caller's thread, so the caller is never held up by
            // it.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    lock (RealTimeState.AppEntityLock)
                    {
                        DeviceUseFunctionInfo model = App.entityCommon.GetList<DeviceUseFunctionInfo>().FirstOrDefault(t => t.DeviceName == deviceName);
                        bool isNew = model == null;
                        model = model ?? new DeviceUseFunctionInfo { DeviceName = deviceName };
                        // This order must match the function numbers 0–4 and the switch below.
                        bool[] flags = { model.FMQEnable, model.DTMFEnable, model.CallPlayEnable, model.WebEnable, model.AIEnable };
                        // An existing row whose flag is already set needs no write.
                        if (!isNew && flags[function])
                        {
                            return;
                        }
                        switch (function)
                        {
                            case 0: model.FMQEnable = true; break;
                            case 1: model.DTMFEnable = true; break;
                            case 2: model.CallPlayEnable = true; break;
                            case 3: model.WebEnable = true; break;
                            default: model.AIEnable = true; break;
                        }
                        model.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        if (isNew)
                        {
                            App.entityCommon.Insert(model);
                        }
                        else
                        {
                            App.entityCommon.Update(model);
                        }
                    }
                }
                catch (Exception ex)
                {
                    lock (deviceUseFunctionSet)
                    {
                        // The key is removed on failure so that a later call retries the write.
                        deviceUseFunctionSet.Remove(deviceName + "|" + function);
                    }
                    WriteException(ex);
                }
            });
        }

        #endregion

        #region 拨号

        /// <summary>
        /// 手动拨号（后台执行）
        /// </summary>
        public static void ManualDial(DeviceInfo deviceInfo, string phone)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This is checked on the background thread; a blank number or no connected
                    // device ends the task silently.
                    if (!Global.IsDeviceConnected || string.IsNullOrWhiteSpace(phone))
                    {
                        return;
                    }
                    int timeCount = 0;
                    CommDial(deviceInfo, GetPhoneByString(phone), ref timeCount, false, false);
                }
                catch (Exception ex)
                {
                    WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 拨号，最多尝试3次、间隔1秒；timeCount 为实际尝试次数（检查未通过时为0，黑名单号码为1）。
        /// 虚商云设置了拨号间隔时先等到间隔结束，开启设备密码时用密码拨号。
        /// </summary>
        public static bool CommDial(DeviceInfo deviceInfo, string number, ref int timeCount, bool isAutoCall, bool autoPollEnable, string hmdType = "")
        {
            // timeCount is reset first, so every early return reports 0 attempts except the
            // blacklist case.
            timeCount = 0;
            try
            {
                // Dialogs are shown only for manual dialing; auto-call and polling fail silently.
                if (deviceInfo == null || string.IsNullOrWhiteSpace(number) || !CheckDeviceEnable(deviceInfo, !isAutoCall && !autoPollEnable))
                {
                    return false;
                }
                //黑名单号码不拨打，按失败一次计，自动呼叫跳过该号码而不停止任务
                if (Global.IsHmdNumber(number, false))
                {
                    WriteLog($"[{deviceInfo.deviceName}] 黑名单号码不拨打 [{number}]");
                    timeCount = 1;
                    return false;
                }
                CloudManage cloudManage = Global.TempCloudManage;
                bool isCloudManage = Global.ConfigInfo?.CloudManageEnable == true && cloudManage != null && cloudManage.IsEnable;
                int dialWait;
                if (isCloudManage && int.TryParse(cloudManage.DHBDialWait, out dialWait) && dialWait > 0)
                {
                    // The wait is last dial time plus interval minus now. For example, a 30 s
                    // interval with the last dial 12 s ago sleeps 18 s. A non-numeric or
                    // non-positive DHBDialWait means no wait.
                    TimeSpan wait = deviceInfo.CloudManageLastDialTime.AddSeconds(dialWait) - DateTime.Now;
                    if (wait > TimeSpan.Zero)
                    {
                        WriteLog($"[{deviceInfo.deviceName}] 虚商云拨号间隔 等待 {(int)wait.TotalSeconds}s");
                        Thread.Sleep(wait);
                    }
                }
                // The password choice is made once, before the retries.
                bool usePassword = isCloudManage && cloudManage.DevicePasswordEnable && !string.IsNullOrWhiteSpace(cloudManage.DHBSIMPIN);
                WriteLog($"[{deviceInfo.deviceName}] 拨号 [{number}] auto=[{isAutoCall}] poll=[{autoPollEnable}] hmdtype=[{hmdType}]");
                // OutNumber keeps the number without the prefix; only the dialed string carries
                // it.
                deviceInfo.OutNumber = number;
                // 该设备的拨号前缀（dialfirst 表，同名多行时取最后一行；启动时尚未载入则不加）加在拨出的号码前
                number = Global.DialFirstList?.LastOrDefault(t => t.devicename == deviceInfo.deviceName)?.first + number;
                // This makes three attempts, 1 second apart, so timeCount is 3 when all of them
                // fail.
                for (int i = 0; i < 3; i++)
                {
                    timeCount++;
                    bool result;
                    if (IsWsDevice(deviceInfo))
                    {
                        result = WsCommonExcute.Ws_Dial(number);
                    }
                    else
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            if (usePassword)
                            {
                                WriteLog($"Send PasswordDial_Multi({deviceInfo.deviceName},{number},****)");
                                result = SmartPhoneBoxSDK.PasswordDial_Multi(deviceInfo.deviceName, number, cloudManage.DevicePassword);
                                WriteLog("Return PasswordDial_Multi " + result);
                            }
                            else
                            {
                                WriteLog($"Send Dial_Multi({deviceInfo.deviceName},{number})");
                                result = SmartPhoneBoxSDK.Dial_Multi(deviceInfo.deviceName, number);
                                WriteLog("Return Dial_Multi " + result);
                            }
                        }
                    }
                    if (result)
                    {
                        // Both times are set only on success, so failed attempts do not restart
                        // the dial interval.
                        deviceInfo.LastCallTime = DateTime.Now;
                        deviceInfo.CloudManageLastDialTime = DateTime.Now;
                        return true;
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return false;
        }

        #endregion

        #region 放音

        /// <summary>
        /// 录音回放用的播放器（在界面线程创建一次）
        /// </summary>
        public static class CommWMP
        {
            private static AxWindowsMediaPlayer player;

            public static AxWindowsMediaPlayer wmpPlay
            {
                get
                {
                    // The ActiveX control is created on the UI thread through Dispatcher.Invoke;
                    // every later call returns that same instance.
                    if (player == null)
                    {
                        player = Application.Current.Dispatcher.Invoke(() =>
                        {
                            AxWindowsMediaPlayer newPlayer = new AxWindowsMediaPlayer();
                            newPlayer.CreateControl();
                            return newPlayer;
                        });
                    }
                    return player;
                }
            }
        }

        /// <summary>
        /// 向通话对方播放音频文件，duration 为时长(毫秒)。WebSocket 设备播放设备上的同名文件。
        /// </summary>
        public static void PlayAudioByDeviceInfo(DeviceInfo deviceInfo, string fileName, ref int duration)
        {
            // duration stays 0 when the file is missing or an error occurs.
            duration = 0;
            try
            {
                if (deviceInfo == null || !File.Exists(fileName))
                {
                    WriteLog($"[{deviceInfo?.deviceName}] 没有找到音频文件 {fileName}");
                    return;
                }
                DeviceUseFunctionInfoCheck(deviceInfo.deviceName, 2);
                // Any earlier playback is stopped and its reader disposed before a new reader is
                // opened.
                StopAudioByDeviceInfo(deviceInfo);
                AudioFileReader reader = new AudioFileReader(fileName);
                // For example, a 2.5 s file gives 2500.
                duration = (int)reader.TotalTime.TotalMilliseconds;
                if (IsWsDevice(deviceInfo))
                {
                    // WebSocket devices play their own copy by file name, so the local reader only
                    // supplies the length.
                    reader.Dispose();
                    WsCommonExcute.Ws_StartPlayAudio(Path.GetFileName(fileName));
                    return;
                }
                int outIndex = 0;
                // The first output whose product name contains OutAudioName, ignoring case, is
                // used. Index 0 stays when none matches or OutAudioName is blank.
                for (int i = 0; i < WaveOut.DeviceCount; i++)
                {
                    if (!string.IsNullOrWhiteSpace(deviceInfo.OutAudioName) && WaveOut.GetCapabilities(i).ProductName.ToLower().Contains(deviceInfo.OutAudioName.ToLower()))
                    {
                        outIndex = i;
                        break;
                    }
                }
                // The reader and WaveOut are kept on the device so that StopAudioByDeviceInfo can
                // stop and dispose them.
                deviceInfo.AudioFileReaderOpposite = reader;
                deviceInfo.WaveOutOpposite = new WaveOut { DeviceNumber = outIndex };
                deviceInfo.WaveOutOpposite.Init(reader);
                deviceInfo.WaveOutOpposite.Play();
                WriteLog($"[{deviceInfo.deviceName}] 放音 [{fileName}] DeviceIndex = [{outIndex}] {duration}ms");
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 停止 PlayAudioByDeviceInfo 的放音
        /// </summary>
        public static void StopAudioByDeviceInfo(DeviceInfo deviceInfo)
        {
            try
            {
                // IsWsDevice(null) is false, so a null device reaches the null return below.
                if (IsWsDevice(deviceInfo))
                {
                    WsCommonExcute.Ws_StopPlayAudio();
                    return;
                }
                if (deviceInfo == null)
                {
                    return;
                }
                // Playback stops before the reader it reads from is disposed.
                deviceInfo.WaveOutOpposite?.Stop();
                deviceInfo.WaveOutOpposite = null;
                deviceInfo.AudioFileReaderOpposite?.Dispose();
                deviceInfo.AudioFileReaderOpposite = null;
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        #endregion

        #region 语音识别账号

        /// <summary>
        /// 语音识别账号；没有该账号返回 ID 为 0 的空账号，查询失败返回 null
        /// </summary>
        public static AliyunAccountManagement GetALiYunAccountByUserName(string userName)
        {
            try
            {
                lock (RealTimeState.AppEntityLock)
                {
                    // A missing account gives a new empty object, so a null return always means
                    // the query failed.
                    return App.entityCommon.GetList<AliyunAccountManagement>().FirstOrDefault(t => t.UserName == userName) ?? new AliyunAccountManagement();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// 阿里云智能语音 CreateToken（POP 签名 HMAC-SHA1），失败返回空，resultMsg 为服务返回内容
        /// </summary>
        public static string GetALYToken(string accessKeyId, string accessKeySecret, ref string resultMsg)
        {
            try
            {
                // The replacements make * come out as %2A and ~ stay literal, whatever
                // EscapeDataString emits for them.
                Func<string, string> encode = s => Uri.EscapeDataString(s).Replace("+", "%20").Replace("*", "%2A").Replace("%7E", "~");
                // Ordinal ordering sorts the keys by character code, and the query that gets
                // signed relies on that order.
                SortedDictionary<string, string> para = new SortedDictionary<string, string>(StringComparer.Ordinal)
                {
                    { "AccessKeyId", accessKeyId },
                    { "Action", "CreateToken" },
                    { "Format", "JSON" },
                    { "RegionId", "cn-shanghai" },
                    { "SignatureMethod", "HMAC-SHA1" },
                    { "SignatureNonce", Guid.NewGuid().ToString() },
                    { "SignatureVersion", "1.0" },
                    { "Timestamp", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture) },
                    { "Version", "2019-02-28" }
                };
                string query = string.Join("&", para.Select(t => encode(t.Key) + "=" + encode(t.Value)));
                // The string to sign is "GET&", the encoded "/", "&", then the encoded query; the
                // key is the secret followed by "&".
                string signature = HMACSHA1Encry("GET&" + encode("/") + "&" + encode(query), accessKeySecret + "&");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://nls-meta.cn-shanghai.aliyuncs.com/?Signature=" + encode(signature) + "&" + query);
                request.Timeout = 10000;
                // An HTTP error reply still has a body, so that body is read from the WebException
                // into resultMsg.
                try
                {
                    using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        resultMsg = reader.ReadToEnd();
                    }
                }
                catch (WebException we) when (we.Response != null)
                {
                    using (StreamReader reader = new StreamReader(we.Response.GetResponseStream()))
                    {
                        resultMsg = reader.ReadToEnd();
                    }
                }
                // A body without Token.Id gives an empty string, and unparsable text falls to the
                // catch.
                return JObject.Parse(resultMsg)["Token"]?["Id"]?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                resultMsg = ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// 阿里云实时语音识别 StartTranscription 指令（token 已在连接地址中）
        /// </summary>
        public static string GetALYStartJson(string appKey, string token, ALYSendPayload payload = null)
        {
            // Each call gets fresh message and task IDs as 32 hex characters without dashes. With
            // no payload given, it sends pcm, 8000 Hz and 800 ms of silence.
            return ObjectToString(new
            {
                header = new
                {
                    message_id = Guid.NewGuid().ToString("N"),
                    task_id = Guid.NewGuid().ToString("N"),
                    @namespace = "SpeechTranscriber",
                    name = "StartTranscription",
                    appkey = appKey
                },
                payload = payload ?? new ALYSendPayload { format = "pcm", sample_rate = 8000, max_sentence_silence = 800 }
            });
        }

        #endregion

        #region 话术与数据

        /// <summary>
        /// 写入一条语音识别动作（speechrecognaction），文本列按动作密码加密，与读取时的解密对应
        /// </summary>
        public static bool InsertSpeechRegcognAction(SpeechRegcognAction action)
        {
            try
            {
                // This must be the same password used when reading the rows back. It is blank when
                // AISetStateInfo is not set.
                string password = Global.AISetStateInfo?.ActionPassword ?? string.Empty;
                // Empty text is stored as empty and not encrypted; the boolean flags are stored
                // plain as their ToString text.
                Func<string, object> text = s => string.IsNullOrEmpty(s) ? string.Empty : StringEncrypt(s, password);
                Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "name", text(action.name) }, { "bindingname", text(action.bindingname) }, { "keyword", text(action.keyword) },
                    { "audiofile", text(action.audiofile) }, { "smscontent", text(action.smscontent) }, { "ishangup", action.ishangup.ToString() },
                    { "istransfer", action.istransfer.ToString() }, { "goto", text(action.GoTo) }, { "gotowait", text(action.gotowait) },
                    { "waittime", text(action.waittime) }, { "identtype", text(action.identtype) }, { "isunrecogn", action.isunrecogn.ToString() },
                    { "isgotolastaction", action.isgotolastaction.ToString() }, { "isrecognany", action.isrecognany.ToString() },
                    { "iscallin", action.iscallin.ToString() }, { "iscallout", action.iscallout.ToString() }, { "ismainaction", action.ismainaction.ToString() },
                    { "isaimainaction", action.isaimainaction.ToString() }, { "isgotonextmainaction", action.isgotonextmainaction.ToString() },
                    { "isquestionaction", action.isquestionaction.ToString() }, { "audiototext", action.audiototext ?? string.Empty }
                };
                // Column names and parameter names both come from the dictionary keys, so they
                // always line up.
                string sql = $"insert into speechrecognaction({string.Join(",", values.Keys)}) values({string.Join(",", values.Keys.Select(t => "@" + t))})";
                return SQLiteCommon.ExecuteSql(sql, values.Select(t => new SQLiteParameter("@" + t.Key, t.Value)).ToArray()) > 0;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 话术包检查：Hsb\AISetGenerate.db 的动作须能用 actionPassword 解开
        /// </summary>
        public static bool HsbCheck(ref string actionWaitTimeStr, string actionPassword)
        {
            bool result = false;
            try
            {
                DataTable dt = Global.HsbSQLite.GetDataTableBySql("select name from speechrecognaction");
                // The check passes only with at least one row where every name is non-blank and
                // decrypts to something different from itself; an unchanged result counts as a
                // failure.
                result = dt.Rows.Count > 0 && dt.Rows.Cast<DataRow>().All(t =>
                {
                    string name = t["name"].ToString();
                    return !string.IsNullOrWhiteSpace(name) && StringDecrypt(name, actionPassword ?? string.Empty) != name;
                });
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            if (!result)
            {
                WriteLog("话术导入 话术包校验失败");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogWindow.ShowMessage(GetStringByName("huashubao") + GetStringByName("cuowu"), GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                });
            }
            return result;
        }

        /// <summary>
        /// 局域网数据归属变更日志（datalog）
        /// </summary>
        public static void InsertDataLog(DataLogModel model)
        {
            try
            {
                // A default DateTime counts as unset and is stamped with the local time.
                if (model.DateTime == default(DateTime))
                {
                    model.DateTime = DateTime.Now;
                }
                Global.LanDBCommon.Insert(model);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        #endregion

        #region 云端

        /// <summary>
        /// 大黄蜂号码检测：1 正常，0 风险号码，-1 检测失败（errorId 为返回状态）。
        /// type 0 手动检测用 DHBHmdHandCallNumber，其他用 DHBHmdAutoCallNumber。
        /// </summary>
        public static int DHBCheck(string userName, string password, string number, int type, ref int errorId)
        {
            try
            {
                CloudManage cloudManage = Global.TempCloudManage;
                // The credentials must equal the cached cloud settings. A mismatch, a disabled
                // check or a blank URL returns -1 without sending a request.
                if (cloudManage == null || !cloudManage.IsEnable || !cloudManage.DHBHmdEnable || cloudManage.UserName != userName
                    || cloudManage.Password != password || string.IsNullOrWhiteSpace(cloudManage.DHBHmdUrl))
                {
                    errorId = -1;
                    return -1;
                }
                string timestamp = GetTimeStamp(DateTime.Now, true);
                string body = ObjectToString(new
                {
                    mch_id = cloudManage.DHBHmdMchID,
                    phone = number,
                    call_number = type == 0 ? cloudManage.DHBHmdHandCallNumber : cloudManage.DHBHmdAutoCallNumber,
                    timestamp,
                    sign = MD5Encry(cloudManage.DHBHmdMchID + number + timestamp + cloudManage.DHBHmdApiKey, "x2", "utf8")
                });
                DHBResultModel result = JsonToObject<DHBResultModel>(PostJsonUrl(cloudManage.DHBHmdUrl, body));
                if (result == null || result.status != 200 || result.data == null)
                {
                    // errorId takes the returned status, or -1 when nothing could be parsed.
                    errorId = result?.status ?? -1;
                    return -1;
                }
                errorId = 0;
                // is_risk true maps to 0 (risk) and false maps to 1.
                return result.data.is_risk ? 0 : 1;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                errorId = -1;
                return -1;
            }
        }

        /// <summary>
        /// 从阿里云OSS下载文件到目录，返回文件路径，失败返回空
        /// </summary>
        public static string DownloadOSSFileInstall(string ossFileName, string downloadPath)
        {
            try
            {
                Directory.CreateDirectory(downloadPath);
                // Slashes become backslashes so that only the last segment is kept; for example,
                // "a/b/c.exe" is saved as "c.exe".
                string fileName = Path.Combine(downloadPath, Path.GetFileName(ossFileName.Replace('/', '\\')));
                OssClient client = new OssClient("oss-cn-qingdao.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
                // File.Create overwrites a file of the same name in the folder.
                using (OssObject ossObject = client.GetObject("smartphonebox", ossFileName))
                using (FileStream fs = File.Create(fileName))
                {
                    ossObject.Content.CopyTo(fs);
                }
                WriteLog($"阿里云Oss下载完成 [{fileName}]");
                return fileName;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return string.Empty;
            }
        }

        #endregion

        #region 本地 WebSocket 服务指令（ServerExcute.Commands.cs）

        /// <summary>
        /// These forward to ServerExcute with the same arguments.
        /// </summary>
        public static void GetDeviceFulInfo(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.GetDeviceFulInfo(clientApp, clientResult);

        public static void OpenDevice(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.OpenDevice(clientApp, clientResult);

        public static void CloseDevice(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.CloseDevice(clientApp, clientResult);

        public static void GetConnectCodes(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.GetConnectCodes(clientApp, clientResult);

        public static void SendRequestCode(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.SendRequestCode(clientApp, clientResult);

        public static void SendPasswordCode(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.SendPasswordCode(clientApp, clientResult);

        public static void SendDataCode(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.SendDataCode(clientApp, clientResult);

        public static void SendCancelCode(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.SendCancelCode(clientApp, clientResult);

        public static void Operation(WebSocketEcho clientApp, ClientResult clientResult) => ServerExcute.Operation(clientApp, clientResult);

        #endregion
    }
}
