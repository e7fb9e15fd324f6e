/*
 * Polls the connected phone-box hardware on a timer and publishes signal strength, SIM card ID and
 * carrier labels into shared static fields. It also loads the blacklist and the area-name lookup
 * in background tasks. OnTimerTick is the entry point: it runs on a pool task under UpdateSignLock
 * and branches three ways. With MC41Connected it takes the four-channel path in MC41OnTimerTick.
 * With a single device it polls over a web service for MT7688 and through SDK calls otherwise.
 * With nothing connected it resets the values. Every SDK query call runs inside
 * RealTimeState.SDKLock, and native pointers that are read are copied into a struct or string
 * before SmartPhoneBoxSDK.Free is called on them.
 */
using ZENVIVEL.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// Polls up to four devices, one per channel 0 to 3, and for each one reads signal level,
        /// module info and, once per device, the carrier name. The results go into the MC1 to MC4
        /// static fields.
        /// </summary>
        private static void MC41OnTimerTick()
        {
            try
            {
                if (MC41Connected)
                {
                    // Only channel 0 excludes AS04 devices; channels 1 to 3 take the first device
                    // of any type. FirstOrDefault yields null for an empty channel, and null
                    // entries stay in the list so that list index i still equals the channel
                    // number used by the switch below.
                    DeviceInfo de1 = DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                    DeviceInfo de2 = DeviceList.FirstOrDefault(t => t.Channels == 1);
                    DeviceInfo de3 = DeviceList.FirstOrDefault(t => t.Channels == 2);
                    DeviceInfo de4 = DeviceList.FirstOrDefault(t => t.Channels == 3);
                    List<DeviceInfo> deviceInfos = new List<DeviceInfo> { de1, de2, de3, de4 };
                    for (int i = 0; i < deviceInfos.Count; i++)
                    {

                        // Per-channel defaults: if the signal call fails, MobileSignal and result
                        // stay 0, so that channel reports "0" this tick.
                        IntPtr ptr1 = IntPtr.Zero;
                        bool res = false;
                        DeviceInfo tu = deviceInfos[i];
                        int MobileSignal = 0;
                        byte result = 0;
                        //读取信号强度
                        if (tu != null)
                        {
                            // The shared SDK lock keeps this native call from interleaving with
                            // other SDK calls made elsewhere in the program.
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog(string.Format("Send GetSignalLevel_Multi({0},IntPtr)", tu?.deviceName));
                                res = SmartPhoneBoxSDK.GetSignalLevel_Multi(tu?.deviceName, ref ptr1);
                                CommonExcute.WriteLog(string.Format("Return GetSignalLevel_Multi " + res));
                            }
                            if (res)
                            {
                                // The struct is copied out of native memory before Free is called;
                                // ptr1 must not be read after Free.
                                Signallevel signallevel1 = (Signallevel)Marshal.PtrToStructure(ptr1, typeof(Signallevel));
                                SmartPhoneBoxSDK.Free(ptr1);
                                List<byte> lt = signallevel1.level.ToList();
                                CommonExcute.WriteLog(string.Format("[{0}] GetSignalLevel_Multi [{1}]", tu?.deviceName, CommonExcute.ObjectToString(lt)));
                                // Only the first byte of the level array is used on this path.
                                result = signallevel1.level[0];
                                // Raw values 1 to 31 are scaled to a percentage with integer
                                // division: 31 gives 100, 15 gives 1500/31 = 48. A value of 0, or
                                // any byte above 31 such as 99, gives 0.
                                if (result > 0 && result <= 31)
                                {
                                    MobileSignal = result * 100 / 31;
                                }
                                else
                                {
                                    MobileSignal = 0;
                                }
                            }
                            IntPtr ptrMain = IntPtr.Zero;
                            bool res2 = false;
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog(string.Format("Send GetMainModuleInfo_Multi({0},IntPtr)", tu?.deviceName));
                                res2 = SmartPhoneBoxSDK.GetMainModuleInfo_Multi(tu?.deviceName, ref ptrMain);
                                CommonExcute.WriteLog("Return GetMainModuleInfo_Multi " + res2);
                            }
                            // tu.CCID is only overwritten when the call succeeds, so a failed call
                            // leaves the CCID from an earlier tick in place.
                            MobileModuleInfo mobileInfo = new MobileModuleInfo();
                            if (res2)
                            {
                                mobileInfo = (MobileModuleInfo)Marshal.PtrToStructure(ptrMain, typeof(MobileModuleInfo));
                                SmartPhoneBoxSDK.Free(ptrMain);
                                CommonExcute.WriteLog(string.Format("[{0}] GetMainModuleInfo_Multi [{1}]", tu?.deviceName, CommonExcute.ObjectToString(mobileInfo)));

                                tu.CCID = mobileInfo.sim_ccid;
                            }

                            // The carrier lookup needs a non-blank CCID and runs only while
                            // SIMServerName is blank. After it succeeds once for a device, later
                            // ticks skip this block and reuse the stored name.
                            if (!string.IsNullOrWhiteSpace(tu?.CCID) && string.IsNullOrWhiteSpace(tu.SIMServerName))
                            {
                                IntPtr simserviceptr = IntPtr.Zero;
                                bool res3 = false;
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(string.Format("Send GetSIMService_Multi({0},IntPtr)", tu?.deviceName));
                                    res3 = SmartPhoneBoxSDK.GetSIMService_Multi(tu?.deviceName, ref simserviceptr);
                                    CommonExcute.WriteLog(string.Format("Return GetSIMService_Multi " + res3));
                                }
                                if (res3)
                                {
                                    SIMService_t simService = (SIMService_t)Marshal.PtrToStructure(simserviceptr, typeof(SIMService_t));
                                    SmartPhoneBoxSDK.Free(simserviceptr);
                                    CommonExcute.WriteLog(string.Format("[{0}] GetSIMService_Multi [{1}]", tu?.deviceName, CommonExcute.ObjectToString(simService)));
                                    // The provider string is lowercased and all spaces are removed
                                    // before matching, so "Ab Cd" is matched as "abcd". Matches
                                    // map to localized label keys; an unmatched provider is stored
                                    // as the raw string.
                                    switch (simService.service_provider.ToLower().Replace(" ", ""))
                                    {
                                        case "chinamobile":
                                        case "cmcc":
                                            tu.SIMServerName = CommonExcute.GetStringByName("zhongguoyidong"); break;
                                        case "chn-ct-lte":
                                        case "chn-ct":
                                        case "4,6,":
                                            tu.SIMServerName = CommonExcute.GetStringByName("zhonguodianxin"); break;
                                        case "chn-unicom":
                                            tu.SIMServerName = CommonExcute.GetStringByName("zhongguoliantong"); break;
                                        default: tu.SIMServerName = simService.service_provider; break;
                                    }
                                    //获取当前程序SIM卡服务类型
                                    tu.SIMService = simService.service_provider.ToLower().Trim();
                                    //通信数据显示界面的信号类型
                                    tu.SIMServiceName = SIMServiceName;
                                }
                            }
                            // Because list positions equal channels, i selects which MC-n fields
                            // get the percentage string, the carrier label and the raw signal
                            // byte.
                            switch (i)
                            {
                                case 0:
                                    MC1SIMSign = MobileSignal.ToString();
                                    MC1SIMServer = tu.SIMServerName;
                                    mc1simbytesign = result;
                                    break;
                                case 1:
                                    MC2SIMSign = MobileSignal.ToString();
                                    MC2SIMServer = tu.SIMServerName;
                                    mc2simbytesign = result;
                                    break;
                                case 2:
                                    MC3SIMSign = MobileSignal.ToString();
                                    MC3SIMServer = tu.SIMServerName;
                                    mc3simbytesign = result;
                                    break;
                                case 3:
                                    MC4SIMSign = MobileSignal.ToString();
                                    MC4SIMServer = tu.SIMServerName;
                                    mc4simbytesign = result;
                                    break;
                            }
                            // Runs after each non-null channel, so it can be called up to four
                            // times in one tick.
                            UpdateMC41State();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the remaining channels for this tick; the next tick starts
                // again from channel 0.
                CommonExcute.WriteException(ex);
            }

        }

        /// <summary>
        /// Timer event handler that returns at once. The polling runs on a pool task, and
        /// UpdateSignLock makes overlapping ticks wait and run one at a time instead of polling the
        /// device concurrently.
        /// </summary>
        public static void OnTimerTick(object sender, EventArgs e)
        {
            // Each tick queues a new task, so if a poll takes longer than the timer interval,
            // waiting tasks accumulate on the lock.
            Task.Factory.StartNew(() =>
            {
                lock (UpdateSignLock)
                {
                    try
                    {
                        // The MC41 path takes precedence; the single-device path below runs only
                        // when MC41 is not connected.
                        if (MC41Connected)
                        {
                            MC41OnTimerTick();
                        }
                        else if (IsDeviceConnected)
                        {
                            // No polling while a manual or automatic update is in progress; the
                            // stored values are left unchanged.
                            if (!IsUpdateing && !IsAutoUpdateing)
                            {
                                if (CommonExcute.IsMainDevice(DeviceInfo))
                                {
                                    // MT7688 devices are polled even when busy; every other type
                                    // is polled only when not busy.
                                    if (DeviceInfo.deviceType == DeviceType.MT7688 || !DeviceInfo.IsBusy)//修复WIFI模式下数据拉不下来的问题
                                    {
                                        // AS03, AS04 and CB08 devices are not polled on this path.
                                        if (DeviceInfo?.deviceType != DeviceType.AS03 && DeviceInfo.deviceType != DeviceType.AS04 && DeviceInfo.deviceType != DeviceType.CB08)
                                        {
                                            // The return ends the whole task lambda for this tick
                                            // and releases UpdateSignLock.
                                            if (DeviceInfo.deviceWorkState != DeivceWorkState.IDLE)
                                            {
                                                return;
                                            }
                                            if (DeviceInfo.deviceType == DeviceType.MT7688)
                                            {
                                                //获取信号
                                                SignalLevelState signalLevel = WsCommonExcute.Ws_GetSign();
                                                // Convert.ToByte throws on a non-numeric value or
                                                // one above 255; the outer catch logs it and the
                                                // tick ends.
                                                if (!string.IsNullOrWhiteSpace(signalLevel?.level))
                                                {
                                                    Sim1GignalValue = Convert.ToByte(signalLevel.level);
                                                }

                                                //获取CCID
                                                CCIDState ccidState = WsCommonExcute.Ws_GetCCID();
                                                //当前设备CCID
                                                DeviceInfo.CCID = ccidState?.ccid;
                                                //获取当前程序SIM卡服务类型
                                                //记录服务商名称
                                                if (ccidState != null)
                                                {
                                                    // A null service makes the switch value null, which
                                                    // falls to default and sets SIMServiceName to null.
                                                    switch (ccidState.service?.ToLower().Replace(" ", ""))
                                                    {
                                                        case "chinamobile":
                                                        case "cmcc":
                                                            SIMServiceName = CommonExcute.GetStringByName("zhongguoyidong"); break;
                                                        case "chn-telecom":
                                                        case "4,6,":
                                                        case "chn-ct-lte":
                                                        case "chn-ct":
                                                            SIMServiceName = CommonExcute.GetStringByName("zhonguodianxin"); break;
                                                        case "chn-unicom":
                                                            SIMServiceName = CommonExcute.GetStringByName("zhongguoliantong"); break;
                                                        default: SIMServiceName = ccidState.service; break;
                                                    }
                                                    // The act code appends a network suffix: "7" gives "
                                                    // 4G"; "100", "0", "2" or "3" give " 2G"; "4", "5"
                                                    // or "6" give " 3G"; any other code adds nothing.
                                                    // Example: label "X" with act "5" becomes "X 3G".
                                                    if (ccidState.act == "7")
                                                    {
                                                        SIMServiceName = $"{SIMServiceName} 4G"; //默认为4G
                                                    }
                                                    else if (ccidState.act == "100" || ccidState.act == "0" || ccidState.act == "2" || ccidState.act == "3")
                                                    {
                                                        SIMServiceName = $"{SIMServiceName} 2G"; //默认为2G
                                                    }
                                                    else if (ccidState.act == "4" || ccidState.act == "5" || ccidState.act == "6")
                                                    {
                                                        SIMServiceName = $"{SIMServiceName} 3G"; //默认为3G
                                                    }
                                                    //获取当前程序SIM卡服务类型
                                                    DeviceInfo.SIMService = ccidState.service?.ToLower().Trim();
                                                    //通信数据显示界面的信号类型
                                                    DeviceInfo.SIMServiceName = SIMServiceName;
                                                }
                                            }
                                            else
                                            {
                                                // SDK path for non-MT7688 main devices. Unlike the
                                                // MC41 path, the carrier query here repeats on every
                                                // tick.
                                                IntPtr ptr = IntPtr.Zero;
                                                bool res = false;
                                                // A blank device name skips all queries, leaving the
                                                // values from the previous tick in place.
                                                if (!string.IsNullOrWhiteSpace(DeviceInfo?.deviceName))
                                                {
                                                    lock (RealTimeState.SDKLock)
                                                    {
                                                        CommonExcute.WriteLog(string.Format("Send GetSignalLevel_Multi({0},IntPtr)", DeviceInfo?.deviceName));
                                                        res = SmartPhoneBoxSDK.GetSignalLevel_Multi(DeviceInfo?.deviceName, ref ptr);
                                                        CommonExcute.WriteLog(string.Format("Return GetSignalLevel_Multi " + res));
                                                    }
                                                    if (res)
                                                    {
                                                        Signallevel signallevel1 = (Signallevel)Marshal.PtrToStructure(ptr, typeof(Signallevel));
                                                        SmartPhoneBoxSDK.Free(ptr);
                                                        List<byte> lt = signallevel1.level.ToList();
                                                        CommonExcute.WriteLog(string.Format("[{0}] GetSignalLevel_Multi [{1}]", DeviceInfo?.deviceName, CommonExcute.ObjectToString(lt)));
                                                        // Two bytes are read here: level[0] for SIM 1 and
                                                        // level[1] for SIM 2. On failure only the SIM 1
                                                        // value is reset.
                                                        Sim1GignalValue = signallevel1.level[0];
                                                        Sim2GignalValue = signallevel1.level[1];
                                                    }
                                                    else
                                                    {
                                                        Sim1GignalValue = 0;
                                                    }
                                                    IntPtr ptrMain = IntPtr.Zero;
                                                    bool res2 = false;
                                                    lock (RealTimeState.SDKLock)
                                                    {
                                                        CommonExcute.WriteLog(string.Format("Send GetMainModuleInfo_Multi({0},IntPtr)", DeviceInfo?.deviceName));
                                                        res2 = SmartPhoneBoxSDK.GetMainModuleInfo_Multi(DeviceInfo?.deviceName, ref ptrMain);
                                                        CommonExcute.WriteLog("Return GetMainModuleInfo_Multi " + res2);
                                                    }
                                                    MobileModuleInfo mobileInfo = new MobileModuleInfo();
                                                    if (res2)
                                                    {
                                                        mobileInfo = (MobileModuleInfo)Marshal.PtrToStructure(ptrMain, typeof(MobileModuleInfo));
                                                        SmartPhoneBoxSDK.Free(ptrMain);
                                                        CommonExcute.WriteLog(string.Format("[{0}] GetMainModuleInfo_Multi [{1}]", DeviceInfo?.deviceName, CommonExcute.ObjectToString(mobileInfo)));
                                                        // The CCID is copied both onto the device and into
                                                        // the global CCID field.
                                                        DeviceInfo.CCID = mobileInfo.sim_ccid;
                                                        CCID = DeviceInfo.CCID;
                                                    }

                                                    // The carrier is looked up only when a CCID is
                                                    // known; otherwise the carrier fields are cleared in
                                                    // the else branch below.
                                                    if (!string.IsNullOrWhiteSpace(DeviceInfo?.CCID))
                                                    {
                                                        string IMEI;
                                                        lock (RealTimeState.SDKLock)
                                                        {
                                                            CommonExcute.WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},at+cops?)", DeviceInfo?.deviceName));
                                                            // Sends the AT query and copies the reply into a
                                                            // managed string, then frees the pointer, all inside
                                                            // the SDK lock.
                                                            IntPtr IMEIptr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(DeviceInfo?.deviceName, "at+cops?");
                                                            IMEI = Marshal.PtrToStringAnsi(IMEIptr);
                                                            SmartPhoneBoxSDK.Free(IMEIptr);
                                                            CommonExcute.WriteLog(string.Format("Return ExcuteAtCommand_Multi [{0}]", IMEI));
                                                        }
                                                        // The reply must be non-blank and contain "cops" in
                                                        // any letter case, or the carrier fields are left as
                                                        // they were.
                                                        if (!string.IsNullOrWhiteSpace(IMEI) && IMEI.ToLower().Contains("cops"))
                                                        {
                                                            SIMService_t simService = new SIMService_t();
                                                            // Extracts the text between the last two quote
                                                            // marks. Trace: a reply of +COPS: 0,0,"ABC",7 is cut
                                                            // at the last quote to give +COPS: 0,0,"ABC, then
                                                            // cut after the new last quote to give ABC. If there
                                                            // is only one quote mark, the second search returns
                                                            // -1 and the result is everything before that quote.
                                                            int providerIndex = IMEI.LastIndexOf("\"");
                                                            if (providerIndex != -1)
                                                            {
                                                                IMEI = IMEI.Substring(0, providerIndex);
                                                                providerIndex = IMEI.LastIndexOf("\"");
                                                                IMEI = IMEI.Substring(providerIndex + 1, IMEI.Length - providerIndex - 1);
                                                                simService.service_provider = IMEI;
                                                            }else
                                                            {
                                                                // With no quote mark the provider is empty, which
                                                                // falls to the default case and triggers the
                                                                // fallback lookup.
                                                                simService.service_provider = "";
                                                            }
                                                            //获取SIM卡服务商成功
                                                            bool isUseNew = false;
                                                            // Known providers set the label directly; any other
                                                            // value, including an empty one, sets isUseNew so a
                                                            // second source is consulted.
                                                            switch (simService.service_provider.ToLower().Replace(" ", ""))
                                                            {
                                                                case "chinamobile":
                                                                case "cmcc":
                                                                    SIMServiceName = CommonExcute.GetStringByName("zhongguoyidong"); break;
                                                                case "chn-telecom":
                                                                case "4,6,":
                                                                case "chn-ct-lte":
                                                                case "chn-ct":
                                                                    SIMServiceName = CommonExcute.GetStringByName("zhonguodianxin"); break;
                                                                case "chn-unicom":
                                                                    SIMServiceName = CommonExcute.GetStringByName("zhongguoliantong"); break;
                                                                default: isUseNew = true; break;
                                                            }
                                                            if (isUseNew)
                                                            {
                                                                // If the fallback returns blank, SIMServiceName
                                                                // keeps whatever value it had from earlier ticks.
                                                                string newSimservice = CommonExcute.GetNewSIMService(DeviceInfo);
                                                                if (!string.IsNullOrWhiteSpace(newSimservice))
                                                                {
                                                                    // This match lowercases but does not strip spaces.
                                                                    // Its default case stores the provider text parsed
                                                                    // from the AT reply, not newSimservice.
                                                                    switch (newSimservice.ToLower())
                                                                    {
                                                                        case "chinamobile":
                                                                        case "cmcc":
                                                                            SIMServiceName = CommonExcute.GetStringByName("zhongguoyidong"); break;
                                                                        case "chn-telecom":
                                                                        case "4,6,":
                                                                        case "chn-ct-lte":
                                                                        case "chn-ct":
                                                                            SIMServiceName = CommonExcute.GetStringByName("zhonguodianxin"); break;
                                                                        case "chn-unicom":
                                                                            SIMServiceName = CommonExcute.GetStringByName("zhongguoliantong"); break;
                                                                        default: SIMServiceName = simService.service_provider; break;
                                                                    }
                                                                }
                                                            }

                                                            //获取当前程序SIM卡服务类型
                                                            DeviceInfo.SIMService = simService.service_provider.ToLower().Trim();
                                                            //通信数据显示界面的信号类型
                                                            DeviceInfo.SIMServiceName = SIMServiceName;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Without a CCID, the device and global carrier
                                                        // fields are all cleared, so the display shows no
                                                        // carrier.
                                                        DeviceInfo.SIMService = string.Empty;
                                                        DeviceInfo.SIMServiceName = string.Empty;
                                                        SIMServiceName = string.Empty;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Not connected: the carrier name is cleared and both SIM signal
                            // values are set to 255.
                            SIMServiceName = string.Empty;
                            Sim1GignalValue = 255;
                            Sim2GignalValue = 255;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the exception; the lock is released and the next tick polls again.
                        CommonExcute.WriteException(ex, null);
                    }
                }
            });
        }

        /// <summary>
        /// Looks up the city name for the configured area code in a background task and stores it
        /// in AeraContent. The lookup runs only when the auto-add-zero option is on and an area
        /// code is set; otherwise AeraContent is not touched.
        /// </summary>
        private static void InitZoneAera()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    //勾选：影响外呼判断是否含有“0”的开关
                    //输入：0的下级城市代码
                    if (ConfigInfo.DialAutoAddZeroEnable == true && !string.IsNullOrWhiteSpace(ConfigInfo.DialAutoAddZeroAera))
                    {
                        // Single quotes in the configured code are doubled so that the value stays
                        // inside the SQL string literal.
                        string aeraSql = string.Format("select * from city where careanum = '{0}'", ConfigInfo.DialAutoAddZeroAera.Replace("'", "''"));
                        DataTable zoneAera = ZoneAeraSQLite.GetDataTableBySql(aeraSql);
                        //数据库中含有“0”的城市列表，用于影响外呼时进行判断是否含有“0”，如果没有就进行补充
                        if (zoneAera.Rows.Count > 0)
                        {
                            // When several rows match, only the first row's cname is used; no
                            // match stores an empty string.
                            AeraContent = zoneAera.Rows[0]["cname"].ToString();
                        }
                        else
                        {
                            AeraContent = string.Empty;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed query leaves AeraContent with its previous value.
                    CommonExcute.WriteException(ex);
                }

            });
        }

        /// <summary>
        /// Returns the current list reference, which stays null until InitHmdManage has completed
        /// at least once.
        /// </summary>
        public static List<HmdManageModel> AllHmdManageList
        {
            get { return allHmdManageList; }
        }

        /// <summary>
        /// 号码是否在黑名单：呼入查类型"0"，呼出查其它类型
        /// </summary>
        public static bool IsHmdNumber(string number, bool isCallIn)
        {
            // A null list yields false through the == true comparison, and numbers must match
            // exactly. Example: an entry with Type "1" matches when isCallIn is false ((false) ==
            // false) but not when it is true.
            return AllHmdManageList?.Any(t => t.PhoneNumber == number && (t.Type == "0") == isCallIn) == true;
        }

        /// <summary>
        /// 加载黑名单
        /// </summary>
        public static void InitHmdManage()
        {
            // Runs in the background, so IsHmdNumber sees the previous list, or null, until the
            // load finishes.
            Task.Factory.StartNew(() =>
            {
                try
                {

                    // Rows are collected into a separate list and published with a single
                    // reference assignment, so readers never see a half-filled list.
                    List<HmdManageModel> allHmdManageListTemp = new List<HmdManageModel>();
                    string sql = string.Format("select * from hmdmanage ");
                    // ProgramType Local reads the local SQLite file. Any other value reads through
                    // LanDBCommon.
                    DataTable dt = (ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : LanDBCommon.GetDataTable(sql));
                    foreach (DataRow row in dt.Rows)
                    {
                        HmdManageModel model = new HmdManageModel();
                        model.ID = row["id"].ToString();
                        model.PhoneNumber = row["phonenumber"].ToString();
                        model.Type = row["type"].ToString();
                        // Type "0" gets the "huru" label; every other value gets "huchu", matching
                        // how IsHmdNumber splits incoming from outgoing.
                        model.TypeContent = model.Type == "0" ? CommonExcute.GetStringByName("huru") : CommonExcute.GetStringByName("huchu");
                        allHmdManageListTemp.Add(model);
                    }
                    // If the query or a row read throws, this assignment is skipped and the
                    // previously loaded list stays in use.
                    allHmdManageList = allHmdManageListTemp;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
    }
}
