/*
 * Static helpers shared by the device-management app: they assign task IDs and audio PIDs to
 * devices from shared Global state, rename USB audio entries through the Windows registry, keep
 * per-device daily SMS counters, compute call statistics, resolve phone-number zones and send HTTP
 * POST requests. Data comes from Global (DeviceList, PeripheralStateInfo, CallLogDetailList), from
 * local SQLite through SQLiteCommon, from MySQL through App.entityCommon, and from HTTP endpoints.
 * The MySQL check-then-insert steps in UpdateDeviceIMEIInfo and UpdateDeviceActivationInfo hold
 * RealTimeState.AppEntityLock, so two threads using that lock cannot both insert the same row.
 * Most methods catch their own exceptions, log them through WriteException and return a default
 * such as an empty string, 0, false or "-1" instead of throwing. SQL text is built by string
 * formatting, with values passed through EscapeSqlText for SQLite and EscapeMySqlText for MySQL.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        /// <summary>
        /// 根据设备信息获取任务ID
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <returns></returns>
        public static string GetTaskIDByDeviceInfo(DeviceInfo excuteDeviceInfo)
        {
            // An empty result means the peripheral path is active but no task slot has room; "-1"
            // means the peripheral path is off.
            string taskID = string.Empty;
            try
            {

                // Task slots are considered only when both Global.IsASConnected and asisenable are
                // true; otherwise the device gets "-1".
                if (Global.IsASConnected && Global.PeripheralStateInfo.asisenable)
                {
                    // taskList holds the non-blank slots in the order taskone, tasktwo, taskthree,
                    // so a blank slot never appears in it.
                    List<string> taskList = new List<string>();
                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.taskone))
                    {
                        taskList.Add(Global.PeripheralStateInfo.taskone);
                    }
                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.tasktwo))
                    {
                        taskList.Add(Global.PeripheralStateInfo.tasktwo);
                    }
                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.taskthree))
                    {
                        taskList.Add(Global.PeripheralStateInfo.taskthree);
                    }


                    // A slot is chosen when fewer devices carry its ID than the number of times
                    // that ID appears in taskList. Example: taskone "A", tasktwo "B", one device
                    // already has "A": 1 < 1 fails, so "B" is tested, and with no device on "B" (0
                    // < 1) it is chosen. A blank slot counts 0 in taskList and is never chosen;
                    // two slots with the same ID let two devices take it.
                    if (Global.DeviceList.Count(t => t.TaskID == Global.PeripheralStateInfo.taskone) < taskList.Count(t => t == Global.PeripheralStateInfo.taskone))
                    {
                        taskID = Global.PeripheralStateInfo.taskone;
                    }
                    else if (Global.DeviceList.Count(t => t.TaskID == Global.PeripheralStateInfo.tasktwo) < taskList.Count(t => t == Global.PeripheralStateInfo.tasktwo))
                    {
                        taskID = Global.PeripheralStateInfo.tasktwo;
                    }
                    else if (Global.DeviceList.Count(t => t.TaskID == Global.PeripheralStateInfo.taskthree) < taskList.Count(t => t == Global.PeripheralStateInfo.taskthree))
                    {
                        taskID = Global.PeripheralStateInfo.taskthree;
                    }
                }
                else
                {
                    // Sentinel used when the peripheral is not connected or not enabled.
                    taskID = "-1";
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            // The device's TaskID is overwritten even when the result is empty or an exception
            // occurred, so a failed lookup leaves it empty.
            excuteDeviceInfo.TaskID = taskID;
            return taskID;
        }
        /// <summary>
        /// 根据格式化时间获取秒数
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int GetSecondByFormatTime(string time)
        {
            // Parses text in the shape produced by GetTimeBySeconds back into seconds, using the
            // single-character unit markers returned by GetStringByName for "shi", "fen" and
            // "miao".
            int secods = 0;
            try
            {
                // GetTimeBySeconds puts a space after each unit; without removing spaces,
                // Convert.ToInt32 would see the wrong number text.
                time = time.Replace(" ", "");
                // Convert.ToChar needs each marker to be exactly one character; if it is not, or a
                // number part is not an integer, the exception is logged and the seconds summed so
                // far are returned.
                string[] timeList = time.Split(Convert.ToChar(GetStringByName("shi")));
                // Each unit is optional: without its marker Split gives one element and the unit
                // is skipped, otherwise the text after the marker is carried on. Example with
                // markers H, M, S: "1H2M3S" gives 3600, then "2M3S" adds 120, then "3S" adds 3,
                // for 3723.
                if (timeList.Count() > 1)
                {
                    secods += Convert.ToInt32(timeList[0]) * 3600;
                    time = timeList[1];
                }
                timeList = time.Split(Convert.ToChar(GetStringByName("fen")));
                if (timeList.Count() > 1)
                {
                    secods += Convert.ToInt32(timeList[0]) * 60;
                    time = timeList[1];
                }
                timeList = time.Split(Convert.ToChar(GetStringByName("miao")));
                if (timeList.Count() > 1)
                {
                    secods += Convert.ToInt32(timeList[0]);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return secods;
        }
        /// <summary>
        /// 设置通道名字根据PID
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool SetAudioNameByPID(string pid, string name)
        {
            // Writes FriendlyName on the first instance subkey of the matching USB enumeration
            // entry; true is returned only after the value is written.
            bool result = false;
            try
            {
                // Opens the HKLM USB enumeration key for writing; if it cannot be opened or
                // written, the exception is caught and false is returned.
                RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB", true);

                List<string> rootChildList = new List<string>();
                // Subkey names are read once here and filtered to those containing both VID_0C76
                // and MI_00.
                rootChildList = root.GetSubKeyNames().Where(t => t.Contains("VID_0C76") && t.Contains("MI_00")).ToList();

                string key = string.Empty;
                // Makes up to five attempts, one second apart, to find a name in rootChildList
                // containing "PID_" plus the given pid.
                for (int i = 0; i < 5; i++)
                {
                    key = rootChildList.FirstOrDefault(t => t.Contains(string.Format("PID_{0}", pid)));
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (!string.IsNullOrWhiteSpace(key))
                {
                    // Walks from the device key to its first child instance, opened writable; a
                    // device key with no children makes the index throw, which ends in false.
                    root = root.OpenSubKey(key);
                    key = root.GetSubKeyNames()[0];
                    root = root.OpenSubKey(key, true);
                    root.SetValue("FriendlyName", name);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }
        /// <summary>
        /// 根据PID获取通道名字
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetAudioNameByPID(string pid)
        {
            // Reads FriendlyName along the same registry path that SetAudioNameByPID writes.
            bool result = false;
            string name = string.Empty;
            try
            {
                RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB", true);

                string key = string.Empty;
                for (int i = 0; i < 10; i++)
                {
                    // Unlike SetAudioNameByPID, the subkey names are read again on each of up to
                    // ten attempts, one second apart.
                    key = root.GetSubKeyNames().Where(t => t.Contains("VID_0C76") && t.Contains("MI_00")).ToList().FirstOrDefault(t => t.Contains(string.Format("PID_{0}", pid)));
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (!string.IsNullOrWhiteSpace(key))
                {
                    root = root.OpenSubKey(key);
                    key = root.GetSubKeyNames()[0];
                    root = root.OpenSubKey(key, true);
                    // A missing FriendlyName value gives null here rather than an exception.
                    name = root.GetValue("FriendlyName")?.ToString();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            // result is true only when the device key was found, so callers get an empty string
            // for "not found" and "xxxx" for "found but unnamed".
            if (result)
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = "xxxx";
                }
            }
            return name;
        }

        /// <summary>
        /// 获取音频的PID
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public static string GetAudioPID(string deviceName)
        {
            // Builds a PID from the last two characters of deviceName plus an entry of SystemPID,
            // taking the first combination that no device in Global.DeviceList already uses,
            // compared case-insensitively.
            string result = "";
            try
            {
                // The lock covers the whole choose loop, so callers sharing GetAudioPIDLock do not
                // interleave their checks against DeviceList.
                lock (GetAudioPIDLock)
                {
                    int i = 0;
                    // A deviceName shorter than two characters makes Substring throw; the
                    // exception is logged and an empty string is returned.
                    result = deviceName.Substring(deviceName.Length - 2, 2);
                    // A tail that StringIsNumber rejects is replaced by "22".
                    bool isNumber = StringIsNumber(result);
                    if (!isNumber)
                    {
                        result = "22";
                    }

                    string newPid = string.Empty;
                    while (true)
                    {
                        // "00" is turned into "01" before any candidate is built.
                        if (result == "00")
                        {
                            result = "01";
                        }
                        // i moves through SystemPID one entry per taken candidate. Example: for
                        // "Phone07", "07" plus SystemPID[0] is tried first, then "07" plus
                        // SystemPID[1]. If every entry is taken, indexing past the end throws and
                        // the bare two-digit prefix is returned.
                        newPid = result + SystemPID[i];
                        if (!Global.DeviceList.Any(t => t.AudioPID?.ToLower() == newPid.ToLower()))
                        {
                            break;
                        }
                        i++;
                    }
                    result = newPid;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result.ToString();
        }
        /// <summary>
        /// 更新设备IMEI信息
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="IMEI"></param>
        public static void UpdateDeviceIMEIInfo(string deviceName, string IMEI)
        {
            // Adds a (deviceName, IMEI) row to the MySQL table deviceimeiinfo only when that exact
            // pair is not already stored; a blank IMEI does nothing.
            try
            {
                if (!string.IsNullOrWhiteSpace(IMEI))
                {
                    string sql = string.Format("select * from deviceimeiinfo where devicename = '{0}' and IMEI = '{1}' ", EscapeMySqlText(deviceName), EscapeMySqlText(IMEI));
                    // Holding AppEntityLock across the lookup and the insert stops another thread
                    // using the same lock from inserting the same pair in between.
                    lock (RealTimeState.AppEntityLock)
                    {
                        // Up to three attempts: any failure in the query or insert waits one
                        // second and tries again, while finding or inserting the row ends the
                        // loop. After three failures it stops without logging, and the sleeps
                        // happen while the lock is held.
                        for (int i = 0; i < 3; i++)
                        {
                            try
                            {
                                if (App.entityCommon.GetListBySQL<SmartPhoneBoxApp.Common.MySqlModel.DeviceImeiInfo>(sql).Count == 0)
                                {
                                    SmartPhoneBoxApp.Common.MySqlModel.DeviceImeiInfo deviceImeiInfo = new SmartPhoneBoxApp.Common.MySqlModel.DeviceImeiInfo();
                                    deviceImeiInfo.DeviceName = deviceName;
                                    deviceImeiInfo.IMEI = IMEI;
                                    App.entityCommon.Insert<SmartPhoneBoxApp.Common.MySqlModel.DeviceImeiInfo>(deviceImeiInfo, string.Empty, false);
                                }
                                break;
                            }
                            catch
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
        /// <summary>
        /// 插入发送成功短信数量
        /// </summary>
        /// <param name="deviceName"></param>
        public static void InsertSuccessSMSCount(string deviceName)
        {
            // Adds one to today's success counter for the device in the SQLite table smssendcount,
            // reading the current value first.
            try
            {
                int newValue = GetSMSSendSuccessCount(deviceName);
                // -1 from the getter means the read failed, so no update is made.
                if (newValue != -1)
                {
                    // The row key is the device plus today's date as yyyy-MM-dd, the same format
                    // the getter uses to find or create the row.
                    SQLiteCommon.ExecuteSql(string.Format("update smssendcount set successcount = '{0}' where devicename = '{1}' and datetime = '{2}'", newValue + 1, EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd")));
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
        /// <summary>
        /// 插入发送失败短信数量
        /// </summary>
        /// <param name="deviceName"></param>
        public static void InsertFailSMSCount(string deviceName)
        {
            // Same read-then-update scheme as InsertSuccessSMSCount, applied to the failcount
            // column.
            try
            {
                int newValue = GetSMSSendFailCount(deviceName);
                if (newValue != -1)
                {
                    SQLiteCommon.ExecuteSql(string.Format("update smssendcount set failcount = '{0}' where devicename = '{1}' and datetime = '{2}'", newValue + 1, EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd")));
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
        /// <summary>
        /// 获取发送成功信息数量
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        private static int GetSMSSendSuccessCount(string deviceName)
        {
            // Returns today's stored success count, 0 after creating a fresh row, or -1 when the
            // read fails.
            int count = 0;
            try
            {
                DataTable dt = SQLiteCommon.GetDataTableBySql(string.Format("select successcount from smssendcount where devicename = '{0}' and datetime = '{1}' ", EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd")));
                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row is read if more than one exists.
                    count = Convert.ToInt32(dt.Rows[0][0]);
                }
                else if (dt.Columns.Count > 0)
                {
                    // No row yet but a table with columns came back: a row with both counters at
                    // "0" is created so the following update has a row to change.
                    SQLiteCommon.ExecuteSql(string.Format("insert into smssendcount(devicename,datetime,successcount,failcount) values('{0}','{1}','{2}','{3}')", EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd"), "0", "0"));
                    count = 0;
                }
                else
                {
                    // A result with no columns at all is treated as a failed query.
                    count = -1;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                count = -1;
            }
            return count;
        }
        /// <summary>
        /// 获取发送失败信息数量
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        private static int GetSMSSendFailCount(string deviceName)
        {
            // Same scheme as GetSMSSendSuccessCount for the failcount column; whichever getter
            // runs first creates the shared row with both counters at 0.
            int count = 0;
            try
            {
                DataTable dt = SQLiteCommon.GetDataTableBySql(string.Format("select failcount from smssendcount where devicename = '{0}' and datetime = '{1}' ", EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd")));
                if (dt.Rows.Count > 0)
                {
                    count = Convert.ToInt32(dt.Rows[0][0]);
                }
                else if (dt.Columns.Count > 0)
                {
                    SQLiteCommon.ExecuteSql(string.Format("insert into smssendcount(devicename,datetime,successcount,failcount) values('{0}','{1}','{2}','{3}')", EscapeSqlText(deviceName), DateTime.Now.ToString("yyyy-MM-dd"), "0", "0"));
                    count = 0;
                }
                else
                {
                    count = -1;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                count = -1;
            }
            return count;
        }
        /// <summary>
        /// 更新设备激活信息
        /// </summary>
        /// <param name="deviceName"></param>
        public static void UpdateDeviceActivationInfo(string deviceName)
        {
            // Keeps one row per PCCode and PCName pair in the MySQL table deviceactivationinfo;
            // the first call for a PC stores deviceName, the public IP and the time, and later
            // calls change nothing.
            try
            {
                // Blocks the calling thread, checking once a second, until Global.PCCode and
                // Global.PCName are both non-blank; there is no timeout.
                while (true)
                {
                    if (!StringListIsNull(Global.PCCode, Global.PCName))
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }

                string sql = string.Format("select * from deviceactivationinfo where pccode = '{0}' and pcname = '{1}'", EscapeMySqlText(Global.PCCode), EscapeMySqlText(Global.PCName));
                SmartPhoneBoxApp.Common.MySqlModel.DeviceActivationInfo deviceActivationInfo = null;
                // The lock is held across the lookup and the insert, so two callers using it
                // cannot both add a row for the same PC.
                lock (RealTimeState.AppEntityLock)
                {
                    deviceActivationInfo = App.entityCommon.GetListBySQL<SmartPhoneBoxApp.Common.MySqlModel.DeviceActivationInfo>(sql).FirstOrDefault();
                    if (deviceActivationInfo == null)
                    {
                        deviceActivationInfo = new SmartPhoneBoxApp.Common.MySqlModel.DeviceActivationInfo();
                        deviceActivationInfo.PCCode = Global.PCCode;
                        deviceActivationInfo.PCName = Global.PCName;
                        deviceActivationInfo.DeviceName = deviceName;
                        deviceActivationInfo.IP = Global.PublicNetworkIP;
                        deviceActivationInfo.DateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        App.entityCommon.Insert<SmartPhoneBoxApp.Common.MySqlModel.DeviceActivationInfo>(deviceActivationInfo, string.Empty, false);
                    }
                }

            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 字符容器里是否有空字符
        /// </summary>
        /// <param name="stringList"></param>
        /// <returns></returns>
        public static bool StringListIsNull(params string[] stringList)
        {
            // True when any argument is null, empty or whitespace; no arguments give false, and a
            // null array makes foreach throw, which is logged and also gives false.
            bool result = false;
            try
            {
                foreach (var item in stringList)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    {
                        result = true;
                        break;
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
        /// 获取手机号码归属地
        /// </summary>
        /// <param name="number"></param>
        /// <param name="type">0：省 市 运营商 1：市</param>
        /// <returns></returns>
        public static string GetNumberZone(string number, int type = 0)
        {
            // Finds the zone of an 11-character number: first by its seven-character prefix in the
            // local table mm, otherwise, for numbers without '*', through an HTTP lookup that
            // yields only the carrier. Other lengths return an empty string.
            string result = string.Empty;
            try
            {
                // Whitespace is stripped before the length check, so a number written in
                // space-separated groups still counts as 11 characters.
                number = number.Replace(" ", "").Replace("\n", "").Replace("\t", "").Replace("\r", "");
                if (number.Count() == 11)
                {
                    string key = number.Substring(0, 7);
                    string sql = string.Format("select * from mm where mobilenumber  = '{0}'", EscapeSqlText(key));
                    DataTable dt = Global.PhoneZoneSQLite.GetDataTableBySql(sql);
                    if (dt.Rows.Count > 0)
                    {
                        // type 0 joins mobilearea and mobiletype with a space; type 1 returns the
                        // second space-separated word of mobilearea, or the whole value if it has
                        // one word; other types return empty. Example: mobilearea "P C" gives "C"
                        // for type 1.
                        if (type == 0)
                        {
                            result = string.Format("{0} {1}", dt.Rows[0]["mobilearea"].ToString(), dt.Rows[0]["mobiletype"].ToString());
                        }
                        else if (type == 1)
                        {
                            string[] resultList = string.Format("{0}", dt.Rows[0]["mobilearea"].ToString()).Split(' ');
                            if (resultList.Count() > 1)
                            {
                                result = resultList[1];
                            }
                            else
                            {
                                result = resultList[0];
                            }
                        }
                    }
                    else if (!number.Contains("*"))
                    {
                        // The request has a 10-second timeout and the response is decoded as GBK.
                        WebRequest webRequest = WebRequest.Create(string.Format("https://tcc.taobao.com/cc/json/mobile_tel_segment.htm?tel={0}", number));
                        webRequest.Timeout = 10000;
                        Stream stream = webRequest.GetResponse().GetResponseStream();
                        StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.GetEncoding("GBK"));
                        string resStr = streamReader.ReadToEnd();
                        stream.Dispose();
                        streamReader.Dispose();
                        if (!string.IsNullOrWhiteSpace(resStr))
                        {
                            // Takes the text between the first '{' and the first '}' with
                            // whitespace removed. A response without those braces makes Substring
                            // throw; the outer catch logs it, the result stays empty and the
                            // background record below is skipped.
                            var dicStr = resStr.Substring(resStr.IndexOf('{') + 1, resStr.IndexOf('}') - resStr.IndexOf('{') - 1).Replace("\r", "")
                        .Replace("\n", "").Replace(" ", "").Replace("\t", "");
                            if (!string.IsNullOrWhiteSpace(dicStr))
                            {
                                if (dicStr.ToLower().Contains("carrier"))
                                {
                                    // Uses the first comma-separated field containing "carrier"
                                    // and keeps the text after its first ':' with single quotes
                                    // removed; for example carrier:'X' gives X.
                                    string carrier = dicStr.Split(',').ToList().FirstOrDefault(t => t.ToLower().Contains("carrier"));
                                    if (!string.IsNullOrWhiteSpace(carrier))
                                    {
                                        result = carrier.Split(':')[1].Replace("'", "");
                                    }
                                }
                            }
                        }
                        // Runs in the background without being awaited: numbers not starting with
                        // '0' are added to the MySQL table mobileunrecord once; failures are
                        // logged inside the task.
                        Task.Factory.StartNew(() =>
                        {
                            if (number.ToList()[0] != '0')
                            {
                                try
                                {

                                    var recordObject = App.entityCommon.GetListBySQL<SmartPhoneBoxApp.Common.MySqlModel.MobileUnRecord>(string.Format("select * from mobileunrecord where number = '{0}'", EscapeMySqlText(number))).FirstOrDefault();
                                    if (recordObject == null)
                                    {
                                        recordObject = new SmartPhoneBoxApp.Common.MySqlModel.MobileUnRecord();
                                        recordObject.Number = number;
                                        recordObject.DateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        App.entityCommon.Insert<SmartPhoneBoxApp.Common.MySqlModel.MobileUnRecord>(recordObject, string.Empty, false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteException(ex);
                                }
                            }
                        });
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
        /// 获取公有IP
        /// </summary>
        /// <returns></returns>

        public static string GetPublicNewworkIP()
        {
            // Tries each URL in order and returns the first IPv4-shaped text found in a response
            // body, or an empty string if none matches.
            string result = "";
            try
            {
                List<string> urlList = new List<string>();
                urlList.Add("http://www.net.cn/static/customercare/yourip.asp");
                foreach (var item in urlList)
                {
                    try
                    {
                        WebRequest webRequest = WebRequest.Create(item);
                        webRequest.Timeout = 10000;
                        string resStr = new StreamReader(webRequest.GetResponse().GetResponseStream()).ReadToEnd();
                        string patten = @"([\d]{1,3}\.){3}[\d]{1,3}";
                        Match match = Regex.Match(resStr, patten);
                        result = match.Success ? match.Value : string.Empty;
                    }
                    catch
                    {

                    }
                    // A failed request is swallowed by the empty catch and leaves result empty, so
                    // the loop moves on to the next URL.
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        break;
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
        /// 获取时间戳(秒10位，毫秒13位)  
        /// </summary>  
        /// <param name="dateTime"></param>  
        /// <returns></returns>  
        public static string GetTimeStamp(DateTime dateTime, bool bflag)
        {
            // The value is converted to UTC before subtracting the Unix epoch; ToUniversalTime
            // treats Unspecified kind as local time.
            TimeSpan ts = dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            string ret = string.Empty;
            // true gives whole seconds and false gives milliseconds; Convert.ToInt64 rounds to the
            // nearest value instead of truncating, so 1.6 seconds becomes 2.
            if (bflag)
                ret = Convert.ToInt64(ts.TotalSeconds).ToString();
            else
                ret = Convert.ToInt64(ts.TotalMilliseconds).ToString();

            return ret;
        }
        /// <summary>
        /// 万川云推送
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <param name="Authorization"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public static string PostJsonUrlFromWCY(string url, string postData, string Authorization, string contentType = "application/json;charset=UTF-8")
        {
            // Posts postData as UTF-8 with the given Authorization header and returns the response
            // body; any exception, including an HTTP error status that GetResponse throws as a
            // WebException, returns "-1".
            string text = "";
            try
            {
                
                // This assignment changes ServicePointManager for the whole process, so every
                // later WebRequest is limited to TLS 1.2.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 10000;
                httpWebRequest.ContentType = contentType;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                // ContentLength is the UTF-8 byte count, which differs from the character count
                // for non-ASCII text.
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.Headers.Add("Authorization", Authorization);
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                using (StreamReader streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    text = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, null);
                text = "-1";
            }
            return text;
        }

        public static string PostJsonUrlZLD(string url, string postData, string sign, string contentType = "application/json", string encoding = "utf8", int timeout = 10000)
        {
            string responseStr = "";
            // This request is created outside the try, so a malformed URL throws to the caller
            // instead of giving "-1".
            var httpWebRequest = WebRequest.Create(url);
            HttpWebResponse response = null;
            try
            {
                // The URL and full request body are logged before sending and again with the
                // response.
                WriteLog(string.Format("Post url=[{0}],data=[{1}],contentType=[{2}]", url, postData, contentType));
                HttpWebRequest httpWebRequest2 = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest2.Method = "POST";
                httpWebRequest2.Timeout = timeout;
                httpWebRequest2.ContentType = contentType;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                httpWebRequest2.ContentLength = (long)bytes.Length;
                // Same flow as PostJsonUrl apart from this Sign header.
                httpWebRequest2.Headers.Add("Sign", sign);
                using (Stream requestStream = httpWebRequest2.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                response = (HttpWebResponse)httpWebRequest2.GetResponse();
                Stream responseStream = response.GetResponseStream();


                // Only "utf8" and "default" (the system ANSI code page) read the body; any other
                // value returns an empty string without error.
                if (encoding == "utf8")
                {
                    using (StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.UTF8))
                    {
                        responseStr = streamReader.ReadToEnd();
                    }
                }
                else if (encoding == "default")
                {
                    using (StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.Default))
                    {
                        responseStr = streamReader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                // With an HTTP error status the WebException carries a response, whose body is
                // returned as read with UTF-8 whatever encoding was asked for; with no response,
                // such as after a timeout, "-1" is returned.
                try
                {
                    response = ((WebException)ex).Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader streamReader2 = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            responseStr = streamReader2.ReadToEnd();
                        }
                    }
                    else
                    {
                        responseStr = "-1";
                    }
                }
                catch
                {
                    responseStr = "-1";
                }
            }
            catch
            {
                // Any other failure, such as writing the request body, also gives "-1".
                responseStr = "-1";
            }
            // The format places the response in slot {3} so the logged request fields keep the
            // same order as the first log line.
            WriteLog(string.Format("Post Result = [{3}] url=[{0}],data=[{1}],contentType=[{2}]", url, postData, contentType, responseStr));
            return responseStr;
        }

        public static string PostJsonUrl(string url, string postData, string contentType = "application/json", string encoding = "utf8", int timeout = 10000)
        {
            string responseStr = "";
            // Created outside the try, so a malformed URL throws to the caller; the request
            // actually sent is httpWebRequest2.
            var httpWebRequest = WebRequest.Create(url);
            HttpWebResponse response = null;
            try
            {
                WriteLog(string.Format("Post url=[{0}],data=[{1}],contentType=[{2}]", url, postData, contentType));
                HttpWebRequest httpWebRequest2 = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest2.Method = "POST";
                httpWebRequest2.Timeout = timeout;
                httpWebRequest2.ContentType = contentType;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                httpWebRequest2.ContentLength = (long)bytes.Length;
                using (Stream requestStream = httpWebRequest2.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                response = (HttpWebResponse)httpWebRequest2.GetResponse();
                Stream responseStream = response.GetResponseStream();
                // Response handling matches PostJsonUrlZLD: an unknown encoding yields an empty
                // string, an HTTP error body is returned as read with UTF-8, and other failures
                // give "-1".
                if (encoding == "utf8")
                {
                    using (StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.UTF8))
                    {
                        responseStr = streamReader.ReadToEnd();
                    }
                }
                else if (encoding == "default")
                {
                    using (StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.Default))
                    {
                        responseStr = streamReader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                try
                {
                    response = ((WebException)ex).Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader streamReader2 = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            responseStr = streamReader2.ReadToEnd();
                        }
                    }
                    else
                    {
                        responseStr = "-1";
                    }
                }
                catch
                {
                    responseStr = "-1";
                }
            }
            catch
            {
                responseStr = "-1";
            }
            WriteLog(string.Format("Post Result = [{3}] url=[{0}],data=[{1}],contentType=[{2}]", url, postData, contentType, responseStr));
            return responseStr;
        }
        /// <summary>
        /// 获取联系人字段顺序列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetContactsColumnsOrderList()
        {
            // Splits the "columns" value of the first row of contactscolumnorder on commas; with
            // no rows the list is empty, and an empty value gives a list with one empty string.
            List<string> result = new List<string>();
            try
            {
                DataTable dt = SQLiteCommon.GetDataTableBySql("select * from contactscolumnorder");
                if (dt.Rows.Count > 0)
                {
                    result = dt.Rows[0]["columns"].ToString().Split(',').ToList();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }
        /// <summary>
        /// 获取任务提醒列表
        /// </summary>
        /// <param name="whereStr"></param>
        /// <returns></returns>
        public static List<TaskRemindModel> GetTaskRemindList(string whereStr = "")
        {
            // whereStr is appended verbatim after " where ", so the caller must pass a complete,
            // already escaped SQLite condition.
            List<TaskRemindModel> result = new List<TaskRemindModel>();
            try
            {
                string sql = "select * from taskremind";
                if (!string.IsNullOrWhiteSpace(whereStr))
                {
                    sql = sql + " where " + whereStr;
                }
                DataTable dt = SQLiteCommon.GetDataTableBySql(sql);
                if (dt.Rows.Count > 0)
                {
                    // Index is the 1-based position in this result, not the stored id.
                    int index = 1;
                    foreach (DataRow row in dt.Rows)
                    {
                        TaskRemindModel taskRemind = new TaskRemindModel();
                        taskRemind.Index = index;
                        taskRemind.ID = Convert.ToInt32(row["id"]);
                        taskRemind.Name = row["name"].ToString();
                        taskRemind.Content = row["content"].ToString();
                        taskRemind.RemindDateTime = row["reminddatetime"].ToString();
                        taskRemind.ExcuteDateTime = row["excutedatetime"].ToString();
                        taskRemind.CreateDateTime = row["createdatetime"].ToString();
                        // A value Convert.ToBoolean cannot convert, such as DBNull, throws and
                        // ends the loop; the reminders built so far are still returned.
                        taskRemind.IsExcute = Convert.ToBoolean(row["isexcute"]);
                        taskRemind.IsExcuteString = taskRemind.IsExcute ? GetStringByName("yitixing") : GetStringByName("weitixing");
                        taskRemind.IsDial = Convert.ToBoolean(row["isdial"]);
                        taskRemind.IsSendSMS = Convert.ToBoolean(row["issendsms"]);
                        taskRemind.Phone = row["phone"].ToString();
                        taskRemind.SMSContent = row["smscontent"].ToString();
                        // Dialing takes precedence when both flags are set; with neither set the
                        // label comes from "qita".
                        taskRemind.Task = taskRemind.IsDial ? GetStringByName("dadianhua") : taskRemind.IsSendSMS ? GetStringByName("faduanxin") : GetStringByName("qita");
                        result.Add(taskRemind);
                        index++;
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
        /// 获取DIY号码字段列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetDiyPhoneColumnsList()
        {
            // Returns each phonecolumns.columnname that also appears as a name in contactscolumn.
            List<string> result = new List<string>();
            try
            {
                string sql = string.Format("select * from phonecolumns where columnname in(select name from contactscolumn)");
                // PType.Local queries the local SQLite file; any other program type sends the same
                // SQL text to Global.LanDBCommon.
                DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(row["columnname"].ToString());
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
        /// 获取格式化时间
        /// </summary>
        /// <param name="secodns"></param>
        /// <returns></returns>
        public static string GetTimeBySeconds(string secodns)
        {
            // Formats seconds as text readable by GetSecondByFormatTime. Blank or "0" is returned
            // unchanged, and text that is not an integer is returned unchanged after logging.
            try
            {
                if (!string.IsNullOrWhiteSpace(secodns) && secodns != "0")
                {
                    TimeSpan timeSpan = new TimeSpan(0, 0, Convert.ToInt32(secodns));
                    secodns = string.Empty;
                    // Once hours are shown, minutes and seconds are always shown even at zero,
                    // each followed by a space; 3725 gives 1, 2 and 5 with the "shi", "fen" and
                    // "miao" markers.
                    if (timeSpan.Hours > 0)
                    {
                        secodns += string.Format("{0}{1} ", timeSpan.Hours, GetStringByName("shi"));
                        secodns += string.Format("{0}{1} ", timeSpan.Minutes, GetStringByName("fen"));
                        secodns += string.Format("{0}{1} ", timeSpan.Seconds, GetStringByName("miao"));
                    }
                    else if (timeSpan.Minutes > 0)
                    {
                        secodns += string.Format("{0}{1} ", timeSpan.Minutes, GetStringByName("fen"));
                        secodns += string.Format("{0}{1} ", timeSpan.Seconds, GetStringByName("miao"));
                    }
                    else if (timeSpan.Seconds > 0)
                    {
                        secodns += string.Format("{0}{1} ", timeSpan.Seconds, GetStringByName("miao"));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return secodns;
        }
        /// <summary>
        /// 获取通话分钟数量By此时日期
        /// </summary>
        /// <param name="date"></param>
        /// <param name="ccid"></param>
        /// <returns></returns>
        public static int GetCallMinuteByDate(string date, string ccid)
        {
            // Sums the talktime of Global.CallLogDetailList entries for ccid whose datetime parses
            // and is at or after a start day built from date as a day of the month.
            int result = 0;
            try
            {
                DateTime dateTime = new DateTime();
                int year = DateTime.Now.Year;
                int month = DateTime.Now.Month;
                int day = DateTime.Now.Day;
                // A day number that does not exist in the current month makes the DateTime
                // constructor throw, which is logged and gives 0.
                if (Convert.ToInt32(date) >= day)
                {
                    dateTime = new DateTime(year, month, Convert.ToInt32(date));
                }
                else
                {
                    dateTime = new DateTime(year, month, Convert.ToInt32(date)).AddMonths(-1);
                }
                // A talktime that is not an integer throws, so the whole sum is lost and 0 is
                // returned.
                result = Global.CallLogDetailList.Where(t => StringIsDateTime(t.datetime) && Convert.ToDateTime(t.datetime) >= dateTime && t.ccid == ccid).Sum(t => Convert.ToInt32(t.talktime));


            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }
        /// <summary>
        /// 该字符串是否为时间
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool StringIsDateTime(string str)
        {
            // Parses with the current culture through Convert.ToDateTime; null returns true
            // because that call returns DateTime.MinValue for null, which then falls before any
            // cutoff in the callers.
            try
            {
                Convert.ToDateTime(str);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取指定小时内通话个数
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="isContainUnConnection"></param>
        /// <param name="ccid"></param>
        /// <returns></returns>
        public static int GetCallCountByHour(string hour, bool isContainUnConnection, string ccid)
        {
            // hour may be fractional, so "1.5" counts calls in the last 90 minutes; text that
            // StringIsNumber rejects even with '.' allowed gives 0.
            int result = 0;
            try
            {
                if (StringIsNumber(hour, new List<char> { '.' }))
                {
                    DateTime dateTime = DateTime.Now;
                    dateTime = dateTime.AddHours(-Convert.ToDouble(hour));
                    // With isContainUnConnection false, only calls whose talktime is above zero
                    // are counted.
                    if (isContainUnConnection)
                    {
                        result = Global.CallLogDetailList.Where(t => StringIsDateTime(t.datetime) && Convert.ToDateTime(t.datetime) >= dateTime && t.ccid == ccid).Count();
                    }
                    else
                    {
                        result = Global.CallLogDetailList.Where(t => StringIsDateTime(t.datetime) && Convert.ToDateTime(t.datetime) >= dateTime && Convert.ToInt32(t.talktime) > 0 && t.ccid == ccid).Count();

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
        /// SQLite语句中的文本值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes, the SQLite string-literal escape: it's becomes it''s; null
            // passes through and string.Format prints it as empty.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// MySQL语句中的文本值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeMySqlText(string value)
        {
            // Doubles backslashes and then single quotes, so a\'b becomes a\\''b; null passes
            // through as null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

    }
}
