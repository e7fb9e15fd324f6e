/*
 * Pages through contact rows from the LAN database, filtered by search criteria, and lets the user
 * delete, reclaim or assign the checked rows. Search turns the bound filter properties into
 * whereStr, then Init runs UpdatePage, which builds globalSQL from whereStr, counts matches, sets
 * DataCount and TotalPage and resets CurrPage to 1. Init then runs Query, which loads one page
 * with ExcuteQuery and swaps ContactsInfoList on the UI dispatcher. Paging and the bulk actions
 * reuse the stored globalSQL, so UpdatePage must have run before them. Long work runs on
 * background tasks that report through Global.IsBusy, BusyIndicateMsg and IndicateProgressValue,
 * and each bulk action reloads the current page when it ends.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WpfUIKit;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    /// <summary>
    /// Keeps no lock of its own: the background tasks read ContactsInfoList and write the shared
    /// Global busy and progress fields directly.
    /// </summary>
    public class ContactsManageViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否选中呼叫记录
        /// </summary>
        private bool isSelectCalllog;
        /// <summary>
        /// 数据总数
        /// </summary>
        private int dataCount;

        /// <summary>
        /// 总页数
        /// </summary>
        private int totalPage;

        /// <summary>
        /// 用户列表数据
        /// </summary>
        private ObservableCollection<ContactsInfoState> contactsInfoList;


        /// <summary>
        /// Free-text filters. Search matches each one as a substring with LIKE '%…%' after
        /// EscapeSql, and skips it when it is null or whitespace.
        /// </summary>
        private string userName;
        private string name;
        private string phone;

        /// <summary>
        /// Owner filter pair. Search checks IsUser first, so UnUser counts only when IsUser is
        /// false.
        /// </summary>
        private bool isUser;
        private bool unUser;

        /// <summary>
        /// Dial-state filter pair, resolved the same way: IsCall wins over IsUnCall.
        /// </summary>
        private bool isCall;
        private bool isUnCall;

        /// <summary>
        /// Talk-state filter pair. Connected wins over UnConnected.
        /// </summary>
        private bool connected;
        private bool unConnected;

        private string aiResult;

        /// <summary>
        /// Gate whether StartTime and EndTime add a bound on importdatetime; while false, the dates
        /// are ignored.
        /// </summary>
        private bool startTimeEnable;
        private bool endTimeEnable;

        /// <summary>
        /// Adds userid = -2 with AND, on top of any other owner filter.
        /// </summary>
        private bool isPublicUser;
        

        /// <summary>
        /// Filter conditions joined by " and ", without the WHERE keyword. An empty string means no
        /// filter. Search writes it and UpdatePage reads it.
        /// </summary>
        string whereStr = string.Empty;

        string calllogWhereStr = string.Empty;

        /// <summary>
        /// 每页数量
        /// </summary>
        int pageSize = 40;

        /// <summary>
        /// Shared FROM/JOIN/WHERE tail, built by UpdatePage. The count query and every page query
        /// use it, so both see the same filter. It stays empty until UpdatePage runs.
        /// </summary>
        string globalSQL = string.Empty;

        /// <summary>
        /// One-based page index: page 1 covers rows 0 to PageSize-1.
        /// </summary>
        int currPage = 1;

        private bool all = true;

        private bool isCallAll = true;

        private bool allConnectState = true;

        private DateTime startTime = DateTime.Now;
        private DateTime endTime = DateTime.Now;

        /// <summary>
        /// Only wires the commands. No query runs here, so ContactsInfoList stays null until Init
        /// or Search loads a page.
        /// </summary>
        public ContactsManageViewModel()
        {
            CommandUpPage = new RelayCommand(UpPage);
            CommandDownPage = new RelayCommand(DownPage);
            CommandSearch = new RelayCommand(Search);
            CommandSelectAll = new RelayCommand(SelectAll);
            CommandSelectUnAll = new RelayCommand(SelectUnAll);
            CommandChangeUser = new RelayCommand(ChangeUser);
            CommandRecovery = new RelayCommand(Recovery);
            CommandDelete = new RelayCommand(Delete);
        }

        /// <summary>
        /// Read by UpdatePage and ExcuteQuery. Changing it does not recount TotalPage until the
        /// next UpdatePage.
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// Total rows that match the current filter across all pages, set by UpdatePage.
        /// </summary>
        public int DataCount
        {
            get
            {
                return dataCount;
            }
            set
            {
                dataCount = value;
                RaisePropertyChanged("DataCount");
            }
        }

        #region 命令
        public System.Windows.Input.ICommand CommandSearch { get; set; }
        public System.Windows.Input.ICommand CommandUpPage { get; set; }
        public System.Windows.Input.ICommand CommandDownPage { get; set; }
        public System.Windows.Input.ICommand CommandSelectAll { get; set; }
        public System.Windows.Input.ICommand CommandSelectUnAll { get; set; }
        public System.Windows.Input.ICommand CommandChangeUser { get; set; }
        public System.Windows.Input.ICommand CommandRecovery { get; set; }
        public System.Windows.Input.ICommand CommandDelete { get; set; }
        #endregion

        /// <summary>
        /// Asks for confirmation only when at least one row is checked, then works on a background
        /// task. It writes one data log per row (Type 0) before a single DELETE. For example,
        /// checked IDs 5, 9 and 12 give "delete from contactsinfo where id in (5,9,12)".
        /// </summary>
        private void Delete()
        {
            try
            {
                if (ContactsInfoList != null)
                {
                    // Count and the message box run on the calling thread. Any exception here
                    // reaches the outer catch and is shown in a message box. Errors inside the
                    // task go to WriteException instead.
                    if (ContactsInfoList.Count(t => t.IsCheck) > 0 &&
                        System.Windows.MessageBox.Show(CommonExcute.GetStringByName("tishi10"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchu");

                                // The checked rows are read again inside the task from the current
                                // ContactsInfoList.
                                List<ContactsInfoState> tempList = ContactsInfoList.Where(t => t.IsCheck).ToList();

                                var idList = new List<int>();

                                int currIndex = 1;
                                int totalCount = tempList.Count;

                                var logList = new List<DataLogModel>();

                                foreach (var item in tempList)
                                {

                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishanchu")} ({currIndex}/{totalCount})";
                                    // Progress is the 1-based position over the total: with 3 rows
                                    // it steps 0.33, 0.67, 1.0 while the message shows (1/3),
                                    // (2/3), (3/3).
                                    Global.IndicateProgressValue = (currIndex * 1.0) / (totalCount * 1.0);

                                    idList.Add(item.ID);
                                    currIndex++;

                                    var remark = new DataLogModel();
                                    remark.Number = item.Phone;
                                    remark.Type = 0;
                                    remark.UserID = Global.LoginUser.ID;
                                    remark.UserName = Global.LoginUser.UserName;
                                    remark.OldUserID = item.UserID.ToString();
                                    remark.OldUserName = item.UserName;

                                    logList.Add(remark);
                                }

                                // Logs are inserted one by one, all before the delete statement
                                // runs.
                                foreach (var item in logList)
                                {
                                    CommonExcute.InsertDataLog(item);
                                }

                                var querySql = $"delete from contactsinfo where id in ({string.Join(",", idList)})";

                                Global.LanDBCommon.ExecuteSql(querySql);
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                Global.IsBusy = false;
                                // Query reloads the same page without UpdatePage, so DataCount,
                                // TotalPage and CurrPage keep their earlier values after rows are
                                // removed.
                                this.Query();
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as Delete, but it sets userid to -1 on the checked rows instead of removing
        /// them. Search's UnUser filter selects that value, and ExcuteQuery shows it with its own
        /// localized label. No data log is written for this action.
        /// </summary>
        private void Recovery()
        {
            try
            {
                if (ContactsInfoList != null)
                {
                    if (ContactsInfoList.Count(t => t.IsCheck) > 0 &&
                        System.Windows.MessageBox.Show(CommonExcute.GetStringByName("lantishi46"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuishou");

                                List<ContactsInfoState> tempList = ContactsInfoList.Where(t => t.IsCheck).ToList();

                                var idList = new List<int>();

                                int currIndex = 1;
                                int totalCount = tempList.Count;

                                foreach (var item in tempList)
                                {

                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaihuishou")} ({currIndex}/{totalCount})";
                                    Global.IndicateProgressValue = (currIndex * 1.0) / (totalCount * 1.0);

                                    idList.Add(item.ID);
                                    currIndex++;
                                }

                                // One UPDATE covers every checked ID, e.g. "update contactsinfo
                                // set userid = -1 where id in (4,8)".
                                var querySql = $"update contactsinfo set userid = -1 where id in ({string.Join(",", idList)})";

                                Global.LanDBCommon.ExecuteSql(querySql);
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                Global.IsBusy = false;
                                this.Query();
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的反斜杠和单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles backslashes and single quotes so the value can sit inside a quoted literal:
            // O'Brien becomes O''Brien, and a\b becomes a\\b. Null comes back as null. The LIKE
            // wildcards % and _ are not escaped, so they still match as wildcards.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #region 获取指定数据

        /// <summary>
        /// 查询
        /// </summary>
        public void Search()
        {
            // The whole method runs on a background task and reads the bound properties from
            // there. Init is called inside the task, and Query then starts a further task of its
            // own.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichazhao");

                    // Each active filter adds one condition. For example, UserName "li" with
                    // IsCall true gives "username like '%li%' and  a.dialstate='1' ".
                    List<string> whereList = new List<string>();

                    if (!string.IsNullOrWhiteSpace(this.UserName))
                    {
                        whereList.Add(string.Format("username like '%{0}%'", EscapeSql(this.UserName)));
                    }

                    if (!string.IsNullOrWhiteSpace(this.Name))
                    {
                        whereList.Add(string.Format(" name like '%{0}%'", EscapeSql(this.Name)));
                    }

                    if (!string.IsNullOrWhiteSpace(this.Phone))
                    {
                        whereList.Add(string.Format("phone like '%{0}%'", EscapeSql(this.Phone)));
                    }

                    if (this.IsUser)
                    {
                        whereList.Add(string.Format("a.userid <> -1 and a.userid <> -2"));
                    }
                    else if (this.UnUser)
                    {
                        whereList.Add(string.Format("a.userid = -1"));
                    }

                    if (this.IsCall)
                    {
                        whereList.Add($" a.dialstate='1' ");
                    }
                    else if (this.IsUnCall)
                    {
                        // Rows whose dial state is empty, null or '0' all count as not dialled.
                        whereList.Add($" (a.dialstate=''or a.dialstate is null or a.dialstate = '0') ");
                    }

                    if (this.Connected)
                    {
                        whereList.Add($" a.talkstate='1' ");
                    }
                    else if (this.UnConnected)
                    {
                        whereList.Add($" a.talkstate='0' ");
                    }

                    if (this.StartTimeEnable)
                    {
                        // StartTime keeps its time of day, so only rows imported at or after that
                        // exact second match.
                        whereList.Add(string.Format("a.importdatetime >= '{0}'", this.StartTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    }

                    if (this.EndTimeEnable)
                    {
                        // The upper bound is one day past EndTime and uses a strict less-than.
                        // With EndTime at midnight, the whole of that day is included.
                        whereList.Add(string.Format("a.importdatetime < '{0}'", this.EndTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss")));
                    }

                    if (this.IsPublicUser)
                    {
                        whereList.Add("a.userid = -2");
                    }

                    // With no conditions this yields an empty string, and UpdatePage then omits
                    // WHERE.
                    whereStr = string.Join(" and ", whereList);

                    Init();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteLog(ex.Message);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }
        #endregion

        #region 选择全部联系人
        /// <summary>
        /// 选择用户
        /// </summary>
        private void SelectAll()
        {
            try
            {
                if (ContactsInfoList != null)
                {
                    foreach (var item in ContactsInfoList)
                    {
                        item.IsCheck = true;
                    }

                    // Assigning a new collection with the same items raises ContactsInfoList's
                    // change, so bound views read every item's IsCheck again.
                    this.ContactsInfoList = new ObservableCollection<ContactsInfoState>(this.ContactsInfoList);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 不选联系人
        /// <summary>
        /// 不选用户
        /// </summary>
        private void SelectUnAll()
        {
            try
            {
                if (ContactsInfoList != null)
                {
                    foreach (var item in ContactsInfoList)
                    {
                        item.IsCheck = false;
                    }

                    // Same rebind as SelectAll, after clearing every IsCheck.
                    this.ContactsInfoList = new ObservableCollection<ContactsInfoState>(this.ContactsInfoList);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 分配联系人
        /// <summary>
        /// Opens the SelectUser dialog modally, owned by the main window. The checked rows are then
        /// dealt round-robin to the chosen user IDs, with one UPDATE per user and one data log per
        /// row.
        /// </summary>
        private void ChangeUser()
        {
            try
            {
                if (ContactsInfoList != null)
                {
                    if (ContactsInfoList.Count(t => t.IsCheck) > 0)
                    {
                        SelectUser selectUser = new SelectUser("", -1, true, false);
                        selectUser.Owner = Application.Current.MainWindow;
                        if (selectUser.ShowDialog() == true)
                        {
                            var selectedList = selectUser.SelectedUser;

                            // SelectedUser is a comma-separated list of user IDs.
                            var userIDList = selectedList.Split(',').ToList();
                            // Splitting an empty string gives one empty element, which
                            // Convert.ToInt32 could not parse. An empty or whitespace selection is
                            // therefore replaced with -1, the same owner value Recovery sets.
                            if (string.IsNullOrWhiteSpace(selectedList))
                            {
                                userIDList = new List<string>() { "-1" };
                            }
                            // userIDIndex is captured by the task and advanced once per row,
                            // wrapping at the count.
                            var userIDListCount = userIDList.Count;
                            var userIDIndex = 0;

                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    Global.IsBusy = true;
                                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaifenpei");

                                    List<ContactsInfoState> tempList = ContactsInfoList.Where(t => t.IsCheck).ToList();

                                    var userStateList = new List<ChangeUserSate>();

                                    int currIndex = 1;
                                    int totalCount = tempList.Count;

                                    var logList = new List<DataLogModel>();

                                    foreach (var item in tempList)
                                    {

                                        Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaifenpei")} ({currIndex}/{totalCount})";
                                        Global.IndicateProgressValue = (currIndex * 1.0) / (totalCount * 1.0);

                                        // Round-robin: with IDs "3,7" and five checked rows, rows
                                        // go to 3, 7, 3, 7, 3. That builds two groups,
                                        // 3:[r1,r3,r5] and 7:[r2,r4].
                                        if (userIDIndex >= userIDListCount)
                                        {
                                            userIDIndex = 0;
                                        }

                                        // Groups rows by target user, so each user gets a single
                                        // UPDATE however many rows it receives.
                                        var userState = userStateList.FirstOrDefault(t => t.UserID == Convert.ToInt32(userIDList[userIDIndex]));
                                        if (userState == null)
                                        {
                                            userState = new ChangeUserSate()
                                            {
                                                UserID = Convert.ToInt32(userIDList[userIDIndex]),
                                                IDList = new List<int>()
                                            };
                                            userStateList.Add(userState);
                                        }

                                        var remark = new DataLogModel();
                                        remark.Number = item.Phone;
                                        // Type 2 is recorded when the target is -2, the value the
                                        // IsPublicUser filter selects. Any other target gets Type
                                        // 1.
                                        remark.Type = userState.UserID==-2?2:1;
                                        remark.UserID = Global.LoginUser.ID;
                                        remark.UserName = Global.LoginUser.UserName;
                                        remark.OldUserID = item.UserID.ToString();
                                        remark.OldUserName = item.UserName;
                                        remark.NewUserID = userState.UserID.ToString();

                                        logList.Add(remark);

                                        userState.IDList.Add(item.ID);

                                        userIDIndex++;
                                        currIndex++;
                                    }

                                    foreach (var item in userStateList)
                                    {
                                        // Progress now counts user groups rather than rows, e.g.
                                        // (1/2), (2/2) for two target users.
                                        Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaifenpei")} ({(userStateList.IndexOf(item) + 1)}/{userStateList.Count})";
                                        Global.IndicateProgressValue = ((userStateList.IndexOf(item) + 1) * 1.0) / (userStateList.Count * 1.0);

                                        var querySql = $"update contactsinfo set userid = {item.UserID} where id in ({string.Join(",", item.IDList)})";

                                        Global.LanDBCommon.ExecuteSql(querySql);
                                    }

                                    // Here the logs are written after all updates. Delete does the
                                    // opposite and writes its logs before the delete.
                                    foreach (var item in logList)
                                    {
                                        CommonExcute.InsertDataLog(item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CommonExcute.WriteException(ex);
                                }
                                finally
                                {
                                    Global.IsBusy = false;

                                    // Dispatcher.Invoke blocks the task until the message box is
                                    // closed, so Query runs only after the user dismisses it.
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        System.Windows.MessageBox.Show(CommonExcute.GetStringByName("wancheng"));
                                    });
                                    this.Query();
                                }
                            });
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 上一页
        /// <summary>
        /// 上一页
        /// </summary>
        private void UpPage()
        {
            try
            {
                // Only steps back when above page 1, and reloads without a recount.
                if (CurrPage > 1)
                {
                    this.CurrPage -= 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 下一页
        /// <summary>
        /// 下一页
        /// </summary>
        private void DownPage()
        {
            try
            {
                // TotalPage comes from the last UpdatePage, so it does not reflect rows added or
                // removed since then.
                if (this.TotalPage > CurrPage)
                {
                    this.CurrPage += 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Order matters: UpdatePage builds globalSQL and resets CurrPage to 1 synchronously on the
        /// caller's thread before Query reads them.
        /// </summary>
        public void Init()
        {
            try
            {
                UpdatePage();
                Query();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 查询显示
        /// <summary>
        /// With isTask true (the default every caller here uses), the load runs on a thread-pool
        /// task. With false it runs inline. ExcuteQuery catches its own exceptions, so this catch
        /// covers only starting the task.
        /// </summary>
        private void Query(bool isTask = true)
        {
            try
            {
                if (isTask)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ExcuteQuery();
                    });
                }
                else
                {
                    ExcuteQuery();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 按查询显示
        /// </summary>
        private void ExcuteQuery()
        {
            // Loads one page with a "limit offset,count" clause and maps each row to a
            // ContactsInfoState with display labels.
            try
            {
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichazhao");
                ObservableCollection<ContactsInfoState> tempList;

                var mySql = string.Empty;

                mySql = "select a.id,a.userid,b.username,a.name,a.phone,a.remark,a.importdatetime,a.dialstate,a.talkstate " + globalSQL;

                // The offset is (CurrPage-1)*PageSize: page 3 with 40 per page gives "limit
                // 80,40", which returns rows 81 to 120.
                mySql += string.Format(" limit {0},{1}", (CurrPage - 1) * PageSize, PageSize);

                DataTable rs = Global.LanDBCommon.GetDataTable(mySql);
                tempList = new ObservableCollection<ContactsInfoState>();

                // This local counts rows for progress and shadows the currPage field. It does not
                // change the current page.
                var currPage = 1;
                // With zero rows the loop never runs, so the progress division is never reached
                // with a zero total.
                var totalCount = rs.Rows.Count;

                foreach (DataRow row in rs.Rows)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaichazhao")} ({currPage}/{totalCount})";
                    Global.IndicateProgressValue = (currPage * 1.0) / (totalCount * 1.0);

                    ContactsInfoState contactsInfoState = new ContactsInfoState();

                    contactsInfoState.ID = Convert.ToInt32(row["id"]);
                    // A null or blank userid maps to 0.
                    contactsInfoState.UserID = !string.IsNullOrWhiteSpace(row["userid"].ToString()) ? Convert.ToInt32(row["userid"]) : 0;
                    // Owners -1 and -2 get fixed localized labels. Any other owner uses the joined
                    // username, which is empty when the left join finds no user.
                    contactsInfoState.UserName = contactsInfoState.UserID == -1 ? CommonExcute.GetStringByName("weifenpei") : contactsInfoState.UserID == -2 ? CommonExcute.GetStringByName("gonghaichi") : row["username"].ToString();
                    contactsInfoState.Name = row["name"].ToString();
                    contactsInfoState.Phone = row["phone"].ToString();
                    contactsInfoState.Remark = row["remark"].ToString();
                    contactsInfoState.ImportDatetime = row["importdatetime"].ToString();
                    contactsInfoState.IsCall = row["dialstate"].ToString() == "1" ? CommonExcute.GetStringByName("yiboda") : CommonExcute.GetStringByName("weiboda");
                    // ConnectState is set only for dialled rows. Undialled rows leave it unset.
                    if (row["dialstate"].ToString() == "1")
                    {
                        contactsInfoState.ConnectState = row["talkstate"].ToString() == "1" ? CommonExcute.GetStringByName("yijietong") : CommonExcute.GetStringByName("weijietong");
                    }

                    tempList.Add(contactsInfoState);

                    currPage++;
                }

                // The swap happens on the UI thread so the property change reaches bound controls
                // there.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ContactsInfoList = tempList;
                });
                
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
            finally
            {
                Global.IsBusy = false;
            }

        }
        #endregion

        #region 更新记录数和页数
        /// <summary>
        /// 更新记录数和页数
        /// </summary>
        private void UpdatePage()
        {
            try
            {
                var sqlCount = string.Empty;

                globalSQL = string.Empty;

                // Left join keeps contacts whose userid has no user row. Those rows get a blank
                // username.
                globalSQL = string.Format("from contactsinfo a left join user b on b.id = a.userid {0}",
                    string.IsNullOrWhiteSpace(whereStr) ? "" : " where " + whereStr);

                sqlCount = string.Format("select count(*) {0}", globalSQL);

                DataTable dt = Global.LanDBCommon.GetDataTable(sqlCount);
                // The count query returns one row with one cell.
                var count = Convert.ToInt32(dt.Rows[0][0]);

                DataCount = count;

                // This is ceiling division: 85 rows at 40 per page give 2 full pages, plus 1 for
                // the remainder of 5, so 3 pages. Zero rows give 0, which is then forced up to 1.
                this.TotalPage = count / PageSize;

                if (count % PageSize != 0)
                {
                    TotalPage += 1;
                }
                if (TotalPage == 0)
                {
                    TotalPage = 1;
                }

                //最少显示一页
                this.CurrPage = 1;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrPage
        {
            get { return this.currPage; }
            // No clamping here. UpPage and DownPage keep the value within 1..TotalPage, and
            // UpdatePage resets it to 1.
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get { return this.totalPage; }
            set
            {
                totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }

        /// <summary>
        /// Replaced as a whole rather than edited in place, so every reload or selection change
        /// raises one change for the entire list.
        /// </summary>
        public ObservableCollection<ContactsInfoState> ContactsInfoList
        {
            get
            {
                return contactsInfoList;
            }
            set
            {
                contactsInfoList = value;
                RaisePropertyChanged("ContactsInfoList");
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        public bool All
        {
            get { return all; }
            set
            {
                all = value;
                RaisePropertyChanged("All");
            }
        }

        /// <summary>
        /// Setting this does not clear UnUser. Search resolves the pair by checking this flag
        /// first.
        /// </summary>
        public bool IsUser
        {
            get { return isUser; }
            set
            {
                isUser = value;
                RaisePropertyChanged("IsUser");
            }
        }

        public bool UnUser
        {
            get { return unUser; }
            set
            {
                unUser = value;
                RaisePropertyChanged("UnUser");
            }
        }

        public bool IsCallAll
        {
            get { return isCallAll; }
            set
            {
                isCallAll = value;
                RaisePropertyChanged("IsCallAll");
            }
        }

        public bool IsCall
        {
            get { return isCall; }
            set
            {
                isCall = value;
                RaisePropertyChanged("IsCall");
            }
        }

        public bool IsUnCall
        {
            get { return isUnCall; }
            set
            {
                isUnCall = value;
                RaisePropertyChanged("IsUnCall");
            }
        }

        public bool AllConnectState
        {
            get { return allConnectState; }
            set
            {
                allConnectState = value;
                RaisePropertyChanged("AllConnectState");
            }
        }

        public bool Connected
        {
            get { return connected; }
            set
            {
                connected = value;
                RaisePropertyChanged("Connected");
            }
        }

        public bool UnConnected
        {
            get { return unConnected; }
            set
            {
                unConnected = value;
                RaisePropertyChanged("UnConnected");
            }
        }

        public string AIResult
        {
            get { return aiResult; }
            set
            {
                aiResult = value;
                RaisePropertyChanged("AIResult");
            }
        }

        /// <summary>
        /// Only used when StartTimeEnable is true.
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// Only used when EndTimeEnable is true. Search adds one day to it to form the exclusive
        /// upper bound.
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public bool StartTimeEnable
        {
            get { return startTimeEnable; }
            set
            {
                startTimeEnable = value;
                RaisePropertyChanged("StartTimeEnable");
            }
        }

        public bool EndTimeEnable
        {
            get { return endTimeEnable; }
            set
            {
                endTimeEnable = value;
                RaisePropertyChanged("EndTimeEnable");
            }
        }

        /// <summary>
        /// Combined with AND with the IsUser and UnUser conditions, not chosen instead of them.
        /// </summary>
        public bool IsPublicUser
        {
            get { return isPublicUser; }
            set
            {
                isPublicUser = value;
                RaisePropertyChanged("IsPublicUser");
            }
        }
    }
}
