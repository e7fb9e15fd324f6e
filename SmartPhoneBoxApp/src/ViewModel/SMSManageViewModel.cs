using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 短信管理: the newest stored message of each number (smstable; in LAN mode the user's own and
    /// Global.UserMember's), opened in the SMSInterface window. Messages on a box's SIM card are
    /// stored by ReadDevice when the box connects and when it reports a new one.
    /// </summary>
    public class SMSManageViewModel : ViewModelBase, INavigate
    {
        private static SMSManageViewModel current;
        private static bool refreshLocal;
        private ObservableCollection<SMSState> localSMSList;
        private SMSState selectedSMS;

        public SMSManageViewModel()
        {
            current = this;
            CommandSearch = new RelayCommand(Search);
            CommandOpen = new RelayCommand(Open);
        }

        public ICommand CommandSearch { get; set; }
        public ICommand CommandOpen { get; set; }

        /// <summary>
        /// Set when a send fails, since the stored message then changes state; the local list is
        /// reloaded to show it.
        /// </summary>
        public static bool RefreshLocal
        {
            get { return refreshLocal; }
            set
            {
                refreshLocal = value;
                if (value)
                {
                    current?.Search();
                }
            }
        }

        /// <summary>
        /// 刷新本地短信列表
        /// </summary>
        public void Search()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    refreshLocal = false;
                    string userWhere = Global.ProgramType == PType.LAN && !Global.IsLookAllSMS
                        ? $"(userid = {Global.LoginUser.ID} {(string.IsNullOrWhiteSpace(Global.UserMember) ? "" : " or " + Global.UserMember)})" : "1 = 1";
                    string sql = $"select a.*,(select name from contactsinfo b where b.phone = a.phone limit 1) as contactsname,(select count(*) from smstable c where c.phone = a.phone and c.isread <> '1' and {userWhere}) as unread " +
                        $"from smstable a where a.id in (select max(id) from smstable where {userWhere} group by phone) order by a.datetime desc";
                    DataTable dt = Global.ProgramType == PType.LAN ? Global.LanDBCommon.GetDataTable(sql) : SQLiteCommon.GetDataTableBySql(sql);
                    ObservableCollection<SMSState> list = new ObservableCollection<SMSState>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new SMSState()
                        {
                            index = list.Count + 1,
                            id = Convert.ToInt32(dr["id"]),
                            phone = dr["phone"].ToString(),
                            valuephone = dr["phone"].ToString(),
                            content = dr["content"].ToString(),
                            datetime = dr["datetime"].ToString(),
                            type = dr["type"].ToString(),
                            isread = dr["isread"].ToString(),
                            contactsname = dr["contactsname"].ToString(),
                            unread = Convert.ToInt32(dr["unread"]),
                            devicename = dr["devicename"].ToString(),
                            ccid = dr["ccid"].ToString(),
                        });
                    }
                    LocalSMSList = list;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 打开短信会话
        /// </summary>
        private void Open()
        {
            try
            {
                if (SelectedSMS == null || !Global.IsReadSMS) return;
                SMSInterface form = Global.GetSMSModel(SelectedSMS.valuephone, -1, "");
                form.Owner = Application.Current.MainWindow;
                form.ShowDialog();
                // Opening the conversation marks its messages read.
                Global.UpdateNewSMS();
                Search();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 读取设备SIM卡短信并存入本地: SMS_Count gives how many the card holds, each SMSRecord_t is
        /// read by its index and stored as a received, unread message (type 0) unless the same
        /// number, time and text is stored already, since the card keeps what was read before.
        /// Runs on the caller's thread so that the unread count read afterwards includes them.
        /// Websocket boxes have no SDK store and are skipped.
        /// </summary>
        public void ReadDevice(DeviceInfo deviceInfo)
        {
            try
            {
                if (deviceInfo == null || CommonExcute.IsWsDevice(deviceInfo)) return;
                List<SMSState> list = new List<SMSState>();
                lock (RealTimeState.SDKLock)
                {
                    IntPtr ptr = IntPtr.Zero;
                    CommonExcute.WriteLog($"Send GetSMSCount_Multi({deviceInfo.deviceName},IntPtr)");
                    bool result = SmartPhoneBoxSDK.GetSMSCount_Multi(deviceInfo.deviceName, ref ptr);
                    CommonExcute.WriteLog("Return GetSMSCount_Multi " + result);
                    if (!result) return;
                    SMS_Count count = (SMS_Count)Marshal.PtrToStructure(ptr, typeof(SMS_Count));
                    SmartPhoneBoxSDK.Free(ptr);
                    for (byte i = 0; i < count.usedCount; i++)
                    {
                        ptr = IntPtr.Zero;
                        if (!SmartPhoneBoxSDK.GetSMSRecord_Multi(deviceInfo.deviceName, i, ref ptr)) continue;
                        SMSRecord_t record = (SMSRecord_t)Marshal.PtrToStructure(ptr, typeof(SMSRecord_t));
                        SmartPhoneBoxSDK.Free(ptr);
                        list.Add(new SMSState()
                        {
                            phone = record.number,
                            datetime = DateTime.TryParse(record.time, out DateTime time) ? time.ToString("yyyy-MM-dd HH:mm:ss") : record.time,
                            content = record.type == 1 ? HexToText(record.content) : record.content,
                            type = "0",
                            isread = "0",
                        });
                    }
                }
                if (Global.ProgramType == PType.LAN)
                {
                    List<SMSState> stored = Global.LanDBCommon.GetList<SMSState>();
                    foreach (var item in list.Where(t => !stored.Any(p => p.userid == Global.LoginUser.ID && p.phone == t.phone && p.datetime == t.datetime && p.content == t.content)))
                    {
                        item.userid = Global.LoginUser.ID;
                        Global.LanDBCommon.Insert(item);
                    }
                }
                else
                {
                    foreach (var item in list)
                    {
                        // A parameter belongs to one command, so each statement gets its own.
                        Func<SQLiteParameter[]> values = () => new[] { new SQLiteParameter("@phone", item.phone), new SQLiteParameter("@datetime", item.datetime), new SQLiteParameter("@content", item.content) };
                        if (Convert.ToInt32(SQLiteCommon.GetDataTableBySql("select count(*) from smstable where phone = @phone and datetime = @datetime and content = @content", values()).Rows[0][0]) == 0)
                        {
                            SQLiteCommon.ExecuteSql("insert into smstable(phone,content,datetime,type,isread,ispush,devicename,ccid) values(@phone,@content,@datetime,'0','0','0',@devicename,@ccid)",
                                values().Concat(new[] { new SQLiteParameter("@devicename", deviceInfo.deviceName), new SQLiteParameter("@ccid", deviceInfo.CCID) }).ToArray());
                        }
                    }
                }
                Global.UpdateNewSMS();
                Search();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Type 1 records carry their text as the hex of its UCS-2 (big-endian) code; text that is
        /// not hex is shown as it is.
        /// </summary>
        private static string HexToText(string hex)
        {
            try
            {
                return Encoding.BigEndianUnicode.GetString(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
            }
            catch (FormatException)
            {
                return hex;
            }
        }

        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            Search();
        }

        public ObservableCollection<SMSState> LocalSMSList
        {
            get { return localSMSList; }
            set
            {
                localSMSList = value;
                RaisePropertyChanged("LocalSMSList");
            }
        }

        public SMSState SelectedSMS
        {
            get { return selectedSMS; }
            set
            {
                selectedSMS = value;
                RaisePropertyChanged("SelectedSMS");
            }
        }
    }
}
