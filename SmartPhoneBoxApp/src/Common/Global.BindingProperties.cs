using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using WpfUIKit.Controls;
using static SmartPhoneBoxApp.Common.CommonExcute;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Threading;
using Microsoft.SqlServer.Server;
using NPOI.SS.Formula.Functions;
using System.Windows.Interop;
using System.Web.UI.WebControls;
using System.Net.WebSockets;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global : INotifyPropertyChanged
    {
        #region 语言

        /// <summary>
        /// Every settable property in this file follows one pattern: store the value, then raise
        /// NotifyStaticPropertyChanged with a string that must match the property name exactly, or
        /// WPF static bindings to it never refresh.
        /// </summary>
        public static string PCName { get => pcName; set { pcName = value; NotifyStaticPropertyChanged("PCName"); } }

        public static Visibility SoftwareRepair { get => softwareRepair; set { softwareRepair = value; NotifyStaticPropertyChanged("SoftwareRepair"); } }

        public static string SIMServiceName { get => simServiceName; set { simServiceName = value; NotifyStaticPropertyChanged("SIMServiceName"); } }

        /// <summary>
        /// IsStopRecordToString is computed from this value and has no setter, so it only refreshes
        /// on screen because this setter announces it too.
        /// </summary>
        public static bool IsRecordToString { get => isRecordToString; set { isRecordToString = value; NotifyStaticPropertyChanged("IsRecordToString"); NotifyStaticPropertyChanged("IsStopRecordToString"); } }

        public static bool IsStopRecordToString => !IsRecordToString;

        public static string PCCode { get => pcCode; set { pcCode = value; NotifyStaticPropertyChanged("PCCode"); } }

        public static Visibility SwitchEnable { get => switchEnable; set { switchEnable = value; NotifyStaticPropertyChanged("SwitchEnable"); } }

        public static Visibility SimPinEnable { get => simPinEnable; set { simPinEnable = value; NotifyStaticPropertyChanged("SimPinEnable"); } }

        public static Visibility AiActionSetEnable { get => aiActionSetEnable; set { aiActionSetEnable = value; NotifyStaticPropertyChanged("AiActionSetEnable"); } }

        /// <summary>
        /// 是否开启当前SIM卡通话时长显示
        /// </summary>
        public static Visibility SIMCallMinuteEnable { get { if (ConfigInfo.SIMCallMinuteEnable != true) return Visibility.Collapsed; else return Visibility.Visible; } }

        /// <summary>
        /// 是否开启当前SIM卡通话次数显示
        /// </summary>
        public static Visibility SIMCallCountEnable { get { if (ConfigInfo.SIMCallCountEnable != true) return Visibility.Collapsed; else return Visibility.Visible; } }

        /// <summary>
        /// 获取当前SIM卡的通话时长(分钟位单位)
        /// </summary>
        public static int SIMCallMinute { get { if (ConfigInfo.SIMCallMinuteEnable == true) return GetCallMinuteByDate(ConfigInfo.SIMCallMinuteDate, DeviceInfo?.CCID); else return 0; } }

        /// <summary>
        /// 获取当前SIM卡指定时间的通话次数
        /// </summary>
        public static int SIMCallCount { get { if (ConfigInfo.SIMCallCountEnable == true) return GetCallCountByHour(ConfigInfo.SIMCallCountHour, true, DeviceInfo?.CCID); else return 0; } }

        /// <summary>
        /// 获取当前SIM卡指定时间未接通的通话次数
        /// </summary>
        public static int SIMCallCountUnConnected { get { if (ConfigInfo.SIMCallCountEnable == true) return GetCallCountByHour(ConfigInfo.SIMCallCountHour, false, DeviceInfo?.CCID); else return 0; } }

        /// <summary>
        /// 获取当前SIM卡指定时间接通的通话次数
        /// </summary>
        public static int SIMCallCountConnected { get { return SIMCallCount - SIMCallCountUnConnected; } }

        /// <summary>
        /// Loaded lazily on first read and cached. Assigning null makes the next read query
        /// GetCallLogDetailList again. The setter raises no change notification, so bound views do
        /// not see a replaced list.
        /// </summary>
        public static List<CallLogDetail> CallLogDetailList
        {
            get
            {
                if (callLogDetailList == null)
                    callLogDetailList = GetCallLogDetailList();
                return callLogDetailList;
            }
            set => callLogDetailList = value;
        }

        public static Visibility IsShowLogTypeEnable { get => isShowLogTypeEnable; set { isShowLogTypeEnable = value; NotifyStaticPropertyChanged("IsShowLogTypeEnable"); } }

        /// <summary>
        /// Hidden rather than Collapsed keeps the element's layout space for device types other
        /// than EV850U and EV880U. This value is computed on every read and has no setter, so it is
        /// refreshed only when something announces its name, as VoiceShow does.
        /// </summary>
        public static Visibility IsShowSyncTimeEnable { get { if (DeviceInfo != null && (DeviceInfo.deviceType == DeviceType.EV850U || DeviceInfo.deviceType == DeviceType.EV880U)) return Visibility.Visible; else return Visibility.Hidden; } }

        /// <summary>
        /// The second notification uses the spelling "ManaulUpdateVisibility" because that is the
        /// property's actual name. Renaming either one requires changing this string.
        /// </summary>
        public static bool ManualUpdateEnable { get => manualUpdateEnable; set { manualUpdateEnable = value; NotifyStaticPropertyChanged("ManualUpdateEnable"); NotifyStaticPropertyChanged("ManaulUpdateVisibility"); } }

        /// <summary>
        /// Reads the backing field directly, so it always agrees with ManualUpdateEnable.
        /// </summary>
        public static Visibility ManaulUpdateVisibility { get { if (!manualUpdateEnable) return Visibility.Collapsed; else return Visibility.Visible; } }

        /// <summary>
        /// Each read of this property raises a change notification for IsShowSyncTimeEnable, which
        /// uses the same device-type test. A binding to VoiceShow is the shown way that property
        /// gets refreshed.
        /// </summary>
        public static Visibility VoiceShow { get { NotifyStaticPropertyChanged("IsShowSyncTimeEnable"); if (DeviceInfo != null && (DeviceInfo.deviceType == DeviceType.EV850U || DeviceInfo.deviceType == DeviceType.EV880U)) return Visibility.Visible; else return Visibility.Hidden; } }

        /// <summary>
        /// These language-based values are computed on each read and have no notifications of their
        /// own. IsChinaHide and IsUnChinaVis give the same result, as do IsChinaShow and
        /// IsChinaVis.
        /// </summary>
        public static Visibility IsChinaHide { get { if (Language != LanguageType.CN) return Visibility.Visible; else return Visibility.Collapsed; } }

        public static Visibility IsChinaShow { get { if (Language != LanguageType.CN) return Visibility.Collapsed; else return Visibility.Visible; } }

        public static bool IsChinaUnEnable { get { return Language != LanguageType.CN; } }

        public static bool IsChinaEnable { get { return Language == LanguageType.CN; } }

        public static Visibility IsUnChinaVis { get { if (Language != LanguageType.CN) return Visibility.Visible; else return Visibility.Collapsed; } }

        public static Visibility IsChinaVis { get { if (Language != LanguageType.CN) return Visibility.Collapsed; else return Visibility.Visible; } }

        public static string HelpResult { get => helpResult; set { helpResult = value; NotifyStaticPropertyChanged("HelpResult"); } }

        public static Visibility NewSMSEnabel { get => newSMSEnable; set { newSMSEnable = value; NotifyStaticPropertyChanged("NewSMSEnabel"); } }

        /// <summary>
        /// Setting the count also drives the badge visibility. Zero or a negative value gives
        /// Hidden, which keeps the badge's space in the layout.
        /// </summary>
        public static int NewSMSCount
        {
            get => newSMSCount; set
            {
                newSMSCount = value;
                if (newSMSCount > 0)
                    NewSMSEnabel = Visibility.Visible;
                else
                    NewSMSEnabel = Visibility.Hidden;
                NotifyStaticPropertyChanged("NewSMSCount");
                // NewSMSCountStr is derived from this count and is refreshed only through this
                // notification.
                NotifyStaticPropertyChanged("NewSMSCountStr");
            }
        }

        /// <summary>
        /// A count of 3 gives " +3". The leading space is part of the text.
        /// </summary>
        public static string NewSMSCountStr { get { return $" +{NewSMSCount}"; } }

        public static bool RecordBarEnable { get => recordBarEnable; set { recordBarEnable = value; NotifyStaticPropertyChanged("RecordBarEnable"); } }

        public static int RecordBarMaxValue { get => recordBarMaxValue; set { recordBarMaxValue = value; NotifyStaticPropertyChanged("RecordBarMaxValue"); } }

        public static int RecordBarValue { get => recordBarValue; set { recordBarValue = value; NotifyStaticPropertyChanged("RecordBarValue"); } }

        /// <summary>
        /// 控制用户账户显示状态
        /// </summary>
        public static Visibility IsShowUser { get { if (ProgramType != PType.Local) return Visibility.Visible; else return Visibility.Collapsed; } }

        /// <summary>
        /// 记录当前软件占单机还是网络版
        /// </summary>
        public static PType ProgramType { get => programType; set { programType = value; NotifyStaticPropertyChanged("ProgramType"); } }

        /// <summary>
        /// Created once on first read and reused afterwards. Because it builds a WPF window, the
        /// first read must happen on the UI thread. Its owner is whatever
        /// Application.Current.MainWindow is at that moment.
        /// </summary>
        public static DialKeyBoard DialKeyBoardForm
        {
            get
            {
                if (dialKeyBoardForm == null)
                {
                    dialKeyBoardForm = new DialKeyBoard();
                    dialKeyBoardForm.Owner = Application.Current.MainWindow;
                }
                return dialKeyBoardForm;
            }
        }

        /// <summary>
        /// 开关检测是否启用的指针
        /// </summary>
        public static bool RecordIsRun { get => recordIsRun; set { recordIsRun = value; NotifyStaticPropertyChanged("RecordIsRun"); } }

        /// <summary>
        /// 通话状态总数
        /// </summary>
        public static int CallTotalCount { get => callTotalCount; set { callTotalCount = value; NotifyStaticPropertyChanged("CallTotalCount"); } }

        /// <summary>
        /// 当前设备通话状态
        /// </summary>
        public static DeviceCallState DeviceCallStateInfo
        {
            get => deviceCallStateInfo; set
            {
                deviceCallStateInfo = value;
                NotifyStaticPropertyChanged("DeviceCallStateInfo");
                // The per-call properties below all read through DeviceCallStateInfo, so they are
                // announced here. When null is assigned, only DeviceCallStateInfo itself is
                // announced, and bindings keep the values they showed last.
                if (deviceCallStateInfo != null)
                {
                    NotifyStaticPropertyChanged("Type");
                    // Announcing Phone makes bound views read it again, and each read of Phone
                    // runs a contacts query.
                    NotifyStaticPropertyChanged("Phone");
                    NotifyStaticPropertyChanged("State");
                    NotifyStaticPropertyChanged("StartTime");
                    NotifyStaticPropertyChanged("TalkTime");
                    NotifyStaticPropertyChanged("TalkTimeHMS");
                    NotifyStaticPropertyChanged("IsCall");
                    NotifyStaticPropertyChanged("IsWait");
                    NotifyStaticPropertyChanged("WaitTime");
                }
            }
        }

        /// <summary>
        /// 获取指定的MC4设备当前绑定的未接电话
        /// </summary>
        public static void UpdateMC41UnConnectPhoneInfo()
        {
            try
            {
                // Channels 0 to 3 map to MC1 to MC4, and only the first device on each channel is
                // used. On channel 0, AS04 devices are skipped. DeviceList and deviceList refer to
                // the same collection.
                var mc1DeviceInfo = DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                var mc2DeviceInfo = deviceList.FirstOrDefault(t => t.Channels == 1);
                var mc3DeviceInfo = deviceList.FirstOrDefault(t => t.Channels == 2);
                var mc4DeviceInfo = deviceList.FirstOrDefault(t => t.Channels == 3);
                // The whole table is always read from the local SQLite store, whatever ProgramType
                // is.
                var tempdata = SQLiteCommon.GetDataTableBySql("select * from mc41unconnectphone");
                List<MC41UnConnectPhoneModel> list = new List<MC41UnConnectPhoneModel>();
                foreach (DataRow row in tempdata.Rows)
                {
                    MC41UnConnectPhoneModel unConnectPhoneModel = new MC41UnConnectPhoneModel();
                    unConnectPhoneModel.id = Convert.ToInt32(row["id"]);
                    unConnectPhoneModel.devicename = row["devicename"].ToString();
                    unConnectPhoneModel.phonelist = row["phonelist"].ToString();
                    list.Add(unConnectPhoneModel);
                }
                // If no device sits on a channel, that channel's MCxUnConnectPhone keeps its
                // previous value instead of being cleared.
                if (mc1DeviceInfo != null)
                {
                    // Rows with a blank phonelist are ignored. A device that only has blank rows
                    // therefore gets an empty string, not null.
                    var tempInfo = list.Where(t => t.devicename == mc1DeviceInfo.deviceName && !string.IsNullOrWhiteSpace(t.phonelist)).FirstOrDefault();
                    if (tempInfo != null)
                    {
                        MC1UnConnectPhone = tempInfo.phonelist;
                    }
                    else
                    {
                        MC1UnConnectPhone = string.Empty;
                    }
                }
                if (mc2DeviceInfo != null)
                {
                    var tempInfo = list.Where(t => t.devicename == mc2DeviceInfo.deviceName && !string.IsNullOrWhiteSpace(t.phonelist)).FirstOrDefault();
                    if (tempInfo != null)
                    {
                        MC2UnConnectPhone = tempInfo.phonelist;
                    }
                    else
                    {
                        MC2UnConnectPhone = string.Empty;
                    }
                }
                if (mc3DeviceInfo != null)
                {
                    var tempInfo = list.Where(t => t.devicename == mc3DeviceInfo.deviceName && !string.IsNullOrWhiteSpace(t.phonelist)).FirstOrDefault();
                    if (tempInfo != null)
                    {
                        MC3UnConnectPhone = tempInfo.phonelist;
                    }
                    else
                    {
                        MC3UnConnectPhone = string.Empty;
                    }
                }
                if (mc4DeviceInfo != null)
                {
                    var tempInfo = list.Where(t => t.devicename == mc4DeviceInfo.deviceName && !string.IsNullOrWhiteSpace(t.phonelist)).FirstOrDefault();
                    if (tempInfo != null)
                    {
                        MC4UnConnectPhone = tempInfo.phonelist;
                    }
                    else
                    {
                        MC4UnConnectPhone = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Channels already assigned before the failure
                // keep their new values, and the rest keep their old ones.
                WriteException(ex);
            }
        }

        /// <summary>
        /// 第1通道绑定的未接电话
        /// </summary>
        public static string MC1UnConnectPhone { get => mc1UnConnectPhone; set { mc1UnConnectPhone = value; NotifyStaticPropertyChanged("MC1UnConnectPhone"); } }

        /// <summary>
        /// 第2通道绑定的未接电话
        /// </summary>
        public static string MC2UnConnectPhone { get => mc2UnConnectPhone; set { mc2UnConnectPhone = value; NotifyStaticPropertyChanged("MC2UnConnectPhone"); } }

        /// <summary>
        /// 第3通道绑定的未接电话
        /// </summary>
        public static string MC3UnConnectPhone { get => mc3UnConnectPhone; set { mc3UnConnectPhone = value; NotifyStaticPropertyChanged("MC3UnConnectPhone"); } }

        /// <summary>
        /// 第4通道绑定的未接电话
        /// </summary>
        public static string MC4UnConnectPhone { get => mc4UnConnectPhone; set { mc4UnConnectPhone = value; NotifyStaticPropertyChanged("MC4UnConnectPhone"); } }

        /// <summary>
        /// 第1通道的SIM卡状态
        /// </summary>
        public static string MC1SIMSign { get => mc1SIMSign; set { mc1SIMSign = value; NotifyStaticPropertyChanged("MC1SIMSign"); NotifyStaticPropertyChanged("MC1SIMImage"); } }

        /// <summary>
        /// 第2通道的SIM卡状态
        /// </summary>
        public static string MC2SIMSign { get => mc2SIMSign; set { mc2SIMSign = value; NotifyStaticPropertyChanged("MC2SIMSign"); NotifyStaticPropertyChanged("MC2SIMImage"); } }

        /// <summary>
        /// 第3通道的SIM卡状态
        /// </summary>
        public static string MC3SIMSign { get => mc3SIMSign; set { mc3SIMSign = value; NotifyStaticPropertyChanged("MC3SIMSign"); NotifyStaticPropertyChanged("MC3SIMImage"); } }

        /// <summary>
        /// 第4通道的SIM卡状态
        /// </summary>
        public static string MC4SIMSign { get => mc4SIMSign; set { mc4SIMSign = value; NotifyStaticPropertyChanged("MC4SIMSign"); NotifyStaticPropertyChanged("MC4SIMImage"); } }

        /// <summary>
        /// 第1通道的运营商标识
        /// </summary>
        public static string MC1SIMServer { get => mc1SIMServer; set { mc1SIMServer = value; NotifyStaticPropertyChanged("MC1SIMServer"); } }

        /// <summary>
        /// 第2通道的运营商标识
        /// </summary>
        public static string MC2SIMServer { get => mc2SIMServer; set { mc2SIMServer = value; NotifyStaticPropertyChanged("MC2SIMServer"); } }

        /// <summary>
        /// 第3通道的运营商标识
        /// </summary>
        public static string MC3SIMServer { get => mc3SIMServer; set { mc3SIMServer = value; NotifyStaticPropertyChanged("MC3SIMServer"); } }

        /// <summary>
        /// 第4通道的运营商标识
        /// </summary>
        public static string MC4SIMServer { get => mc4SIMServer; set { mc4SIMServer = value; NotifyStaticPropertyChanged("MC4SIMServer"); } }

        /// <summary>
        /// 第1通道的callType
        /// </summary>
        public static string MC1Type { get => mc1Type; set { mc1Type = value; NotifyStaticPropertyChanged("MC1Type"); } }

        /// <summary>
        /// 第1通道当前通话的电话
        /// </summary>
        public static string MC1Phone { get => mc1Phone; set { mc1Phone = value; NotifyStaticPropertyChanged("MC1Phone"); } }
        /// <summary>
        /// 第1通道的callState
        /// </summary>
        public static string MC1State { get => mc1State; set { mc1State = value; NotifyStaticPropertyChanged("MC1State"); } }

        /// <summary>
        /// 第1通道的callStartTime
        /// </summary>
        public static string MC1StartTime { get => mc1StartTime; set { mc1StartTime = value; NotifyStaticPropertyChanged("MC1StartTime"); } }
        /// <summary>
        /// 第1通道的callTalkTime
        /// </summary>
        public static int MC1TalkTime { get => mc1TalkTime; set { mc1TalkTime = value; NotifyStaticPropertyChanged("MC1TalkTime"); } }

        /// <summary>
        /// 第1通道的callTalkTimeHMS
        /// </summary>
        public static string MC1TalkTimeHMS { get { return CommonExcute.SecondToHMS(MC1TalkTime.ToString()); } }
        /// <summary>
        /// 第2通道的callType
        /// </summary>
        public static string MC2Type { get => mc2Type; set { mc2Type = value; NotifyStaticPropertyChanged("MC2Type"); } }

        /// <summary>
        /// 第2通道当前通话的电话
        /// </summary>
        public static string MC2Phone { get => mc2Phone; set { mc2Phone = value; NotifyStaticPropertyChanged("MC2Phone"); } }

        /// <summary>
        /// 第2通道的CallState
        /// </summary>
        public static string MC2State { get => mc2State; set { mc2State = value; NotifyStaticPropertyChanged("MC2State"); } }

        /// <summary>
        /// 第2通道的CallStartTime
        /// </summary>
        public static string MC2StartTime { get => mc2StartTime; set { mc2StartTime = value; NotifyStaticPropertyChanged("MC2StartTime"); } }

        /// <summary>
        /// 第2通道的CallTalkTime
        /// </summary>
        public static int MC2TalkTime { get => mc2TalkTime; set { mc2TalkTime = value; NotifyStaticPropertyChanged("MC2TalkTime"); } }

        /// <summary>
        /// 第2通道的CallTalkTimeHMS
        /// </summary>
        public static string MC2TalkTimeHMS { get { return CommonExcute.SecondToHMS(MC2TalkTime.ToString()); } }

        /// <summary>
        /// 第3通道的callType
        /// </summary>
        public static string MC3Type { get => mc3Type; set { mc3Type = value; NotifyStaticPropertyChanged("MC3Type"); } }

        /// <summary>
        /// 第3通道当前通话的电话
        /// </summary>
        public static string MC3Phone { get => mc3Phone; set { mc3Phone = value; NotifyStaticPropertyChanged("MC3Phone"); } }

        /// <summary>
        /// 第3通道的CallState
        /// </summary>
        public static string MC3State { get => mc3State; set { mc3State = value; NotifyStaticPropertyChanged("MC3State"); } }

        /// <summary>
        /// 第3通道的CallStartTime
        /// </summary>
        public static string MC3StartTime { get => mc3StartTime; set { mc3StartTime = value; NotifyStaticPropertyChanged("MC3StartTime"); } }

        /// <summary>
        /// 第3通道的CallTalkTime
        /// </summary>
        public static int MC3TalkTime { get => mc3TalkTime; set { mc3TalkTime = value; NotifyStaticPropertyChanged("MC3TalkTime"); } }

        /// <summary>
        /// 第3通道的CallTalkTimeHMS
        /// </summary>
        public static string MC3TalkTimeHMS { get { return CommonExcute.SecondToHMS(MC3TalkTime.ToString()); } }

        /// <summary>
        /// 第4通道的callType
        /// </summary>
        public static string MC4Type { get => mc4Type; set { mc4Type = value; NotifyStaticPropertyChanged("MC4Type"); } }

        /// <summary>
        /// 第4通道当前通话的电话
        /// </summary>
        public static string MC4Phone { get => mc4Phone; set { mc4Phone = value; NotifyStaticPropertyChanged("MC4Phone"); } }

        /// <summary>
        /// 第4通道的CallState
        /// </summary>
        public static string MC4State { get => mc4State; set { mc4State = value; NotifyStaticPropertyChanged("MC4State"); } }

        /// <summary>
        /// 第4通道的CallStartTime
        /// </summary>
        public static string MC4StartTime { get => mc4StartTime; set { mc4StartTime = value; NotifyStaticPropertyChanged("MC4StartTime"); } }

        /// <summary>
        /// 第4通道的CallTalkTime
        /// </summary>
        public static int MC4TalkTime { get => mc4TalkTime; set { mc4TalkTime = value; NotifyStaticPropertyChanged("MC4TalkTime"); } }

        /// <summary>
        /// 第4通道的CallTalkTimeHMS
        /// </summary>
        public static string MC4TalkTimeHMS { get { return CommonExcute.SecondToHMS(MC4TalkTime.ToString()); } }

        /// <summary>
        /// 设备通话类型
        /// </summary>
        public static string Type { get => DeviceCallStateInfo?.type; }

        /// <summary>
        /// 设备通话电话号码
        /// </summary>
        public static string Phone
        {
            get
            {
                // The number is masked only when hidden numbers may not be viewed, the user is not
                // an admin, and the first matching contact has smartphoneisowncreate equal to
                // "false", compared case-insensitively. In every other case the raw number is
                // returned.
                var temp = DeviceCallStateInfo?.phone;
                if (!string.IsNullOrWhiteSpace(temp) && !IsLookHideNumber)
                {
                    // Doubling single quotes keeps the number inside the quoted SQL literal. For
                    // example, a'b becomes a''b.
                    var safePhone = temp.Replace("'", "''");
                    List<string> ww = new List<string>();
                    // Each custom phone column adds an extra OR match. With one column tel2 and
                    // number 123, the condition becomes (phone = '123'  or tel2 = '123').
                    foreach (var k in GlobalDBList.DiyPhoneColumnsList)
                    {
                        ww.Add($"{k} = '{safePhone}'");
                    }

                    string sql = $"select * from contactsinfo where (phone = '{safePhone}' {(ww.Count > 0 ? " or " + string.Join(" or ", ww) : "")})";
                    // Non-admins only see contacts owned by their own user id. UserMember is
                    // appended verbatim as one more OR condition.
                    if (!IsAdmin) { sql = $"select * from contactsinfo where (phone = '{safePhone}' {(ww.Count > 0 ? " or " + string.Join(" or ", ww) : "")}) and (userid={LoginUser.ID} {(!string.IsNullOrWhiteSpace(UserMember) ? " or " + UserMember : "")})"; }
                    // The local edition queries SQLite; any other ProgramType queries the LAN
                    // database.
                    var dt = ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : LanDBCommon.GetDataTable(sql);
                    if (dt != null && dt.Rows.Count > 0 && !IsAdmin && !IsLookHideNumber && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                    {
                        return GetHideNumber(temp);
                    }
                }
                // This reads DeviceCallStateInfo again instead of reusing temp.
                return DeviceCallStateInfo?.phone;
            }
        }

        /// <summary>
        /// 设备通话状态(0.未通话 1.已挂断 2.已拨打 3.未接通  4.已接通)
        /// </summary>
        public static string State { get => DeviceCallStateInfo?.state; }

        /// <summary>
        /// 开始通话时间
        /// </summary>
        public static string StartTime { get => DeviceCallStateInfo?.startTime; }

        /// <summary>
        /// 通话时长
        /// </summary>
        public static int TalkTime { get { return DeviceCallStateInfo != null ? DeviceCallStateInfo.talkTime : 0; } }

        /// <summary>
        /// 通话时长 时分秒格式
        /// </summary>
        public static string TalkTimeHMS { get { return CommonExcute.SecondToHMS(TalkTime.ToString()); } }

        /// <summary>
        /// 通话计时器
        /// </summary>
        public static DispatcherTimer Timer { get => DeviceCallStateInfo.Timer; }

        /// <summary>
        /// 判断是否正在通话
        /// </summary>
        public static bool IsCall { get { return DeviceCallStateInfo != null && DeviceCallStateInfo.isCall; } }

        /// <summary>
        /// 判断是否正在等待通话
        /// </summary>
        public static bool IsWait { get { return DeviceCallStateInfo != null && DeviceCallStateInfo.isWait; } }

        /// <summary>
        /// 等待通话时间
        /// </summary>
        public static int WaitTime { get { return DeviceCallStateInfo != null ? DeviceCallStateInfo.waitTime : 0; } }

        /// <summary>
        /// 设备通话状态列表
        /// </summary>
        public static List<DeviceCallState> DeviceCallStateList { get => deviceCallStateList; set { deviceCallStateList = value; NotifyStaticPropertyChanged("DeviceCallStateList"); } }

        /// <summary>
        /// 自动拨号呼叫状态列表
        /// </summary>
        public static List<AutoCallState> AutoCallList { get => autoCallList; set { autoCallList = value; NotifyStaticPropertyChanged("AutoCallList"); } }

        /// <summary>
        /// 自动拨号呼叫状态信息
        /// </summary>
        public static AutoCallState AutoCallStateInfo
        {
            get => autoCallStateInfo; set
            {
                autoCallStateInfo = value;

                // The start and stop enables for both auto dial and polling depend on this object,
                // so they are all announced whenever it is replaced.
                NotifyStaticPropertyChanged("AutoCallStateInfo");
                NotifyStaticPropertyChanged("StartAutoEnable");
                NotifyStaticPropertyChanged("StopAutoEnable");
                NotifyStaticPropertyChanged("StartPollingEnable");
                NotifyStaticPropertyChanged("StopPollingEnable");
            }
        }

        /// <summary>
        /// 判断是否开启了检测轮询
        /// </summary>
        public static bool IsStartPolling
        {
            get => isStartPolling;
            set
            {
                // The same four enables also depend on IsStartPolling, so changing it must
                // announce them as well.
                isStartPolling = value;
                NotifyStaticPropertyChanged("IsStartPolling");
                NotifyStaticPropertyChanged("StartPollingEnable");
                NotifyStaticPropertyChanged("StopPollingEnable");
                NotifyStaticPropertyChanged("StartAutoEnable");
                NotifyStaticPropertyChanged("StopAutoEnable");
            }
        }

        /// <summary>
        /// 开始轮询
        /// </summary>
        public static bool StartPollingEnable { get { return !IsStartPolling && AutoCallStateInfo?.isStartAutoCall == false; } }

        /// <summary>
        /// 停止轮询
        /// </summary>
        public static bool StopPollingEnable { get { return IsStartPolling && AutoCallStateInfo?.isStartAutoCall == false; } }

        /// <summary>
        /// 开始自动拨打
        /// </summary>
        public static bool StartAutoEnable { get { return AutoCallStateInfo != null && (AutoCallStateInfo.isStartAutoCall == false && DeviceInfo?.IsPolling == false); } }

        /// <summary>
        /// 停止自动拨打
        /// </summary>
        public static bool StopAutoEnable { get { return AutoCallStateInfo != null && (AutoCallStateInfo.isStartAutoCall == true && DeviceInfo?.IsPolling == false); } }

        /// <summary>
        /// 当前选中的呼叫号码
        /// </summary>
        public static CallNumber SelectedCallNumber { get => selectedCallNumber; set { selectedCallNumber = value; NotifyStaticPropertyChanged("SelectedCallNumber"); } }

        /// <summary>
        /// 呼叫号列表
        /// </summary>
        public static ObservableCollection<CallNumber> CallNumberList { get => callNumberList; set { callNumberList = value; NotifyStaticPropertyChanged("CallNumberList"); } }

        /// <summary>
        /// 总呼叫号码
        /// </summary>
        public static int CallNumberTotalCount { get => callNumberTotalCount; set { callNumberTotalCount = value; NotifyStaticPropertyChanged("CallNumberTotalCount"); } }

        /// <summary>
        /// 已拨打
        /// </summary>
        public static int CallNumberAlreadyDialCount { get => callNumberAlreadyDialCount; set { callNumberAlreadyDialCount = value; NotifyStaticPropertyChanged("CallNumberAlreadyDialCount"); } }

        /// <summary>
        /// 已接听+已挂断
        /// </summary>
        public static int HmdCount { get => hmdCount; set { hmdCount = value; NotifyStaticPropertyChanged("HmdCount"); } }

        /// <summary>
        /// 未拨打
        /// </summary>
        public static int CallNumberNotDialCount { get => callNumberNotDialCount; set { callNumberNotDialCount = value; NotifyStaticPropertyChanged("CallNumberNotDialCount"); } }

        /// <summary>
        /// Both DialKeyEnable and CPSCEnable are shown unless IsWebsocketVersion is exactly true,
        /// so a null setting counts as the non-websocket build.
        /// </summary>
        public static Visibility DialKeyEnable { get { if (ConfigInfo.IsWebsocketVersion != true) return Visibility.Visible; else return Visibility.Collapsed; } }

        public static Visibility CPSCEnable { get { if (ConfigInfo.IsWebsocketVersion != true) return Visibility.Visible; else return Visibility.Collapsed; } }

        #endregion 语言

        /// <summary>
        /// The title reads as name, version, then edition. In a non-websocket network build it
        /// looks like "&lt;system name&gt;  &lt;version&gt;  &lt;network edition&gt; - &lt;user
        /// name&gt;". In the websocket build the edition part is empty. If IsWebsocketVersion is
        /// null, the title uses the non-websocket name but still leaves the edition part empty,
        /// because neither == true nor == false matches. The version has the four-part
        /// Major.Minor.Build.Revision form.
        /// </summary>
        public static string TitleString { get { return $"{(ConfigInfo.IsWebsocketVersion == true ? GetStringByName("dianhuazhushou") : GetStringByName("dianhuaguanlixitong"))}  {Assembly.GetExecutingAssembly().GetName().Version.ToString()}  {(ConfigInfo.IsWebsocketVersion == false ? (ProgramType == PType.Local ? GetStringByName("danjiban") : GetStringByName("wangluoban") + $" - {LoginUser.UserName}") : "")}"; } }

        public static ObservableCollection<DeviceInfo> DeviceList
        {
            get => deviceList; set
            {
                // The order matters. The field is stored and announced first, so that
                // InitAllDeviceList and the steps after it see the new collection.
                deviceList = value;
                NotifyStaticPropertyChanged("DeviceList");

                InitAllDeviceList();
                // Operator info is loaded on a background task only for a non-empty list. The
                // setter does not wait for it or observe its exceptions.
                if (value?.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        InitOperatorInfo();
                    });
                }

                // CurrASState == -1 means the current audio-switch channel has not been read yet,
                // so the native query runs at most until one call succeeds.
                if (IsASConnected && CurrASState == -1)
                {
                    IntPtr v = default(IntPtr);
                    CommonExcute.WriteLog($"Send AudioSwich_GetCurChannel");
                    // The SDK fills v with a pointer to an AudioSwitch structure, which is read
                    // only when the call returns true.
                    var k = SmartPhoneBoxSDK.AudioSwich_GetCurChannel(ref v);
                    CommonExcute.WriteLog("Return AudioSwich_GetCurChannel " + k.ToString());
                    if (k == true)
                    {
                        CurrASState = ((AudioSwitch)Marshal.PtrToStructure(v, typeof(AudioSwitch))).cur_id;
                    }
                }
                if (ConfigInfo.DeviceMultiEnable == false)
                {
                    // These device types never count toward the single-device limit. The warning
                    // appears when two or more devices of any other type are present while
                    // multiple devices are disabled.
                    if (DeviceList.Count(t => !(t.deviceType == DeviceType.EV710U || t.deviceType == DeviceType.CB08 || t.deviceType == DeviceType.CB16 || t.deviceType == DeviceType.AS04 || t.deviceType == DeviceType.EV710MC || t.deviceType == DeviceType.EV780MC || t.deviceType == DeviceType.AS03 || t.deviceType == DeviceType.MT7688)) > 1)
                    {
                        // Invoke is synchronous. The setter waits until the dispatcher has run the
                        // message call, and when it is already on the UI thread the call runs
                        // inline.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi73"), CommonExcute.GetStringByName("jinggao"));
                        });
                    }
                }
            }
        }

        public static ObservableCollection<DeviceInfo> SIMCBList { get => simCBList; set { simCBList = value; NotifyStaticPropertyChanged("SIMCBList"); } }
        public static ObservableCollection<DeviceInfo> AudioSwitchList { get => audioSwitchList; set { audioSwitchList = value; NotifyStaticPropertyChanged("AudioSwitchList"); } }
        public static ObservableCollection<DeviceInfo> BasicDeviceList { get => basicDeviceList; set { basicDeviceList = value; NotifyStaticPropertyChanged("BasicDeviceList"); } }
        public static List<SIMCBBindingModel> SIMCBBindingList { get => simCBBindingList; set { simCBBindingList = value; NotifyStaticPropertyChanged("SIMCBBindingList"); } }
    }
}
