/*
 * Holds static helpers of the shared CommonExcute class: SMS sending through the native device SDK
 * or a WebSocket path with the message logged in SQLite or the LAN database, NAudio playback with
 * optional channel switching, WMI system queries, NPOI Excel import and export, queued log
 * writing, local server start with one retry after ending the process on the port, and firmware
 * lookup, fetch and download. Most methods catch exceptions, pass them to WriteException and
 * return an empty string, null or false. Database access goes to SQLiteCommon when
 * Global.ProgramType is Local and to Global.LanDBCommon otherwise, and LAN queries filter by
 * Global.LoginUser.ID. SendSMS does all its database and SDK work inside RealTimeState.SDKLock,
 * call-number loading uses ReadCallNumberLock and the IsReadCallNumber flag, and Download checks
 * its result with GetMD5HashByFile.
 */
using Microsoft.Win32;
using NAudio.Wave;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using ManagementObject = System.Management.ManagementObject;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        //发送短信
        public static void SendSMS(DeviceInfo excuteDeviceInfo, string Phone, string Content, string smsid = "")
        {
            // The work runs on a background task, so the caller returns at once and gets no send
            // result; outcomes show up only in smstable, the counters and the log.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // When no device is connected nothing happens at all: no row is inserted and
                    // nothing is logged.
                    if (Global.IsDeviceConnected)
                    {
                        bool sendResult = false;
                        // The timestamp is taken once and reused. The later update statements find
                        // the inserted row by phone plus this time formatted to whole seconds, so
                        // two sends to the same number in the same second share one key.
                        DateTime date = new DateTime();
                        // The lock covers the whole sequence of insert, send, status update and
                        // error query, including the one-second sleep on failure, so every other
                        // holder of SDKLock waits for all of it.
                        lock (RealTimeState.SDKLock)
                        {
                            date = System.DateTime.Now;
                            string sql = string.Empty;
                            // _reciveNumber is the number written to the table. The original Phone
                            // is still what GetSendSMSPhone turns into the number that is actually
                            // dialled.
                            string _reciveNumber = Phone;
                            //长号兼容
                            if (_reciveNumber.Length >= 10)
                            {
                                List<SMSState> smsStateList1 = new List<SMSState>();
                                // Reads one row per distinct phone from smstable so an existing
                                // stored form of this number can be reused.
                                DataTable dtSMS = SQLiteCommon.GetDataTableBySql("select * from smstable group by phone having max(datetime)");
                                foreach (DataRow dr in dtSMS.Rows)
                                {
                                    SMSState smsState = new SMSState();
                                    smsState.index = dtSMS.Rows.IndexOf(dr) + 1;
                                    smsState.id = Convert.ToInt32(dr["id"]);
                                    smsState.phone = dr["phone"].ToString();
                                    smsState.content = dr["content"].ToString();
                                    smsStateList1.Add(smsState);
                                }
                                bool bFlag = false;
                                string sPhone = string.Empty;
                                // Numbers match on their last ten characters. For example, stored
                                // "+8613812345678" and new "13812345678" both end in "3812345678",
                                // so the message is saved under the stored "+86" form. The loop
                                // does not stop at a match, so if several stored phones match, the
                                // last one wins.
                                foreach (var item in smsStateList1)
                                {
                                    if (item.phone.Length >= 10)
                                    {
                                        string sl = item.phone.Substring(item.phone.Length - 10, 10);
                                        string sl1 = _reciveNumber.Substring(_reciveNumber.Length - 10, 10);
                                        if (sl == sl1)
                                        {
                                            bFlag = true;
                                            sPhone = item.phone;
                                        }
                                    }
                                }

                                if (bFlag)
                                {
                                    _reciveNumber = sPhone;
                                }
                            }
                            #region SQL插入

                            // Local-mode insert with type '3' and ispush '0'. Single quotes in
                            // phone, content and smsid are doubled so they stay inside the SQL
                            // string literals.
                            sql = string.Format("insert into smstable(phone,content,datetime,type,devicename,ccid,smsid,ispush) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','0')", _reciveNumber.Replace("'", "''"), Content.Replace("'", "''"), date.ToString("yyyy-MM-dd HH:mm:ss"), "3", excuteDeviceInfo.deviceName, excuteDeviceInfo.CCID, smsid?.Replace("'", "''"));

                            if (Global.ProgramType == PType.LAN)
                            {
                                // In LAN mode this statement replaces the local one. It adds
                                // ischeck, index and userid and leaves out the smsid and ispush
                                // columns, so smsid is not stored there.
                                sql = string.Format("insert into smstable(phone,content,datetime,type,ischeck,`index`,userid,devicename,ccid) values('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}','{8}')", _reciveNumber.Replace("'", "''"), Content.Replace("'", "''"), date.ToString("yyyy-MM-dd HH:mm:ss"), "3", false, 0, Global.LoginUser.ID, excuteDeviceInfo.deviceName, excuteDeviceInfo.CCID);
                            }

                            // ExecuteSql returning 0 counts as a failed insert, but it is only
                            // logged; the message is still sent.
                            if ((Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql)) == 0)
                            {
                                WriteLog(string.Format("sql error sql = [{0}]", sql));
                            }
                            #endregion

                            #region 发送短信
                            string _SMSPhone = GetSendSMSPhone(Phone);
                            // The native SDK path gets the device name and the UTF-8 bytes of the
                            // content. The WebSocket path gets only the number and the text.
                            if (!IsWsDevice(excuteDeviceInfo))
                            {
                                WriteLog(string.Format("Send SendSMS_Multi({0},{1},\"{2}\")", excuteDeviceInfo.deviceName, _SMSPhone, Content));
                                sendResult = SmartPhoneBoxSDK.SendSMS_Multi(excuteDeviceInfo.deviceName, _SMSPhone, Encoding.UTF8.GetBytes(Content));
                                WriteLog("Return SendSMS_Multi " + sendResult.ToString());
                            }
                            else
                            {
                                sendResult = WsCommonExcute.Ws_SendSMS(_SMSPhone, Content);
                            }
                            #endregion

                            #region 数据库操作，更新SMS表
                            if (sendResult)
                            {
                                // The counter updates run on their own task, so they do not extend
                                // the time SDKLock is held.
                                Task.Factory.StartNew(() =>
                                {
                                    DeleteSMSErrorCount();
                                    InsertSuccessSMSCount(excuteDeviceInfo.deviceName);
                                });
                                //更新短信发送结果 已发送
                                sql = string.Format("update smstable set type = '1' where phone = '{0}' and datetime = '{1}'", _reciveNumber.Replace("'", "''"), date.ToString("yyyy-MM-dd HH:mm:ss"));
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                            else
                            {
                                // On failure the row moves to type '4', and setting
                                // SMSManageViewModel.RefreshLocal signals the SMS view to reload
                                // local data.
                                Task.Factory.StartNew(() =>
                                {
                                    InsertFailSMSCount(excuteDeviceInfo.deviceName);
                                });
                                SMSManageViewModel.RefreshLocal = true;
                                //更新短信发送结果 发送失败
                                sql = string.Format("update smstable set type = '4' where phone = '{0}' and datetime = '{1}'", _reciveNumber.Replace("'", "''"), date.ToString("yyyy-MM-dd HH:mm:ss"));
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }

                                //异常次数+1
                                WriteLog("短信发送失败 SMSErrorCount +1");
                                // The auto-call entry is matched by device name and may be null.
                                // The ?. then puts empty CCID and IMEI values into the query,
                                // which reads SQLite regardless of program mode and is limited to
                                // today's date.
                                AutoCallState autocall = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName);
                                InsertSMSErrorCount(excuteDeviceInfo.deviceName);
                                sql = string.Format("select count(*) from smserrorcount where datetime='{0}' and ccid = '{1}' and imei = '{2}'",DateTime.Now.ToString("yyyy-MM-dd"),autocall?.CCID,autocall?.IMEI);
                                int itemp = Convert.ToInt32(SQLiteCommon.GetDataTableBySql(sql).Rows[0][0]);

                                string errorMsg = "";
                                if (!IsWsDevice(excuteDeviceInfo))
                                {
                                    // This thread already holds SDKLock from the outer block. C#
                                    // Monitor locks are re-entrant, so taking it again here does
                                    // not block.
                                    lock (RealTimeState.SDKLock)
                                    {
                                        WriteLog(string.Format("Send ExcuteAtCommand_Multi({0},atget)", excuteDeviceInfo.deviceName));
                                        IntPtr ip = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo.deviceName, "atget");
                                        // The native string is copied into a managed string before
                                        // Free releases the buffer, so this order must stay.
                                        errorMsg = Marshal.PtrToStringAnsi(ip);
                                        SmartPhoneBoxSDK.Free(ip);
                                        WriteLog(string.Format("Return ExcuteAtCommand_Multi [{0}]", errorMsg));
                                    }
                                }
                                else
                                {
                                    errorMsg = WsCommonExcute.Ws_AT("atget");
                                }

                                 // Carriage returns and line feeds are removed so the device reply
                                 // fits on one log line.
                                 errorMsg = errorMsg.Replace("\r", "").Replace("\n", "");
                                WriteLog("SendSMS_Multi false errorMsg =  " + errorMsg);
                                // This one-second pause happens while SDKLock is still held, which
                                // delays the next SDK caller.
                                Thread.Sleep(1000);

                            }
                            #endregion
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception after the insert leaves that row at type '3', because neither
                    // update statement ran.
                    WriteException(ex);
                }
            });
        }
        #region MD5加密
        /// <summary>
        /// 获取文件的MD5码
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <returns>MD5码</returns>
        public static string GetMD5HashByFile(string fileName)
        {
            // Returns 32 uppercase hex characters, or an empty string on any error such as a
            // missing or locked file.
            try
            {
                // FileStream(path, FileMode) opens with read-write access by default, so the
                // caller needs write permission on the file even though it is only read.
                using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open))
                {
                    MD5 md5 = new MD5CryptoServiceProvider();
                    byte[] retVal = md5.ComputeHash(file);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // "X2" writes each byte as two uppercase hex digits, for example 0x0A
                        // becomes "0A", so the 16-byte digest gives 32 characters.
                        sb.Append(retVal[i].ToString("X2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 退出系统
        /// </summary>
        public static void ExitSystem(string functionName)
        {
            // Runs on a background task: it logs the caller's name, disposes the tray icon and the
            // single-instance mutex, then ends the process with exit code 0.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.WriteLog(string.Format("{0} 程序退出", functionName));
                    App.main?.notifyIcon?.Dispose();
                    App.mutex?.Dispose();
                    // Environment.Exit ends the process, so the catch only sees exceptions thrown
                    // by the disposals above it.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }


        /// <summary>
        /// List<DataRow>转DataTable
        /// </summary>
        /// <param name="dataRowList"></param>
        /// <returns></returns>
        public static DataTable ListDataRowToDataTable(List<DataRow> dataRowList)
        {
            // The schema comes from the first row's table, with columns added by name only, so
            // every result column is a string column. A null or empty list gives a table with no
            // columns and no rows.
            DataTable tableResult = new DataTable();
            if (dataRowList != null && dataRowList.Count > 0)
            {
                foreach (DataColumn dc in dataRowList[0].Table.Columns)
                {
                    tableResult.Columns.Add(dc.ColumnName);
                }

                foreach (DataRow dr in dataRowList)
                {
                    // Values are copied by position from ItemArray, so every row must have the
                    // first row's column layout.
                    tableResult.Rows.Add(dr.ItemArray);
                }
            }

            return tableResult;
        }

        /// <summary>
        /// playIndex is the WaveOut device number used both for MC41 channel matching and for
        /// playback itself.
        /// </summary>
        public static void PlayAudio(string fileName, int playIndex = 0)
        {
            try
            {
                WriteLog("播放音频 " + fileName);

                #region Audio Swich
                // With MC41 connected, the output devices are listed, and the one at playIndex is
                // matched to a known device so its SDK audio channel can be selected before
                // playback.
                if (Global.MC41Connected)
                {

                    List<SpeakerModel> OutList = new List<SpeakerModel>();
                    for (int i = 0; i < WaveOut.DeviceCount; i++)
                    {
                        WaveOutCapabilities deviceInfo = WaveOut.GetCapabilities(i);
                        SpeakerModel model = new SpeakerModel();
                        model.index = i;
                        model.name = deviceInfo.ProductName;
                        OutList.Add(model);
                    }

                    // An out-of-range playIndex is only logged; playback below is still tried with
                    // that device number.
                    if (playIndex < OutList.Count)
                    {
                        string outName = OutList[playIndex].name;
                        // Matching is by substring: the first DeviceList entry whose deviceName
                        // appears in the sound card's product name is used.
                        var modle = Global.DeviceList.FirstOrDefault(t => outName.Contains(t.deviceName));
                        if (modle != null)
                        {
                            // A negative Channels value skips switching. Other values are cast to
                            // byte for the SDK.
                            if (modle.Channels >= 0)
                            {
                                WriteLog(string.Format("Send AudioSwich_SetCurChannel({0})", modle.Channels));
                                bool ret = SmartPhoneBoxSDK.AudioSwich_SetCurChannel((byte)(modle.Channels));
                                WriteLog("Return AudioSwich_SetCurChannel " + ret.ToString());
                            }
                        }
                        else
                        {
                            WriteLog(string.Format("MC41播放音频声卡匹配失败 OutName=[{0}]", outName));
                        }
                    }
                    else
                    {
                        WriteLog(string.Format("MC41播放音频声卡检测匹配失败 playIndex=[{0}] OutList.Count=[{1}]", playIndex, OutList.Count));
                    }
                }
                #endregion

                // The shared Global reader and output are replaced, with the previous ones
                // disposed or stopped first, so only one clip plays through this path at a time.
                Global.recordOutputReader?.Dispose();
                Global.recordOutputReader = new AudioFileReader(fileName);
                Global.recordOutput?.Stop();
                Global.recordOutput = new WaveOut();
                Global.recordOutput.DeviceNumber = playIndex;
                Global.recordOutput.Init(Global.recordOutputReader);
                // When playback ends or is stopped, the handler disposes the reader and stops the
                // output but leaves the Global references set.
                Global.recordOutput.PlaybackStopped += (object s, NAudio.Wave.StoppedEventArgs a) =>
                {
                    try
                    {
                        Global.recordOutputReader?.Dispose();
                        Global.recordOutput?.Stop();
                    }
                    catch (Exception ex)
                    {
                        WriteException(ex);
                    }
                };
                Global.recordOutput.Play();
                // This task sleeps once per second, from 0 up to the clip's whole seconds. For
                // example, a 3.4-second clip gives i from 0 to 3, which is four sleeps.
                Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i <= Global.recordOutputReader.TotalTime.TotalSeconds; i++)
                    {
                        Thread.Sleep(1000);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure disables the progress bar and releases whatever reader and output
                // were already created.
                Global.RecordBarEnable = false;
                Global.recordOutputReader?.Dispose();
                Global.recordOutput?.Stop();
                WriteException(ex);
            }

        }

        // 停止播放音频
        public static void StopAudio()
        {
            try
            {
                WriteLog("停止音频播放");
                // The reader is disposed and set to null before Stop, so the stop handler finds no
                // reader left to dispose.
                Global.recordOutputReader?.Dispose();
                Global.recordOutputReader = null;
                Global.recordOutput?.Stop();
                Global.recordOutput = null;
                Global.RecordBarEnable = false;
                Global.RecordBarValue = 0;
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        public static string GetWindowsVersion()
        {
            string version = string.Empty;
            try
            {
                // Queries WMI Win32_OperatingSystem, whose Name property holds '|'-separated
                // parts. For example, "Microsoft Windows 10 Pro|C:\WINDOWS|..." becomes " Windows
                // 10 Pro", keeping a leading space.
                ManagementClass cimobject = new ManagementClass(WindowsAPIType.Win32_OperatingSystem.ToString());
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    version = mo[WindowsAPIKeys.Name.ToString()].ToString().Split('|')[0].Replace("Microsoft", "");
                    // Only the first instance is read; the objects are disposed only on the
                    // success path.
                    break;
                }
                cimobject.Dispose();
                moc.Dispose();
                return version;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return version;
            }

        }

        public static string GetSystemType()
        {
            string systemType = string.Empty;
            try
            {
                WindowsAPIType winType = WindowsAPIType.Win32_ComputerSystem;
                ManagementClass cimobject = new ManagementClass(winType.ToString());
                foreach (ManagementObject mo in cimobject.GetInstances())
                {
                    // Keeps the first three characters of SystemType, for example "x64-based PC"
                    // gives "x64". The last instance wins, and a value shorter than three
                    // characters throws, so the catch returns the value found so far.
                    systemType = mo[WindowsAPIKeys.SystemType.ToString()].ToString().Substring(0, 3);
                }

                return systemType;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return systemType;
            }

        }

        /// <summary>
        /// There is no try/catch here, so WMI or parse errors reach the caller.
        /// </summary>
        public static string GetPhisicalMemory()
        {
            double iTotal = 0;
            double iCurrent = 0;
            ManagementClass cimobject = new ManagementClass("Win32_PhysicalMemory");
            ManagementObjectCollection moc = cimobject.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Capacity is in bytes. Integer division by 1024 gives KB, then division by 1024.0
                // gives MB. For example, two 8 GiB modules of 8589934592 bytes each give 8192 and
                // total 16384.
                iTotal += Math.Round((long.Parse(mo.Properties["Capacity"].Value.ToString()) / 1024) / 1024.0, 1);
            }
            moc.Dispose();
            cimobject.Dispose();
            ManagementClass cimobject2 = new ManagementClass("Win32_PerfFormattedData_PerfOS_Memory");
            ManagementObjectCollection moc2 = cimobject2.GetInstances();
            foreach (ManagementObject mo in moc2)
            {
                // AvailableMBytes is already in MB and is summed across the returned instances.
                iCurrent += Math.Round((long.Parse(mo.Properties["AvailableMBytes"].Value.ToString()) / 1.0), 1);
            }
            moc2.Dispose();
            cimobject2.Dispose();
            return string.Format("总大小：{0}MB 可用：{1}MB", iTotal, iCurrent); ;
        }



        //获取通话记录总数量
        public static void GetCallLogCount()
        {
            // Runs in the background and stores its result only in Global.CallTotalCount. In LAN
            // mode it counts only the logged-in user's rows.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string sql = string.Empty;

                    sql = "select count(*) from calllog";
                    if (Global.ProgramType == PType.LAN)
                    {
                        sql = string.Format("select count(*) from calllog where userid = {0}", Global.LoginUser.ID);
                    }
                    Global.CallTotalCount = Convert.ToInt32((Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql)).Rows[0][0]);
                }
                catch (Exception ex)
                {
                    WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 加载号码主页
        /// </summary>
        public static void LoadCallNumberList(bool isTask = true)
        {
            // The lock covers only the flag check and the start of the load. IsReadCallNumber is
            // set inside LoadCallNumberListDetail, and with isTask true the lock is released as
            // soon as the task is queued.
            lock (ReadCallNumberLock)
            {
                if (!IsReadCallNumber)
                {
                    if (isTask)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            LoadCallNumberListDetail();
                        });
                    }
                    else
                    {
                        LoadCallNumberListDetail();
                    }

                }
            }
        }

        private static void LoadCallNumberListDetail()
        {
            try
            {
                #region 读取号码数据
                // Each custom phone column becomes an extra join condition, so a number can match
                // a contact through any of them. For example, a field "phone2" adds " or a.number
                // = b.phone2" after the b.phone test.
                List<string> phoneList = new List<string>();
                foreach (string field in GlobalDBList.DiyPhoneColumnsList)
                {
                    phoneList.Add(string.Format("a.number = b.{0}", field));
                }

                IsReadCallNumber = true;
                string sql = string.Empty;
                // Loads at most 40 numbers that have not been called (iscall '0'). The LAN version
                // also limits both tables to the user and reads smartphoneisowncreate for masking.
                sql = string.Format("select a.*,b.name from callnumber a left join contactsinfo b on (a.number = b.phone {0}) where a.iscall = '0' order by iscall limit 0,40", phoneList.Count > 0 ? (" or " + string.Join(" or ", phoneList)) : "");
                if (Global.ProgramType == PType.LAN)
                {
                    sql = string.Format("select a.*,b.name,b.smartphoneisowncreate from callnumber a left join contactsinfo b on (a.number = b.phone {1}) and b.userid = {0} where a.userid = {0} and a.iscall = '0' order by iscall limit 0,40", Global.LoginUser.ID, phoneList.Count > 0 ? (" or " + string.Join(" or ", phoneList)) : "");
                }

                DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                ObservableCollection<CallNumber> callNumberList = new ObservableCollection<CallNumber>();
                foreach (DataRow dr in dt.Rows)
                {
                    int _index = dt.Rows.IndexOf(dr) + 1;
                    CallNumber callNumber = new CallNumber();
                    callNumber.id = Convert.ToInt32(dr["id"]);
                    callNumber.index = _index;
                    callNumber.number = dr["number"].ToString();
                    callNumber.displaynumber = dr["number"].ToString();
                    // iscall is replaced by the localized text looked up by key. The filter below
                    // compares against the same lookup, so both must use the same key.
                    callNumber.iscall = dr["iscall"].ToString() == "0" ? CommonExcute.GetStringByName("weiboda") : CommonExcute.GetStringByName("yiboda");
                    callNumber.datetime = dr["datetime"].ToString();
                    callNumber.contactsname = dr["name"].ToString();
                    callNumber.hmdType = dr["hmdtype"].ToString();
                    if (Global.ProgramType == PType.LAN && !Global.IsAdmin && !Global.IsLookHideNumber)
                    {
                        // For non-admin LAN users without the hidden-number permission, numbers
                        // whose contact has smartphoneisowncreate "false" are masked with
                        // GetHideNumber. A number with no matching contact reads as empty, not
                        // "false", so it is shown in full.
                        callNumber.displaynumber = dr["smartphoneisowncreate"].ToString().ToLower() == "false" ? GetHideNumber(callNumber.number) : callNumber.number;
                    }
                    callNumberList.Add(callNumber);
                }

                // After the filter, the index values are renumbered from 1 so they follow the kept
                // order.
                var _callNumberList = new ObservableCollection<CallNumber>(callNumberList.Where(t => t.iscall == CommonExcute.GetStringByName("weiboda")).ToList());

                foreach (var v in _callNumberList)
                {
                    int idx = _callNumberList.IndexOf(v) + 1;
                    v.index = idx;
                }

                #endregion

                #region 读取统计数据
                sql = "select count(*) from callnumber";
                if (Global.ProgramType == PType.LAN)
                {
                    sql = string.Format("select count(*) from callnumber where userid = {0}", Global.LoginUser.ID);
                }
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                // The list is published before the counts are updated, so observers can briefly
                // see the new list with the old totals.
                Global.CallNumberList = _callNumberList;
                Global.CallNumberTotalCount = Convert.ToInt32(dt.Rows[0][0]);
                sql = "select count(*) from callnumber where iscall = '1'";
                if (Global.ProgramType == PType.LAN)
                {
                    sql = string.Format("select count(*) from callnumber where userid = {0} and iscall = '1'", Global.LoginUser.ID);
                }
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                Global.CallNumberAlreadyDialCount = Convert.ToInt32(dt.Rows[0][0]);
                // Not-dialled is worked out from the other two counts. For example, a total of 100
                // with 30 rows at iscall '1' gives 70, which includes rows with any iscall value
                // other than '1'.
                Global.CallNumberNotDialCount = Global.CallNumberTotalCount - Global.CallNumberAlreadyDialCount;
                // Counts rows whose hmdtype is '1' or '-1' into Global.HmdCount.
                sql = string.Format("select count(*) from callnumber where hmdtype='1' or hmdtype ='-1'");
                if (Global.ProgramType == PType.LAN)
                {
                    sql = string.Format("select count(*) from callnumber where userid = {0} and (hmdtype='1' or hmdtype ='-1')", Global.LoginUser.ID);
                }
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                Global.HmdCount = Convert.ToInt32(dt.Rows[0][0]);
                #endregion
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            finally
            {
                // The flag is cleared even after an error, so later calls can load again.
                IsReadCallNumber = false;
            }
        }


        /// <summary>
        /// 获取枚举描述
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(Enum value)
        {
            try
            {
                if (value == null)
                {
                    return "";
                }
                // Only the first custom attribute on the enum field is used, whatever its type.
                object[] objs = value.GetType().GetField(value.ToString()).GetCustomAttributes(false);
                if (objs.Length == 0)
                {
                    return value.ToString();
                }
                else
                {
                    // If that attribute is not a DescriptionAttribute, the as-cast gives null and
                    // reading Description throws, which the catch turns into "". The same happens
                    // for a value with no named field, such as a combined flags value, because
                    // GetField returns null.
                    return (objs[0] as DescriptionAttribute).Description;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return "";
            }
        }

        public static DataTable ExcelToDataTable(string fileName)
        {
            // A sheet named "sheet1" is tried first, and the first sheet is used when it is
            // missing.
            string sheetName = "sheet1";
            bool IsFirstRowColumn = true;
            IWorkbook workbook = null;
            FileStream fs = null;
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);
                // ".xlsx" is tested before ".xls" because ".xls" is also found inside ".xlsx". A
                // name with neither leaves workbook null, which throws and returns null.
                if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (fileName.IndexOf(".xls") > 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    // LastCellNum is one past the last cell index, so it is used as an exclusive
                    // bound. The header row fixes how many columns are read from every row.
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    if (IsFirstRowColumn)
                    {
                        for (int j = firstRow.FirstCellNum; j < cellCount; ++j)
                        {
                            var cell = firstRow.GetCell(j);
                            // Null header cells add no column. Data cells are later written by
                            // position, so a gap in the header means fewer columns than positions,
                            // and the resulting index error makes the import return null.
                            // Duplicate header texts also throw.
                            if (cell != null)
                            {
                                var cellValue = cell.ToString();
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        // Data starts on the row after the header.
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        startRow = sheet.FirstRowNum;
                    }

                    //最后一行的标号
                    int rowCount = sheet.LastRowNum;
                    for (int i = startRow; i <= rowCount; ++i)
                    {
                        var row = sheet.GetRow(i);
                        // Rows missing from the sheet are skipped. A row that exists but has only
                        // empty cells still adds a row of DBNull values.
                        if (row == null) continue; //没有数据的行默认是null　　　　　　　
                        DataRow dataRow = data.NewRow();
                        for (int j = row.FirstCellNum; j < cellCount; ++j)
                        {
                            if (row.GetCell(j) != null) //同理，没有数据的单元格都默认是null
                                dataRow[j] = row.GetCell(j).ToString().Replace("'", "").Replace("`","");
                        }
                        data.Rows.Add(dataRow);
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                // Any failure returns null rather than an empty table, so callers must check for
                // null.
                return null;
            }
        }

        /// <summary>
        /// 将DataTable数据导入到excel中
        /// </summary>
        /// <param name="dataTable">要导入的数据</param>
        /// <param name="filePath">要导入的excel的路径</param>
        public static void DataTableToExcel(DataTable dataTable, string filePath)
        {
            try
            {
                //模版默认隐藏列
                string hideColumn = "";
                HSSFWorkbook workbook = new HSSFWorkbook();
                //数据开始行(排除标题行)
                int rowIndex = 0;

                // An .xls sheet holds at most 65536 rows, so each sheet takes one header plus at
                // most 65534 data rows, with at least one sheet. For example, 70000 rows give
                // sheet "1" with 65534 rows and sheet "2" with 4466.
                double dr = dataTable.Rows.Count > 0 ? Math.Ceiling(dataTable.Rows.Count / 65534.0) : 1;
                for (int j = 1; j <= dr; j++)
                {
                    ISheet sheet = workbook.CreateSheet(j.ToString());
                    int rowCount = 0;
                    int receivTableCellIndex = 0;

                    IRow dataRow = sheet.CreateRow(rowCount);
                    #region 数据列名
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        // hideColumn is empty, so every column is written. A non-empty value would
                        // hide any column whose name appears inside it as a substring.
                        if (string.IsNullOrWhiteSpace(hideColumn) || !hideColumn.Contains(column.ColumnName))
                        {
                            dataRow.CreateCell(receivTableCellIndex).SetCellValue(column.ColumnName);
                            receivTableCellIndex++;
                        }
                    }
                    #endregion
                    //数据导入
                    int endIndex = rowIndex + 65534;
                    // rowIndex carries across sheets. The loop writes up to 65534 rows per sheet
                    // and stops once every source row is written.
                    for (int i = rowIndex; i < endIndex; i++)
                    {
                        if (rowIndex >= dataTable.Rows.Count)
                        {
                            break;
                        }
                        rowCount++;
                        receivTableCellIndex = 0;
                        dataRow = sheet.CreateRow(rowCount);
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            if (string.IsNullOrWhiteSpace(hideColumn) || !hideColumn.Contains(column.ColumnName))
                            {
                                ICell cell = dataRow.CreateCell(receivTableCellIndex);
                                // DBNull is not null, so ?? does not replace it. It falls through
                                // to the text branch and is written as an empty string.
                                object _output = dataTable.Rows[rowIndex][column.ColumnName] ?? "";
                                var _d = _output.GetType();
                                if (_d.FullName == typeof(string).FullName)
                                {
                                    cell.SetCellValue(_output.ToString());
                                }
                                else if (_d.FullName == typeof(bool).FullName)
                                {
                                    cell.SetCellValue(bool.Parse(_output.ToString()));
                                }
                                else if (_d.FullName == typeof(decimal).FullName || _d.FullName == typeof(double).FullName || _d.FullName == typeof(int).FullName || _d.FullName == typeof(float).FullName)
                                {
                                    cell.SetCellValue(double.Parse(_output.ToString()));
                                }
                                else
                                {
                                    cell.SetCellValue(_output.ToString());
                                }

                                receivTableCellIndex++;
                            }
                        }
                        rowIndex++;
                    }

                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        sheet.AutoSizeColumn(i);
                    }
                }

                // 写个文件
                using (FileStream fs = System.IO.File.Create(filePath))
                {
                    workbook.Write(fs);
                }

                workbook = null;
                GC.Collect();
            }
            catch (Exception ex)
            {
                WriteException(ex);
                // Errors are only logged; the caller cannot tell that the export failed.
                return;
            }
        }


        /// <summary>
        /// 记录WebSocket日志
        /// </summary>
        /// <param name="logMsg"></param>
        public static void WebWriteLog(string logMsg)
        {
            try
            {
                // Adds a "WebSocket - " prefix and then uses the normal log path.
                WriteLog(string.Format("WebSocket - {0}", logMsg));
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 记录日志到文本
        /// </summary>
        /// <param name="logMsg">日志内容</param>
        public static void WriteLog(string logMsg)
        {
            // The write is queued with CommonTask.AddTask, so the call returns at once and the
            // line reaches the file later on that task's thread.
            CommonTask.AddTask(() =>
            {
                try
                {
                    Directory.CreateDirectory(Config.defaultLogPath);
                    // One log file per day, named with a yyyyMMdd stamp, inside
                    // Config.defaultLogPath, which is created if missing.
                    string filePath = string.Format("{0}\\SmartPhoneBoxLog_{1}.log", Config.defaultLogPath, DateTime.Now.ToString("yyyyMMdd"));
                    if (!File.Exists(filePath))
                    {
                        using (FileStream createFile = new FileStream(filePath, System.IO.FileMode.Create))
                        {
                            using (StreamWriter createSW = new StreamWriter(createFile))
                            {
                                createSW.Write("");
                            }
                        }
                    }


                    using (FileStream fs = new FileStream(filePath, System.IO.FileMode.Append))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            // Each line holds the program version, a timestamp to the millisecond
                            // and the message. When Global.LogEncryptEnable is set, the whole line
                            // is encrypted before it is written.
                            string conetnt = string.Format("{0} {1}: {2}", Global.Version, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff"), logMsg);
                            //加密
                            if (Global.LogEncryptEnable)
                            {
                                conetnt = CommonExcute.LogStringEncrypt(conetnt, "", false);
                            }
                            sw.WriteLine(conetnt);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Write errors are swallowed here and recorded nowhere.
                    ex.ToString();
                }
            });
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <returns></returns>
        public static bool StartServer()
        {
            try
            {
                // If the first start fails, the code looks for a process holding the port and
                // retries once.
                bool result = server.StartServer();
                if (!result)
                {
                    //启动失败 尝试查找和关闭进程
                    Process p = new Process();
                    //设置要启动的应用程序
                    p.StartInfo = new ProcessStartInfo("netstat", "-ano");
                    //不显示程序窗口
                    p.StartInfo.CreateNoWindow = true;
                    //是否使用操作系统shell启动
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    //由调用程序获取输出信息
                    p.StartInfo.RedirectStandardOutput = true;
                    //启动程序
                    p.Start();
                    // Takes the first lowercased netstat line that contains ":8555".
                    string text = p.StandardOutput.ReadToEnd().ToLower().Split('\n').Where(t => t.Contains(":8555")).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        text = text.Replace("\r", "");
                        List<string> textList = text.Split(' ').ToList();
                        textList = textList.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                        if (textList.Count >= 5)
                        {
                            string pid = textList[4];
                            int pidValue;
                            if (int.TryParse(pid, out pidValue))
                            {
                                // The process is ended with taskkill, and after three seconds the
                                // server is started a second time; that second result is returned.
                                RunCmd(string.Format("taskkill /pid {0}", pidValue));
                                Thread.Sleep(3000);
                                result = server.StartServer();
                            }
                        }
                    }
                }

                return result;

            }
            catch (Exception ex)
            {
                WriteException(ex);
            }

            // Reached only after an exception; the failure is logged and reported as false.
            return false;
        }


        /// <summary>
        /// 停止服务
        /// </summary>
        /// <returns></returns>
        public static bool StopServer()
        {
            // Passes the result of server.StopServer() straight through, with no logging or
            // exception handling.
            return server.StopServer();
        }

        /// <summary>
        /// 根据设备型号获取升级服务器URL
        /// </summary>
        /// <param name="deviceType">设备型号</param>
        /// <returns></returns>
        public static string GetUrlByDeviceType(string deviceType)
        {
            string resultUrl = string.Empty;
            try
            {
                // A blank device type gives an empty string. "EV611" uses its own page, and every
                // other type puts its name into both the page name and the query.
                if (!string.IsNullOrWhiteSpace(deviceType))
                {
                    if (deviceType == "EV611")
                    {
                        resultUrl = "http://app.firmware-updates.example/GetFirmwareInfo.php?product=EV611";
                    }
                    else
                    {
                        resultUrl = string.Format("http://app.firmware-updates.example/GetFirmwareInfo_{0}.php?product={0}", deviceType);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }

            return resultUrl;
        }

        /// <summary>
        /// 获取url 内容
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetInfoByURL(string url)
        {
            string html = string.Empty;
            try
            {
                // A plain GET with no proxy and a five-second timeout. The body is read as text,
                // and an empty string comes back on any error.
                HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
                webrequest.Method = "GET";
                webrequest.Proxy = null;
                webrequest.Timeout = 5000;
                HttpWebResponse webreponse = webrequest.GetResponse() as HttpWebResponse;
                Stream myResponseStream = webreponse.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream);
                html = myStreamReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return html;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="downloadUrl">下载URL</param>
        /// <param name="downloadPath">存储路径</param>
        /// <param name="fileMD5">文件MD5</param>
        /// <returns>下载文件绝对路径</returns>
        public static string Download(string downloadUrl, string downloadPath, string fileMD5)
        {
            string resultFile = string.Empty;
            try
            {
                // The target directory is created first, so a missing folder does not stop the
                // download.
                Directory.CreateDirectory(downloadPath);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(downloadUrl);
                httpWebRequest.Method = "Get";
                WebResponse webResponse = httpWebRequest.GetResponse();
                long totalBytes;
                long.TryParse(webResponse.Headers.Get("Content-Length"), out totalBytes);
                long totalDownloadedByte = 0;

                using (Stream stream = webResponse.GetResponseStream())
                {
                    // Removes every trailing slash or backslash, including mixed runs, before a
                    // single backslash is added to the file name.
                    while (downloadPath.EndsWith("\\") || downloadPath.EndsWith("/"))
                    {
                        if (downloadPath.EndsWith("\\"))
                        {
                            downloadPath = downloadPath.TrimEnd('\\');
                        }
                        else if (downloadPath.EndsWith("/"))
                        {
                            downloadPath = downloadPath.TrimEnd('/');
                        }
                    }

                    // Without Content-Disposition, the name is taken from the URL. Otherwise the
                    // "attachment; filename=" prefix and quotes are removed and Path.GetFileName
                    // drops any folder parts. For example, attachment; filename="fw.bin" gives
                    // "fw.bin".
                    if (string.IsNullOrEmpty(webResponse.Headers["Content-Disposition"]))
                    {
                        resultFile = downloadPath + "\\" + Path.GetFileName(downloadUrl);
                    }
                    else
                    {
                        resultFile = downloadPath + "\\" + Path.GetFileName(webResponse.Headers["Content-Disposition"].Replace("attachment; filename=", string.Empty).Replace("\"", string.Empty));
                    }
                    using (FileStream fileStream = System.IO.File.Create(resultFile))
                    {
                        int dataSize = 10 * 1024;
                        byte[] buffer = new byte[dataSize];
                        while (true)
                        {
                            // Read returns 0 at the end of the stream, which ends the copy. Each
                            // chunk is at most the 10 KB buffer.
                            dataSize = stream.Read(buffer, 0, buffer.Length);
                            if (dataSize <= 0)
                            {
                                break;
                            }

                            fileStream.Write(buffer, 0, dataSize);
                            totalDownloadedByte = dataSize + totalDownloadedByte;
                        }

                    }

                    // An empty fileMD5 skips the check. Otherwise the hashes are compared without
                    // regard to case, and a mismatch returns null but leaves the file on disk.
                    if (!string.IsNullOrWhiteSpace(fileMD5))
                    {
                        string md5 = GetMD5HashByFile(resultFile);
                        if (md5.ToLower() != fileMD5.ToLower())
                        {
                            WriteLog(string.Format("下载文件MD5值不匹配 文件名：[{0}] 文件MD5：[{1}] 参考MD5：[{2}]", resultFile, md5, fileMD5));
                            resultFile = null;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                // Any error during the request or the file write makes the method return null.
                resultFile = null;
            }
            return resultFile;
        }
    }


}
