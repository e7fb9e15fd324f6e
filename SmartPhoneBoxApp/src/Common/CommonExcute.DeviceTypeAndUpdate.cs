/*
 * Static helpers for a device-management app: a digit-string check, firmware flashing through an
 * ISP bootloader, device model and audio-name resolution, background usage sync, language
 * switching, resource lookup and menu rebuilding. GetDeviceTypeByName is the main path: it reads
 * ProductInfo from the SDK under RealTimeState.SDKLock, stores it on the DeviceInfo, starts
 * UpdateDeviceUseInfo on a separate task, sets the device's audio input and output names by model,
 * then maps the model name to a DeviceType. UpdateDeviceUseInfo groups call-log and SMS counts by
 * day and inserts one DeviceUseInfo row per day, with the entity store guarded by
 * RealTimeState.AppEntityLock. Every public method catches its exceptions, passes them to
 * WriteException and returns a default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WpfUIKit.Controls;

using Ionic.Zip;

using GalaSoft.MvvmLight.Messaging;
using SmartPhoneBoxApp.ViewModel;
using Newtonsoft.Json;
using NPOI.SS.Formula;
using GalaSoft.MvvmLight.Ioc;
using SmartPhoneBoxApp.Common.MySqlModel;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        /// <summary>
        /// 判断字符串是否为整数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="diyCharList"></param>
        /// <returns></returns>
        public static bool StringIsNumber(string str, List<char> diyCharList = null)
        {
            // Stays false for null, empty or whitespace input and on the first character that is
            // neither a digit nor in diyCharList. For example, "12-3" with the list ['-'] gives
            // true, but false with no list. There is no sign, length or range check, so "0000" and
            // digit strings too long for any integer type also give true.
            bool result = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    foreach (var item in str)
                    {
                        if (diyCharList == null)
                        {
                            if (item >= '0' && item <= '9')
                            {
                               
                            }
                            else
                            { 
                                return result;
                            }
                        }
                        else 
                        {
                            if (item >= '0' && item <= '9')
                            {
                                
                            }
                            else
                            {
                                // Only reached for non-digits. With a custom list, a string made
                                // only of allowed extra characters, such as "-", passes.
                                if (!diyCharList.Any(t => t == item))
                                {
                                    return result;
                                }
                            }
                        }
                    }
                    // Reached only after every character passed one of the checks.
                    result = true;
                   
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
            return result;
        }

        /// <summary>
        /// 升级设备
        /// </summary>
        /// <returns></returns>
        public static bool UpdateDevice(string fileName, string deviceName = "")
        {
            bool result = false;

            try
            {
                // An empty name uses the single-device upgrade call. Otherwise the multi-device
                // call targets the named device.
                if (string.IsNullOrWhiteSpace(deviceName))
                {
                    SmartPhoneBoxSDK.UpgradeControl();
                }
                else
                {
                    SmartPhoneBoxSDK.UpgradeControl_Multi(deviceName);
                }

                // The ISP interface is set and the port closed before polling, so every open
                // attempt below starts from a closed port.
                ISPSDK.SetInterface();
                ISPSDK.ClosePort();

                bool bRet = false;
                // Up to 60 attempts one second apart, about one minute. The loop ends early once
                // CheckUSBLink reports a link, after SyncPackno. If no link is ever reported, bRet
                // still holds the result of the last OpenPort, and that alone decides whether
                // flashing goes ahead.
                for (int i = 0; i < 60; i++)
                {
                    ISPSDK.SetInterface();
                    ISPSDK.ClosePort();
                    bRet = ISPSDK.OpenPort(false);
                    if (ISPSDK.CheckUSBLink())
                    {
                        //Software must resend packet no. to ISP bootloaer then the ISP bootlader update packet EXACTLY
                        ISPSDK.SyncPackno();
                        break;
                    }
                    Thread.Sleep(1000);
                }

                if (bRet)
                {
                    byte[] bin;
                    // The whole image is read into memory. Read may return fewer bytes than asked,
                    // so the loop keeps going until n reaches zero or Read returns 0.
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        bin = new byte[fs.Length];
                        int n = (int)fs.Length;
                        int r = 0;
                        while (n > 0)
                        {
                            int sz3 = fs.Read(bin, r, n);
                            if (sz3 == 0)
                                break;
                            r += sz3;
                            n -= sz3;
                        }
                        n = bin.Length;
                    }

                    {
                        int i = 0;
                        while (i < bin.Length)
                        {
                            //Update 64 bytes in one command
                            int sendlen = bin.Length - i >= 64 ? 64 : bin.Length - i;
                            byte[] buf = bin.Skip(i).Take(sendlen).ToArray();

                            long ret = 0;
                            try
                            {
                                // UpdateAPROM receives the total length, the current offset and
                                // the chunk. Its return value moves the offset forward, so the
                                // next chunk starts where the device says rather than at i + 64.
                                // For a 150-byte file that accepts full chunks, the offsets are 0,
                                // 64 and 128, and the last chunk is 22 bytes.
                                ret = ISPSDK.UpdateAPROM(0, (uint)bin.Length, (uint)i, buf);
                                // Resends repeat with no limit for as long as the SDK keeps the
                                // resend flag set.
                                while (true)
                                {
                                    if (!ISPSDK.CheckResendFlag())
                                        break;
                                    ISPSDK.CMDResend();
                                }
                            }
                            catch
                            {

                            }
                            // ret stays 0 either when UpdateAPROM returns 0 or when it throws, and
                            // both cases end the transfer.
                            if (ret == 0)
                                break;
                            i += (int)ret;
                        }
                        // The port is closed whether or not every byte was sent.
                        ISPSDK.ClosePort();

                        // True only when every byte was accepted; a zero return or a failed write
                        // leaves the loop early and gives false.
                        result = i >= bin.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
            
            return result;
        }

        /// <summary>
        /// 根据设备名查询设备类型
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public static DeviceType GetDeviceTypeByName(DeviceInfo deviceInfo)
        {
            // Returned unchanged if anything below throws.
            DeviceType result = DeviceType.UnKnown;

            try
            {
                bool bRet = false;
                IntPtr ip = default(IntPtr);
                // Up to 20 attempts two seconds apart, about 40 seconds. Each SDK call holds
                // RealTimeState.SDKLock so it cannot interleave with other threads' SDK calls.
                // Re-entering the same lock inside is allowed because Monitor locks are reentrant.
                for (int i = 0; i < 20; i++)
                {
                    lock (RealTimeState.SDKLock)
                    {
                        WriteLog($"Send GetProductInfos_Multi({deviceInfo.deviceName},IntPtr)");
                        lock (RealTimeState.SDKLock)
                        {
                            bRet = SmartPhoneBoxSDK.GetProductInfos_Multi(deviceInfo.deviceName, ref ip);
                        }
                        WriteLog("Return GetProductInfos_Multi " + bRet);
                    }
                    if (bRet) break;
                    Thread.Sleep(2000);
                }
                // Stays default-constructed when no attempt succeeded, and the model-name
                // conversion at the end still runs on it.
                ProductInfo pdifo = new ProductInfo();
                if (bRet)
                {
                    // The unmanaged structure is copied into a managed value before Free releases
                    // the SDK's memory, so ip must not be read after this point.
                    pdifo = (ProductInfo)Marshal.PtrToStructure(ip, typeof(ProductInfo));
                    SmartPhoneBoxSDK.Free(ip);
                    deviceInfo.productInfo = pdifo;
                    // The usage sync runs on its own task and is not awaited, so this method
                    // returns without waiting for it.
                    Task.Factory.StartNew(() => { UpdateDeviceUseInfo(pdifo, deviceInfo.deviceName); });
                    // The model lists choose the audio-name rule, tested in order. First:
                    // multi-device mode, hardware other than "V02" and a model in nomc41list.
                    // Second: MC41 connected or a model in notmc41list uses the device name.
                    // Third: EV782F appends "AU". Last: "USB", but only if no input name is set
                    // yet. For example, an EV780 with hardware "V02" and no MC41 falls through to
                    // "USB".
                    List<string> nomc41list = new List<string> { "EV710", "EV720", "EV780", "EV785", "EV785B", "EV785C","EV880U" };
                    List<string> notmc41list = new List<string> { "EV710-MC", "EV780-MC", "EV701", "EV701A", "EV702", "EV785M", "EV782", "EV782E", "EV782C", "EV785A", "EV785E" };

                    if (Global.ConfigInfo.DeviceMultiEnable == true && pdifo.hw_version != "V02" && nomc41list.Any(t => t == pdifo.model_name))
                    {

                        // Audio setup runs in the background, so InAudioName and OutAudioName may
                        // still be unset when the DeviceType is returned.
                        Task.Factory.StartNew(() =>
                        {
                            bool audioPIDNameMatch = false;
                            bool getBefoRet = false;
                            IntPtr befoIp = default(IntPtr);
                            string audioName = deviceInfo.deviceName;

                            UsbAudio newUsbAudio = new UsbAudio();

                            // The desired USB audio config pairs the PID from GetAudioPID with the
                            // device name as its product string.
                            deviceInfo.AudioPID = GetAudioPID(deviceInfo.deviceName);
                            newUsbAudio.pid = deviceInfo.AudioPID;
                            newUsbAudio.product_strings = audioName;

                            lock (RealTimeState.SDKLock)
                            {
                                WriteLog($"Send GetUSBAudio_Multi({deviceInfo.deviceName},IntPtr)");
                                getBefoRet = SmartPhoneBoxSDK.GetUSBAudio_Multi(deviceInfo.deviceName, ref befoIp);
                                WriteLog("Return GetUSBAudio_Multi " + getBefoRet);
                            }

                            // The current config is read first. A PID match, compared without
                            // regard to case, skips the write loop below.
                            if (getBefoRet)
                            {
                                UsbAudio befoUsbAudio = (UsbAudio)Marshal.PtrToStructure(befoIp, typeof(UsbAudio));
                                SmartPhoneBoxSDK.Free(befoIp);

                                if (deviceInfo.AudioPID.ToUpper() == befoUsbAudio.pid.ToUpper())
                                {
                                    audioPIDNameMatch = true;
                                }

                            }

                            if (!audioPIDNameMatch)
                            {
                                // Up to 10 writes five seconds apart. audioPIDNameMatch becomes
                                // the SDK's success flag.
                                for (int i = 0; i < 10; i++)
                                {
                                    lock (RealTimeState.SDKLock)
                                    {
                                        WriteLog($"Send SetUSBAudio_Multi({deviceInfo.deviceName},[{ObjectToString(newUsbAudio)}]");
                                        audioPIDNameMatch = SmartPhoneBoxSDK.SetUSBAudio_Multi(deviceInfo.deviceName, newUsbAudio);
                                        WriteLog("Return SetUSBAudio_Multi " + audioPIDNameMatch);
                                    }
                                    if (audioPIDNameMatch)
                                    {
                                        break;
                                    }
                                    Thread.Sleep(5000);
                                }
                            }

                            if (audioPIDNameMatch)
                            {
                                //寻找注册表
                                string findAudioName = CommonExcute.GetAudioNameByPID(deviceInfo.AudioPID);
                                // An empty lookup result is only logged. It still differs from
                                // audioName, so the rename below is attempted.
                                if (string.IsNullOrWhiteSpace(findAudioName))
                                {
                                    WriteLog($"[{deviceInfo.deviceName}] 注册表寻找声卡信息失败 PID=[{deviceInfo.AudioPID}]");
                                }

                                // If the name found under this PID differs from the device name,
                                // it is renamed and, after one second, the audio config is written
                                // once more. The names are set only if that final write succeeds.
                                if (findAudioName != audioName)
                                {
                                    if (!CommonExcute.SetAudioNameByPID(deviceInfo.AudioPID, audioName))
                                    {
                                        WriteLog($"[{deviceInfo.deviceName}] 注册表修改声卡信息失败 PID=[{deviceInfo.AudioPID}] Name=[{audioName}]");
                                    }

                                    //重新设置1次设备声卡
                                    Thread.Sleep(1000);
                                    lock (RealTimeState.SDKLock)
                                    {
                                        WriteLog($"Send SetUSBAudio_Multi({deviceInfo.deviceName},[{ObjectToString(newUsbAudio)}]");
                                        audioPIDNameMatch = SmartPhoneBoxSDK.SetUSBAudio_Multi(deviceInfo.deviceName, newUsbAudio);
                                        WriteLog("Return SetUSBAudio_Multi " + audioPIDNameMatch);
                                    }

                                    if (audioPIDNameMatch)
                                    {
                                        deviceInfo.InAudioName = deviceInfo.deviceName;
                                        deviceInfo.OutAudioName = deviceInfo.deviceName;
                                    }
                                }
                                else
                                {
                                    deviceInfo.InAudioName = audioName;
                                    deviceInfo.OutAudioName = audioName;
                                }
                            }

                            // Whatever path ran above, an empty input name falls back to the
                            // device name for both input and output.
                            if (string.IsNullOrWhiteSpace(deviceInfo.InAudioName))
                            {
                                deviceInfo.InAudioName = deviceInfo.deviceName;
                                deviceInfo.OutAudioName = deviceInfo.InAudioName;
                            }
                            WriteLog($"声卡信息匹配完成 devicename=[{deviceInfo.deviceName}] inaudioname=[{deviceInfo.InAudioName}] outaudioname=[{deviceInfo.OutAudioName}]");
                        });
                    }
                    else if (Global.MC41Connected || notmc41list.Any(t => t == pdifo.model_name))
                    {
                        deviceInfo.InAudioName = deviceInfo.deviceName;
                        deviceInfo.OutAudioName = deviceInfo.deviceName;
                        WriteLog($"声卡信息匹配完成 devicename=[{deviceInfo.deviceName}] inaudioname=[{deviceInfo.InAudioName}] outaudioname=[{deviceInfo.OutAudioName}]");
                    }
                    else if(pdifo.model_name== "EV782F")
                    {
                        deviceInfo.InAudioName = deviceInfo.deviceName + "AU";
                        deviceInfo.OutAudioName = deviceInfo.deviceName + "AU";
                        WriteLog($"声卡信息匹配完成 devicename=[{deviceInfo.deviceName}] inaudioname=[{deviceInfo.InAudioName}] outaudioname=[{deviceInfo.OutAudioName}]");
                    }
                    else if (string.IsNullOrWhiteSpace(deviceInfo.InAudioName))
                    {
                        deviceInfo.InAudioName = "USB";
                        deviceInfo.OutAudioName = "USB";
                        WriteLog($"声卡信息匹配完成 devicename=[{deviceInfo.deviceName}] inaudioname=[{deviceInfo.InAudioName}] outaudioname=[{deviceInfo.OutAudioName}]");
                    }
                }

                // Hyphens are removed and the name uppercased before the enum lookup, so
                // "EV710-MC" becomes "EV710MC".
                result = ToEnum<DeviceType>(pdifo.model_name.Replace("-", "").ToUpper());

                // EV782F is flagged as having no audio device, even though the branch above gave
                // it "AU" names.
                if(result==DeviceType.EV782F)
                {
                    deviceInfo.NoAudioDevice = true;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
            return result;
        }

        /// <summary>
        /// Ensures the device has a row in deviceusesyncinfo. When the stored date is at least 15
        /// days old, it groups that device's calls by day and inserts one DeviceUseInfo per day
        /// that is not already in the entity store for this PC.
        /// </summary>
        private static void UpdateDeviceUseInfo(ProductInfo productInfo, string deviceName)
        {
            try
            {
                // Single quotes are doubled because the name is placed inside SQL string literals.
                // A null name is treated as empty.
                string sqlDeviceName = (deviceName ?? string.Empty).Replace("'", "''");
                string queryDeviceSQL = $"select datetime from deviceusesyncinfo where devicename = '{sqlDeviceName}'";
                DataTable dt = SQLiteCommon.GetDataTableBySql(queryDeviceSQL);
                // A device seen for the first time gets DateTime.MinValue as its date, so the
                // 15-day check passes and its whole call history is considered. The table is then
                // queried again so that row 0 below exists.
                if (dt.Rows.Count == 0)
                {
                    queryDeviceSQL = string.Format("insert into deviceusesyncinfo(devicename,datetime) values('{0}','{1}')", sqlDeviceName, DateTime.MinValue.ToString("yyyy-MM-dd"));
                    SQLiteCommon.ExecuteSql(queryDeviceSQL);
                    queryDeviceSQL = $"select datetime from deviceusesyncinfo where devicename = '{sqlDeviceName}'";
                    dt = SQLiteCommon.GetDataTableBySql(queryDeviceSQL);
                }

                DateTime dateTime = Convert.ToDateTime(dt.Rows[0][0]);
                DateTime nowDateTime = DateTime.Now;
                double days = (nowDateTime - dateTime).TotalDays;
                // For example, a stored date 16 days ago gives 16 ≥ 15 and a sync runs. A date 10
                // days ago skips everything.
                if (days >= 15)
                {
                    List<SyncCallRecordModel> callrecordList = new List<SyncCallRecordModel>();
                    List<SyncSMSModel> smsModelList = new List<SyncSMSModel>();
                    List<string> datetimeList = new List<string>();
                    string querySQL = "select answertime,type from calllog where answertime>='{0}' and answertime<='{1}' and devicename='{2}'";
                    // The window runs from the stored date up to exactly one day before now, so
                    // calls from the last 24 hours are not counted.
                    querySQL = string.Format(querySQL, dateTime.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), sqlDeviceName);
                    // LAN mode restricts the query to the logged-in user. Local mode reads SQLite,
                    // and any other program type reads the LAN database.
                    if (Global.ProgramType == PType.LAN)
                    {
                        querySQL += $" and userid = {Global.LoginUser.ID}";
                    }

                    dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(querySQL) : Global.LanDBCommon.GetDataTable(querySQL);
                    foreach (DataRow dr in dt.Rows)
                    {
                        SyncCallRecordModel model = new SyncCallRecordModel();
                        model.type = dr["type"].ToString();
                        // Each call is reduced to its day string, which serves as the grouping key
                        // and is matched against SMS rows.
                        model.datetime = Convert.ToDateTime(dr["answertime"]).ToString("yyyy-MM-dd");
                        callrecordList.Add(model);
                    }

                    if (callrecordList.Count > 0)
                    {
                        foreach (var item in callrecordList)
                        {
                            // Dates are quoted and made distinct to build the IN list, for example
                            // 'd1','d2'.
                            datetimeList.Add("'" + item.datetime + "'");
                        }
                        datetimeList = datetimeList.Distinct().ToList();

                        if (datetimeList.Count > 0)
                        {
                            // SMS counts always come from the local SQLite table, whatever the
                            // program type.
                            querySQL = $"select * from smssendcount where devicename = '{sqlDeviceName}' and datetime in ({string.Join(",", datetimeList)})";
                            dt = SQLiteCommon.GetDataTableBySql(querySQL);

                            foreach (DataRow dr in dt.Rows)
                            {
                                SyncSMSModel model = new SyncSMSModel();
                                model.devicename = dr["devicename"].ToString();
                                model.datetime = dr["datetime"].ToString();
                                model.SuccessCount = Convert.ToInt32(dr["successcount"]);
                                model.FailCount = Convert.ToInt32(dr["failcount"]);

                                smsModelList.Add(model);
                            }
                        }

                        // Blocks this background thread, polling once a second with no timeout,
                        // until Global.PCCode is set, because the PC code is part of each row's
                        // key.
                        while (true)
                        {
                            if (!string.IsNullOrWhiteSpace(Global.PCCode))
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }

                        // One group per day. Type codes "0" to "3" feed the outgoing connected,
                        // outgoing unconnected, incoming connected and incoming unconnected
                        // counts.
                        foreach (var group in callrecordList.GroupBy(t => t.datetime))
                        {
                            SyncCallRecordModel firstModel = group.FirstOrDefault();
                            // AppEntityLock serializes the check-then-insert with other users of
                            // the entity store, so concurrent syncs cannot both insert the same
                            // day.
                            lock (RealTimeState.AppEntityLock)
                            {
                                querySQL = $"select * from deviceuseinfo where devicename = '{sqlDeviceName}' and datetime = '{firstModel.datetime}' and pccode = '{Global.PCCode.Replace("'", "''")}'";
                                int queryCount = -1;
                                // Up to three tries, each waiting one second after an exception. A
                                // successful check, with or without an insert, ends the loop.
                                // After three failures the day is skipped without logging.
                                for (int i = 0; i < 3; i++)
                                {
                                    try
                                    {
                                        queryCount = App.entityCommon.GetListBySQL<DeviceUseInfo>(querySQL, "").Count();
                                        if (queryCount == 0)
                                        {
                                            // Days with no SMS row use a fresh SyncSMSModel, so
                                            // their SMS counts are the model's defaults.
                                            SyncSMSModel smsSyncModel = smsModelList.FirstOrDefault(t => t.datetime == firstModel.datetime);
                                            if (smsSyncModel == null)
                                            {
                                                smsSyncModel = new SyncSMSModel();
                                            }
                                            DeviceUseInfo entity = new DeviceUseInfo()
                                            {
                                                PCName = Global.PCName,
                                                PCCode = Global.PCCode,
                                                IP = Global.PublicNetworkIP,
                                                DeviceName = deviceName,
                                                DeviceType = productInfo.model_name,
                                                HardwareVersion = productInfo.hw_version,
                                                SoftwareVersion = productInfo.sw_version,
                                                Datetime = firstModel.datetime,
                                                OutCallConnectCount = group.Count(t => t.type == "0"),
                                                OutCallUnConnectCount = group.Count(t => t.type == "1"),
                                                InCallConnectCount = group.Count(t => t.type == "2"),
                                                InCallUnConnectCount = group.Count(t => t.type == "3"),
                                                SMSSendSuccessCount = smsSyncModel.SuccessCount,
                                                SMSSendFailCount = smsSyncModel.FailCount
                                            };

                                            App.entityCommon.Insert<DeviceUseInfo>(entity, "", false);
                                        }

                                        break;
                                    }
                                    catch
                                    {
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
        }

        public static void ChangeLanguage(LanguageType type)
        {
            try
            {
                List<ResourceDictionary> dictList = Application.Current.Resources.MergedDictionaries.ToList();
                string requestedCulture = string.Empty;
                switch (type)
                {
                    case LanguageType.CN:
                        requestedCulture = @"Resources\zh-cn.xaml";
                        break;
                    case LanguageType.EN:
                        requestedCulture = @"Resources\en-us.xaml";
                        break;
                    default:
                        break;
                }
                // The dictionary is found by a substring of its Source path.
                ResourceDictionary resourceDictionary = dictList.FirstOrDefault(t => t.Source.OriginalString.Contains(requestedCulture));
                // Removing and re-adding moves the dictionary to the end of MergedDictionaries.
                // WPF searches merged dictionaries from last to first, so its keys override the
                // other language's.
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
        }

        public static string GetStringByName(string name)
        {
            try
            {
                // A missing key returns an empty string instead of throwing. A found value is
                // converted with ToString.
                if (Application.Current.Resources[name] == null)
                {
                    return "";
                }

                return Application.Current.Resources[name].ToString();
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
                return "";
            }
        }

        public static void LoadMenu(MainWindow main = null, MainViewModel mainModel = null, int index = 0)
        {
            try
            {
                // Invoke runs the rebuild synchronously on the UI thread, so this can be called
                // from background threads.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (main == null && mainModel == null)
                    {
                        return;
                    }

                    MainViewModel model = null;
                    // When both are given, the window's view model wins over mainModel.
                    if (main != null)
                    {
                        model = main.mainModel;
                    }
                    else
                    {
                        model = mainModel;
                    }

                    // Items and views are rebuilt from the current Global.Language and
                    // Global.DeviceInfo, so this is re-run after either changes.
                    model.NevigateItems = GetNevigateItemList(Global.Language, Global.DeviceInfo);
                    model._ViewContianer = GetViewContianer(Global.Language, Global.DeviceInfo);

                    // An index past the end resets to the first item. For example, 3 items with
                    // index 5 select item 0.
                    if (model.NevigateItems.Count <= index)
                    {
                        index = 0;
                    }
                    // An empty list leaves the current selection unchanged.
                    if (model.NevigateItems.Count > 0)
                    {
                        model.CurrentSelectNevigateItem = model.NevigateItems[index];
                    }
                });
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
            }
        }
    }
}
