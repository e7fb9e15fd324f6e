/*
 * Holds the application-wide static state that WPF views bind to, and the startup routines that
 * load lookup tables and start background polling loops. Each bound property setter stores its
 * value and raises StaticPropertyChanged with the property's name, which is how bindings to static
 * members learn of a change. The Init methods read SQLite or the shared entity database into
 * static lists. The Listen and Check methods run waiting or endless loops on thread-pool tasks and
 * show every dialog on the UI thread through Application.Current.Dispatcher.Invoke. The LAN
 * listeners can end the program through CommonExcute.ExitSystem, and the MC41 reset and settings
 * reads take RealTimeState.SDKLock.
 */
using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Collections.ObjectModel;
using WpfUIKit.Controls;
using System.Threading.Tasks;
using WpfUIKit;
using System.Data;
using System.ComponentModel;
using SmartPhoneBoxApp.View;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// 加载中消息 绑定使用
        /// </summary>
        public static bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Setter pattern shared by the bound properties in this file: the field is written
                // first and the notification raised after, so a binding that re-reads on the event
                // already sees the new value. The event is raised even when the value has not
                // changed.
                isBusy = value;
                // The string must match the property name exactly, or bindings to this property
                // keep showing the old value.
                NotifyStaticPropertyChanged("IsBusy");
            }
        }


        /// <summary>
        /// 加载中消息 绑定使用
        /// </summary>
        public static String BusyIndicateMsg
        {
            get { return busyIndicateMsg; }
            set
            {
                busyIndicateMsg = value;
                NotifyStaticPropertyChanged("BusyIndicateMsg");
            }
        }

        /// <summary>
        /// 加载中进度 绑定使用
        /// </summary>
        public static double IndicateProgressValue
        {
            get { return indicateProgressValue; }
            set
            {
                indicateProgressValue = value;
                NotifyStaticPropertyChanged("IndicateProgressValue");
            }
        }

        /// <summary>
        /// 公网IP 绑定使用
        /// </summary>
        public static string PublicNetworkIP
        {
            get { return publicNetworkIP; }
            set
            {
                publicNetworkIP = value;
                NotifyStaticPropertyChanged("PublicNetworkIP");
            }
        }

        //新增: 定义页面绑定的PropertyChanged 静态事件.
        //因为view绑定的是类的静态(Static)属性.
        public static event System.EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        //新增: 静态类激发的PropertyChanged事件
        public static void NotifyStaticPropertyChanged(string propertyName)
        {
            // With no handler attached nothing is raised, so setting a property before any view
            // subscribes just stores the value.
            if (null != StaticPropertyChanged)
            {
                // Sender is null because the properties are static and there is no instance to
                // pass.
                StaticPropertyChanged(null, new PropertyChangedEventArgs(propertyName));
            }
        }


        #region 更新信息相关
        /// <summary>
        /// 检查更新信息相关 By UpdateInfoDevice
        /// </summary>
        static void CheckUpdateInfoDevice()
        {
            // Runs on a thread-pool task so the wait below does not block the caller.
            Task.Factory.StartNew(() =>
            {
                // The lock is held for the whole wait and check, so a second call runs its check
                // only after the first one finishes.
                lock (UpdateInfoDeviceLock)
                {
                    // Polls once a second until UpdateInfoDeviceList is assigned, for example by
                    // InitUpdateInfoDevice; an empty list ends the wait, and only null keeps it
                    // going.
                    while (true)
                    {
                        if (UpdateInfoDeviceList != null)
                        {
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                        }

                    }

                    try
                    {
                        if (DeviceList != null)
                        {
                            foreach (DeviceInfo item in DeviceList)
                            {
                                // Takes the first rule for this product whose DeviceLikeName
                                // appears inside the device name, ignoring case; for example a
                                // rule with DeviceLikeName "mc41" matches a device named "MC41-A".
                                var UpdateInfoDevice = UpdateInfoDeviceList.FirstOrDefault(t => t.ProductName.ToLower() == "SmartPhoneBoxApp".ToLower() && item.deviceName.ToLower().Contains(t.DeviceLikeName.ToLower()));
                                if (UpdateInfoDevice != null)
                                {
                                    Version currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                                    if (new Version(UpdateInfoDevice.MinimumVersion) > currentVersion && !updateIsShow)
                                    {
                                        CommonExcute.WriteLog("提示更新 By UpdateInfo_Device");
                                        // Invoke blocks this task until the user answers, so with
                                        // several matching devices the questions come one after
                                        // another; answering No leaves updateIsShow false, so the
                                        // next matching device asks again.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            if (MessageBox.Show(CommonExcute.GetStringByName("faxianxinbanchengxushifougengxin"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                            {
                                                // The flag is raised only around the modal
                                                // ShowDialog, which returns when the update window
                                                // closes.
                                                updateIsShow = true;
                                                UpdatePage updatePage = new UpdatePage(false, 1);
                                                updatePage.ShowDialog();
                                                updateIsShow = false;
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// 初始化更新信息设备表
        /// </summary>
        static void InitUpdateInfoDevice()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Filters by product name ignoring case; when the read throws, the list keeps
                    // its earlier value, and if that was null CheckUpdateInfoDevice keeps waiting.
                    UpdateInfoDeviceList = App.entityCommon.GetList<UpdateInfo_Device>().Where(t => t.ProductName.ToLower() == "SmartPhoneBoxApp".ToLower()).ToList();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
        #endregion

        /// <summary>
        /// 初始化SIMCB绑定信息
        /// </summary>
        static void InitSIMCBBinding()
        {
            try
            {
                // Reads every row of the simcbbinding table; only the simcbname and devicename
                // columns are kept.
                DataTable dataTable = SQLiteCommon.GetDataTableBySql(string.Format("select * from simcbbinding"));
                List<SIMCBBindingModel> list = new List<SIMCBBindingModel>();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    SIMCBBindingModel simcbModel = new SIMCBBindingModel();
                    simcbModel.simcbname = dataRow["simcbname"].ToString();
                    simcbModel.devicename = dataRow["devicename"].ToString();
                    list.Add(simcbModel);
                }
                // The list is built locally and assigned in one step, so readers of
                // SIMCBBindingList see either the earlier list or the complete new one; on an
                // exception the earlier list is kept.
                SIMCBBindingList = list;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 初始化使用中的设备信息
        /// </summary>
        static void InitOtherDeviceUseInfo()
        {
            try
            {
                DataTable dataTable = SQLiteCommon.GetDataTableBySql(string.Format("select * from otherdeviceuseinfo"));
                // Unlike InitSIMCBBinding, the shared list is replaced before it is filled, so it
                // is empty while rows are read and holds only the rows read so far if a conversion
                // throws.
                OtherDeviceUseInfoList = new List<OtherDeviceUseInfoModel>();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    OtherDeviceUseInfoModel otherDeviceUseInfoModel = new OtherDeviceUseInfoModel();
                    // Convert.ToInt32 throws on a DBNull or non-numeric id or cbcallcount, which
                    // ends the loop through the catch.
                    otherDeviceUseInfoModel.id = Convert.ToInt32(dataRow["id"]);
                    otherDeviceUseInfoModel.cbcallcount = Convert.ToInt32(dataRow["cbcallcount"]);
                    otherDeviceUseInfoModel.simcbname = dataRow["simcbname"].ToString();
                    OtherDeviceUseInfoList.Add(otherDeviceUseInfoModel);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public static string CCID
        {
            get
            {
                return ccid;
            }

            set
            {
                // Only a changed CCID triggers a phone-number lookup; setting the same value still
                // stores it and raises the notification.
                if (value != ccid)
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // The lookup runs on a background task, so CCID is already stored and
                        // notified before CCIDPhoneNumber changes.
                        Task.Factory.StartNew(() =>
                       {
                           CCIDPhoneInfo cCIDPhoneInfo = null;
                           try
                           {
                               // Backslashes and single quotes are doubled so the value can sit
                               // inside the quoted SQL literal; for example ab'c becomes ab''c.
                               string ccidValue = value.Replace("\\", "\\\\").Replace("'", "''");
                               cCIDPhoneInfo = App.entityCommon.GetListBySQL<CCIDPhoneInfo>($"select * from ccidphoneinfo where ccid = '{ccidValue}'").FirstOrDefault();
                           }
                           catch { }
                           // Becomes null when no row matches or the query throws, since the empty
                           // catch leaves cCIDPhoneInfo null.
                           CCIDPhoneNumber = cCIDPhoneInfo?.PhoneNumber;
                       });
                    }
                    else
                    {
                        // A blank or null CCID clears the number at once, with an empty string
                        // rather than null.
                        CCIDPhoneNumber = string.Empty;
                    }
                }
                ccid = value; NotifyStaticPropertyChanged("CCID");
            }
        }

        public static string CCIDPhoneNumber
        {
            get
            {
                return ccidPhoneNumber;
            }
            set
            {
                ccidPhoneNumber = value; NotifyStaticPropertyChanged("CCIDPhoneNumber");
            }
        }

        public static int CurrDayDialNumber
        {
            get
            {
                return currDayDialNumber;
            }
            set
            {
                currDayDialNumber = value; NotifyStaticPropertyChanged("CurrDayDialNumber");
            }
        }
        /// <summary>
        /// 监听服务端登录情况 局域网版使用
        /// </summary>
        static void ListenServerConnect()
        {
            // Outside the LAN edition no monitoring task is started.
            if (ProgramType == PType.LAN)
            {
                Task.Factory.StartNew(() =>
                  {
                      bool forecedLogout = false;
                      while (true)
                      {
                          try
                          {
                              // Checked every 10 seconds; one failed login starts the retry loop
                              // below.
                              if (!ftpCommon.Login())
                              {
                                  //用于判断是否尝试重连后仍然无法连接
                                  for (int i = 0; i < 10; i++)
                                  {
                                      CommonExcute.WriteLog($"FTP失去连接,尝试重连[{i + 1}]...");
                                      if (ftpCommon.Login())
                                      {
                                          CommonExcute.WriteLog($"FTP连接成功");
                                          forecedLogout = false;
                                          break;
                                      }
                                      else
                                      {
                                          // forecedLogout ends true only when all ten retries
                                          // fail, because a success resets it and breaks. For
                                          // example failures on tries 1 to 3 and a success on try
                                          // 4 leave it false; ten failures, each followed by a
                                          // one-second sleep, leave it true.
                                          forecedLogout = true;
                                      }

                                      System.Threading.Thread.Sleep(1000);
                                  }

                                  if (forecedLogout)
                                  {
                                      CommonExcute.WriteLog($"FTP失去连接,强制下线");
                                      string showMessage = $"{CommonExcute.GetStringByName("tishi34")} {CommonExcute.GetStringByName("ninbeiqiangzhixiaxian")}";
                                      // ExitSystem runs only after the dialog call has returned on
                                      // the UI thread.
                                      Application.Current.Dispatcher.Invoke(() =>
                                      {
                                          DialogWindow.ShowMessage(showMessage, CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                                      });
                                      CommonExcute.ExitSystem("Global.ListenServerConnect");
                                  }
                              }
                              System.Threading.Thread.Sleep(10000);
                          }
                          catch (Exception ex)
                          {
                              // Errors are logged and the loop carries on after the same 10-second
                              // pause, so the monitor does not end on an exception.
                              CommonExcute.WriteException(ex);
                              System.Threading.Thread.Sleep(10000);
                          }
                      }
                  });
            }
        }

        /// <summary>
        /// 监听登陆情况 局域网版使用
        /// </summary>
        static void ListenLogin()
        {
            if (ProgramType == PType.LAN)
            {
                Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        try
                        {
                            // Reads the LoginInfo row of the current user from the LAN database;
                            // its logintime is compared with Global.LoginTime below.
                            LoginInfo loginInfo = LanDBCommon.GetList<LoginInfo>().FirstOrDefault(t => t.userid == Global.LoginUser.ID);

                            User _currLoginUser = LanDBCommon.GetListBySQL<User>($"select * from user where id = {LoginUser.ID}").FirstOrDefault();
                            // A missing user row or IsEnable set to false forces this client out.
                            if(_currLoginUser == null || _currLoginUser.IsEnable == false)
                            {
                                CommonExcute.WriteLog($"被管理员强制下线");
                                string showmessage = CommonExcute.GetStringByName("ninbeiqiangzhixiaxian");
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(showmessage, CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 10);
                                });
                                CommonExcute.ExitSystem("Global.ListenLogin");
                            }

                            // A missing LoginInfo row never forces logout; only a logintime
                            // different from Global.LoginTime does, and loginInfo.ip names where
                            // that other login came from in both the log and the message.
                            if (loginInfo != null && loginInfo.logintime != Global.LoginTime)//他人登录将强制退出
                            {
                                CommonExcute.WriteLog($"IP:{loginInfo.ip} 登陆,程序强制下线");
                                string showmessage = $"{CommonExcute.GetStringByName("zhanghao")}:{LoginUser.UserName} {CommonExcute.GetStringByName("zai")} {CommonExcute.GetStringByName("ip")}:{loginInfo.ip} {CommonExcute.GetStringByName("shangdenglu")}\r\n{CommonExcute.GetStringByName("ninbeiqiangzhixiaxian")}";
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(showmessage, CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 10);
                                });
                                CommonExcute.ExitSystem("Global.ListenLogin");
                            }
                            // Checks run every three seconds, also after an exception.
                            System.Threading.Thread.Sleep(3000);
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                            System.Threading.Thread.Sleep(3000);
                        }
                    }

                });
            }
        }

        /// <summary>
        /// 开启SDK回调服务
        /// <para>适用于initialize 或 设备重新插拔后续</para>
        /// </summary>
        public static void RefreshCallback()
        {
            try
            {
                // An existing callback is kept and the call only waits one second; a new
                // DeviceNotifyCallBack_Multi wrapping DeviceReturnMessage is created only while
                // the field is null.
                if (deviceNotifyCallBack != null)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    // The delegate is held in a static field, which keeps it reachable while the
                    // field refers to it, so GC.Collect below does not reclaim it.
                    deviceNotifyCallBack = new DeviceNotifyCallBack_Multi(DeviceReturnMessage);
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Trace Level定义
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private static string _get_trace_level_string(TRACE_LEVEL_E level)
        {
            string level_string = string.Empty;
            try
            {
                // Maps a trace level to the label used in log text; any value outside the four
                // cases gives "Unknown".
                switch (level)
                {
                    case TRACE_LEVEL_E.TRACE_LEVEL_ERROR:
                        level_string = "Error";
                        break;
                    case TRACE_LEVEL_E.TRACE_LEVEL_SUCCEED:
                        level_string = "Succeed";
                        break;
                    case TRACE_LEVEL_E.TRACE_LEVEL_INFO:
                        level_string = "INFO";
                        break;
                    case TRACE_LEVEL_E.TRACE_LEVEL_DEBUG:
                        level_string = "Debug";
                        break;
                    default:
                        level_string = "Unknown";
                        break;
                }
                return level_string;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return level_string;
            }
        }

        /// <summary>
        /// Trace Mod定义
        /// </summary>
        /// <param name="trace_mod"></param>
        /// <returns></returns>
        private static string _get_trace_mod_string(TRACE_MOD_E trace_mod)
        {
            string mod = string.Empty;
            try
            {
                // Maps a trace module to its short label for log text; any value outside the seven
                // cases gives "Unknown".
                switch (trace_mod)
                {
                    case TRACE_MOD_E.TRACE_MOD_MOBILE_1:
                        mod = "Mod1";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_MOBILE_2:
                        mod = "Mod2";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_MP3:
                        mod = "MP3";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_DTMF:
                        mod = "DTMF";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_SLIC:
                        mod = "SLIC";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_CFG:
                        mod = "CFG";
                        break;
                    case TRACE_MOD_E.TRACE_MOD_CALL:
                        mod = "CALL";
                        break;
                    default:
                        mod = "Unknown";
                        break;
                }
                return mod;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return mod;
            }
        }


        /// <summary>
        /// 监听是否有提醒需要弹出 By WPF
        /// </summary>
        static void ListenTaskRemind()
        {
            // The whole loop sits inside one try, so an exception ends this polling task once it
            // has been logged.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    while (true)
                    {
                        // A null or empty TaskRemindList skips straight to the 3-second wait.
                        if (GlobalDBList.TaskRemindList != null && GlobalDBList.TaskRemindList.Count > 0)
                        {
                            // Picks reminders that are not yet done and whose RemindDateTime has
                            // passed. A reminder whose date cannot be read is not picked.
                            List<TaskRemindModel> taskRemindModels = GlobalDBList.TaskRemindList.Where(t => t.IsExcute == false && IsRemindDue(t)).ToList();
                            if (taskRemindModels.Count > 0)
                            {
                                foreach (var taskRemindModel in taskRemindModels)
                                {
                                    // A reminder that dials or sends SMS fires only while the
                                    // device is IDLE or HANGUP; a plain reminder fires in any
                                    // state. For example during a call a dial reminder is passed
                                    // over after a 3-second wait and the next due one is tried.
                                    if (DeviceInfo.deviceWorkState == DeivceWorkState.IDLE || DeviceInfo.deviceWorkState == DeivceWorkState.HANGUP || (!taskRemindModel.IsDial && !taskRemindModel.IsSendSMS))
                                    {
                                        // Marks the row done in SQLite before the notice is shown,
                                        // so the reload after the dialog no longer returns it as
                                        // pending.
                                        SQLiteCommon.ExecuteSql($"update taskremind set isexcute='{true}',excutedatetime='{DateTime.Now}' where id = {taskRemindModel.ID}");
                                        // Invoke waits for the modal notice to close and for
                                        // InitTaskRemindList to run on the UI thread, so only one
                                        // reminder is handled at a time.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            TaskRemindNotice taskRemindNotice = new TaskRemindNotice(taskRemindModel);
                                            taskRemindNotice.Owner = Application.Current.MainWindow;
                                            taskRemindNotice.ShowDialog();
                                            InitTaskRemindList();
                                        });
                                        System.Threading.Thread.Sleep(5000);
                                        // At most one reminder is shown per pass; the others are
                                        // found again on the next pass.
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(3000);
                                }
                            }
                        }

                        System.Threading.Thread.Sleep(3000);
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        private static bool IsRemindDue(TaskRemindModel taskRemindModel)
        {
            try
            {
                // Convert.ToDateTime parses with the current culture; a value it cannot parse is
                // logged and treated as not due.
                return Convert.ToDateTime(taskRemindModel.RemindDateTime) <= DateTime.Now;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 初始化 所有AS04 不包括SIMCB AS03
        /// </summary>
        public static void InitAllDeviceList()
        {
            try
            {
                // Types listed in CBList go to SIMCBList, AS03 and AS04 go to AudioSwitchList, and
                // every device in neither group goes to BasicDeviceList.
                ObservableCollection<DeviceInfo> SIMCBTempList = new ObservableCollection<DeviceInfo>(DeviceList.Where(t => CBList.Any(p => p == t.deviceType)));
                // Each collection is built in full and then assigned, so bindings receive a
                // complete new collection.
                SIMCBList = SIMCBTempList;

                ObservableCollection<DeviceInfo> AudioSwitchTempList = new ObservableCollection<DeviceInfo>(DeviceList.Where(t => t.deviceType == DeviceType.AS03 || t.deviceType == DeviceType.AS04));
                AudioSwitchList = AudioSwitchTempList;

                List<DeviceInfo> deviceInfos = DeviceList.Where(t => !(CBList.Any(p => p == t.deviceType)) && !(t.deviceType == DeviceType.AS03 || t.deviceType == DeviceType.AS04)).ToList();

                //用于 MC41接听拨号专用 循环需要
                if (MC41Connected && deviceInfos.Count == 4)
                {
                    string devicelistStr = string.Empty;
                    // With MC41 connected and exactly four basic devices, devicecyclic gets a
                    // default row when empty and its devicelist column is set to the device names
                    // in channel order.
                    System.Data.DataTable dataTable = (SQLiteCommon.GetDataTableBySql("select count(*) from devicecyclic"));
                    if (dataTable.Rows.Count > 0)
                    {
                        // Seeds count 1 and time 30 only when the table has no rows, so values
                        // saved later are kept.
                        if (Convert.ToInt32(dataTable.Rows[0][0]) == 0)
                            SQLiteCommon.ExecuteSql(string.Format("insert into devicecyclic(count,time) values('1','30')"));
                    }
                    // Sorts ascending by Channels and in place, so BasicDeviceList also takes this
                    // order; for example A (channel 2), B (0), C (3) and D (1) give "B,D,A,C" once
                    // the trailing comma is trimmed.
                    deviceInfos.Sort((x, y) => x.Channels.CompareTo(y.Channels));
                    foreach (var deviceInfo in deviceInfos)
                    {
                        devicelistStr += deviceInfo.deviceName + ",";
                    }
                    devicelistStr = devicelistStr.TrimEnd(',');
                    // The update has no WHERE clause, so every devicecyclic row gets the list;
                    // single quotes in names are doubled for the SQL literal.
                    SQLiteCommon.ExecuteSql(string.Format("update devicecyclic set devicelist = '{0}'", devicelistStr.Replace("'", "''")));
                }

                ObservableCollection<DeviceInfo> asTempList = new ObservableCollection<DeviceInfo>(deviceInfos);
                BasicDeviceList = asTempList;
                // These two names are notified after the lists are replaced, so bindings to them
                // re-read their values.
                NotifyStaticPropertyChanged("IsCBConnected");
                NotifyStaticPropertyChanged("IsASConnected");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 读取MC41设备信息里面的Sim密码(SimPin)
        /// </summary>
        static void InitMC41LanClientPara()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The count of four is the same MC41 condition used in InitAllDeviceList.
                    if (BasicDeviceList.Count == 4)
                    {
                        // The inner Any does not look at t, so this is true when an AS04 exists
                        // and any device in DeviceList reports Channels -1.
                        if (DeviceList.Any(t => t.deviceType == DeviceType.AS04 && DeviceList.Any(p => p.Channels == -1) == true))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shebeichushihuayichangjijiangzidongxiufu"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Question, null, 10);
                                // Runs on the UI thread after the message; the factory reset
                                // targets the first AS04 and is made under SDKLock so it does not
                                // overlap other SDK calls that take the lock.
                                DeviceInfo deviceInfo = DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.AS04);
                                CommonExcute.WriteLog($"MC41设备供应商信息读取异常,重新写入");
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"Send ResetToFactoryConfig_Multi({deviceInfo.deviceName})");
                                    bool result = SmartPhoneBoxSDK.ResetToFactoryConfig_Multi(deviceInfo.deviceName);
                                    CommonExcute.WriteLog($"Return ResetToFactoryConfig_Multi {result}");
                                }
                            });
                        }
                    }

                    // Waits until the LAN client settings enable a SIM PIN and four basic devices
                    // are present, writes the PIN once and stops; it also stops as soon as
                    // MC41Connected is false.
                    while (true)
                    {
                        if (ProgramType == PType.LAN)
                        {
                            if (LANClientPara.simpinenable && BasicDeviceList.Count == 4)
                            {
                                string simpin = LANClientPara.simpin;
                                for (int i = 0; i < BasicDeviceList.Count; i++)
                                {
                                    DeviceInfo deviceInfo = BasicDeviceList[i];
                                    IntPtr intPtr = new IntPtr();

                                    bool result = false;
                                    bool result1 = false;

                                    // Reads each device's settings up to ten times, three seconds
                                    // apart, taking SDKLock for each read.
                                    for (int j = 0; j < 10; j++)
                                    {
                                        lock (RealTimeState.SDKLock)
                                        {
                                            CommonExcute.WriteLog($"Send GetBasicSettings_Multi({deviceInfo.deviceName},IntPtr)");
                                            result = SmartPhoneBoxSDK.GetBasicSettings_Multi(deviceInfo.deviceName, ref intPtr);
                                            CommonExcute.WriteLog($"Return GetBasicSettings_Multi {result}");
                                        }
                                        if (result)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(3000);
                                        }
                                    }

                                    if (result)
                                    {
                                        // A successful read that returns a zero pointer leaves the
                                        // device unchanged.
                                        if (intPtr.ToInt64() != 0)
                                        {
                                            // The native struct is copied into a managed
                                            // BasicSettings before Free releases the SDK buffer,
                                            // so the copy stays usable.
                                            BasicSettings basicSettings = (BasicSettings)Marshal.PtrToStructure(intPtr, typeof(BasicSettings));
                                            SmartPhoneBoxSDK.Free(intPtr);
                                            basicSettings.sim_pin = simpin;
                                            // Writes the settings back with only sim_pin changed,
                                            // up to three tries one second apart; a device that
                                            // still fails is left as it is and the loop moves on.
                                            for (int j = 0; j < 3; j++)
                                            {
                                                CommonExcute.WriteLog($"Send SetBasicSettings_Multi({deviceInfo.deviceName},BasicSettings)");
                                                result1 = SmartPhoneBoxSDK.SetBasicSettings_Multi(deviceInfo.deviceName, basicSettings);
                                                CommonExcute.WriteLog($"Return SetBasicSettings_Multi {result1}");
                                                if (result1)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    System.Threading.Thread.Sleep(1000);
                                                }
                                            }
                                        }
                                    }
                                }
                                // One pass over the four devices ends the task, whether or not
                                // every write succeeded.
                                break;
                            }
                            else
                            {
                                if (MC41Connected == false)
                                {
                                    break;
                                }
                                // Re-checks once a second while MC41 stays connected, so a later
                                // change to LANClientPara or to the device list is picked up.
                                System.Threading.Thread.Sleep(1000);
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
        public static System.Windows.Visibility AutoRepairEnable
        {
            get
            {
                return autoRepairEnable;
            }
            set
            {
                // Stores the visibility and notifies like the other bound properties, so views can
                // show or hide the auto-repair element.
                autoRepairEnable = value;
                NotifyStaticPropertyChanged("AutoRepairEnable");
            }
        }

        public static System.Windows.Visibility LANShowEnable
        {
            get
            {
                // Computed from ProgramType on each read; with no setter, nothing here raises a
                // change notification for it.
                if (ProgramType == PType.LAN)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 服务端模式隐藏接收端 (LAN)
        /// </summary>
        public static System.Windows.Visibility LocalShowEnable
        {
            get
            {
                // Reads the programType field directly and is Visible only for PType.Local, the
                // counterpart of LANShowEnable.
                if (programType == PType.Local)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// SMS直接返回结果列表
        /// </summary>
        public static List<ServerResult> WsResultList { get => wsResultList; set => wsResultList = value; }
    }
}
