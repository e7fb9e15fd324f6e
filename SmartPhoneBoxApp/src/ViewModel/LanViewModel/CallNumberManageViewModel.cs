/*
 * Drives a paged list of call numbers stored in a LAN database, with commands to filter, page,
 * select, delete, unassign and reassign rows. Search turns the bound filter properties into two
 * SQL condition strings, whereStr and calllogWhereStr, and then Init recounts the pages through
 * UpdatePage and loads the first page through Query. The paging commands and the batch actions
 * reuse whatever conditions the last Search stored, so a filter edit only takes effect after
 * Search runs. Delete, Recovery and the update step of ChangeUser run on worker tasks, drive the
 * shared Global busy indicator and then reload the current page through Query.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    public class CallNumberManageViewModel : ViewModelBase
    {
        public CallNumberManageViewModel()
        {
            // Every command is bound to a private method with no CanExecute predicate, so each
            // method checks its own preconditions, such as page bounds or checked rows.
            CommandSearch = new RelayCommand(Search);
            CommandSelectAll = new RelayCommand(SelectAll);
            CommandSelectUnAll = new RelayCommand(SelectUnAll);
            CommandChangeUser = new RelayCommand(ChangeUser);
            CommandRecovery = new RelayCommand(Recovery);
            CommandDelete = new RelayCommand(Delete);
            CommandUpPage = new RelayCommand(UpPage);
            CommandDownPage = new RelayCommand(DownPage);
        }
        public ICommand CommandSearch { get; set; }
        public ICommand CommandSelectAll { get; set; }
        public ICommand CommandSelectUnAll { get; set; }
        public ICommand CommandChangeUser { get; set; }
        public ICommand CommandRecovery { get; set; }
        public ICommand CommandDelete { get; set; }
        public ICommand CommandUpPage { get; set; }
        public ICommand CommandDownPage { get; set; }
        /// <summary>
        /// Conditions on the joined callnumber, user and contactsinfo columns, joined with " and "
        /// by Search; applied inside the inner query before rows are grouped by id.
        /// </summary>
        string whereStr = string.Empty;
        /// <summary>
        /// Conditions on the talktime and airesult columns that come from the calllog join; applied
        /// as an outer WHERE on the already grouped result, so they filter one row per callnumber
        /// id.
        /// </summary>
        string calllogWhereStr = string.Empty;
        /// <summary>
        /// Rows per page, used both for the page count in UpdatePage and for the LIMIT offset and
        /// count in Query.
        /// </summary>
        private int pageSize = 40;
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; RaisePropertyChanged("PageSize"); }
        }
        private int dataCount;
        public int DataCount
        {
            get { return dataCount; }
            set { dataCount = value; RaisePropertyChanged("DataCount"); }
        }
        /// <summary>
        /// Moves forward one page with the stored filter but does not recount, so TotalPage and
        /// DataCount stay as the last UpdatePage left them. For example, with TotalPage 3 and
        /// CurrPage 3 nothing happens.
        /// </summary>
        private void DownPage()
        {
            try
            {
                if (TotalPage > CurrPage)
                {
                    CurrPage += 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Page 1 is the lowest page; CurrPage 1 leaves the page unchanged and skips the query.
        /// </summary>
        private void UpPage()
        {
            try
            {
                if (CurrPage > 1)
                {
                    CurrPage -= 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// The whole delete runs on a worker task, so the confirmation dialog is marshalled to the
        /// UI thread with Dispatcher.Invoke. That call blocks until the dialog closes, so result is
        /// set before it is read.
        /// </summary>
        private void Delete()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (CallNumberList != null)
                    {
                        if (CallNumberList.Any(t => t.IsCheck == true))
                        {
                            // Starts as Cancel, so the delete only proceeds if the dialog really
                            // returns OK.
                            System.Windows.MessageBoxResult result = System.Windows.MessageBoxResult.Cancel;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("lantishi48"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, default(MessageType));
                            });
                            if (result == System.Windows.MessageBoxResult.OK)
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchu");
                                List<CallNumberInfoState> list = CallNumberList.Where(t => t.IsCheck == true).ToList();
                                List<int> idList = new List<int>();
                                int i = 1;
                                int count = list.Count;
                                // This loop only collects the ids and advances the busy progress;
                                // a single DELETE statement afterwards removes them all.
                                foreach (var item in list)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishanchu")} ({i}/{count})";
                                    Global.IndicateProgressValue = (double)i / (double)count;
                                   idList.Add(item.ID);
                                    i++;
                                }
                                        // The id list is built from integers, so the IN list is a
                                        // comma-separated run of numbers, for example ids 4, 9 and
                                        // 12 give "in (4,9,12)". Checked rows always exist here
                                        // because of the Any test above, so the list is not empty.
                                        string sql = $"delete from callnumber where id in ({string.Join(",",idList)})";
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteLog(ex.Message);
                }
                finally
                {
                    // Runs even when the user cancels, nothing is checked or the statement throws,
                    // so the page is always reloaded; UpdatePage is not called, so DataCount and
                    // TotalPage keep their previous values.
                    Query();
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Unassigns the checked rows by setting userid to -1, the value Query shows with the
        /// "weifenpei" string, and resets iscall to '0'. It follows the same confirm-then-batch
        /// pattern as Delete.
        /// </summary>
        private void Recovery()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Set before the selection checks, so the busy state is raised even when
                    // nothing is checked; the finally block clears it in every case.
                    Global.IsBusy = true;
                    if (CallNumberList != null)
                    {
                        if (CallNumberList.Any(t => t.IsCheck == true))
                        {
                            System.Windows.MessageBoxResult result = System.Windows.MessageBoxResult.Cancel;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("lantishi47"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, default(MessageType));
                            });
                            if (result == System.Windows.MessageBoxResult.OK)
                            {
                                List<CallNumberInfoState> list = CallNumberList.Where(t => t.IsCheck == true).ToList();
                                List<int> idList = new List<int>();
                                int i = 1;
                                int count = list.Count;
                                foreach (var item in list)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishanchu")} ({i}/{count})";
                                    Global.IndicateProgressValue = (double)i / (double)count;
                                    idList.Add(item.ID);
                                    i++;
                                }
                                    // One UPDATE covers all checked ids; the rows stay in the
                                    // table, unlike Delete.
                                    string sql = $"update callnumber set userid = -1 , iscall = '0' where id in ({string.Join(",", idList)})";
                                    Global.LanDBCommon.ExecuteSql(sql);


                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteLog(ex.Message);
                }
                finally
                {
                    Global.IsBusy = false;
                    Query();
                }
            });
        }

        /// <summary>
        /// Reassigns the checked rows to users picked in the SelectUser dialog. The dialog runs on
        /// the UI thread; the grouping and UPDATE statements run on a worker task.
        /// </summary>
        private void ChangeUser()
        {
            try
            {
                if (CallNumberList != null)
                {
                    if (CallNumberList.Any(t => t.IsCheck == true))
                    {
                        SelectUser selectUser = new SelectUser("",-1, true, false);
                        selectUser.Owner = System.Windows.Application.Current.MainWindow;
                        if (selectUser.ShowDialog() == true)
                        {
                            // SelectedUser is read as a comma-separated list of user ids.
                            string userIDStr = selectUser.SelectedUser;
                            List<string> userIDList = userIDStr.Split(',').ToList();
                            // Splitting an empty string yields one empty element, which
                            // Convert.ToInt32 could not parse, so a blank selection is replaced by
                            // -1 and every checked row is unassigned.
                            if (string.IsNullOrWhiteSpace(userIDStr))
                            {
                                userIDList = new List<string>() { "-1" };
                            }
                            // Checked rows are spread round-robin over the selected users: with
                            // users "5,7" and checked rows A, B and C in list order, A and C go to
                            // 5 and B goes to 7.
                            int userIDListCount = userIDList.Count;
                            int userIDIndex = 0;
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    Global.IsBusy = true;
                                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaifenpei");
                                    // Groups row ids by target user so that each user gets one
                                    // UPDATE statement instead of one per row.
                                    List<ChangeUserSate> list = new List<ChangeUserSate>();
                                    int i = 1;
                                    int count = CallNumberList.Count;
                                    foreach (var item in CallNumberList)
                                    {
                                        Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaifenpei")} ({i}/{count})";
                                        Global.IndicateProgressValue = (double)i / (double)count;
                                        if (item.IsCheck)
                                        {
                                            // Wraps the index back to the first user once every
                                            // user has received a row, which produces the
                                            // round-robin order.
                                            if (userIDIndex >= userIDListCount)
                                            {
                                                userIDIndex = 0;
                                            }
                                            // Reuses the existing group for this user id if one
                                            // was already created, so each user id appears once in
                                            // the list.
                                            ChangeUserSate userInfo = list.FirstOrDefault(t => t.UserID == Convert.ToInt32(userIDList[userIDIndex]));
                                            if (userInfo == null)
                                            {
                                                userInfo = new ChangeUserSate() { UserID = Convert.ToInt32(userIDList[userIDIndex]), IDList = new List<int>() };
                                                list.Add(userInfo);
                                            }
                                            userInfo.IDList.Add(item.ID);
                                            userIDIndex++;
                                            i++;
                                        }
                                    }
                                    //开始修改
                                    foreach (var item in list)
                                    {
                                        // IndexOf makes the progress counter run from 1 to the
                                        // number of user groups, for example 1/2 and then 2/2 for
                                        // two users.
                                        Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaifenpei")} ({list.IndexOf(item) + 1}/{list.Count})";
                                        Global.IndicateProgressValue = (double)(list.IndexOf(item) + 1) / (double)list.Count;
                                        // Each statement moves only the ids collected for that
                                        // user; rows that were not checked are never in any
                                        // IDList.
                                        string sql = $"update callnumber set userid = {item.UserID} where id in ({string.Join(",", item.IDList)})";
                                        Global.LanDBCommon.ExecuteSql(sql);
                                    }
                                    Query();
                                }
                                catch (Exception ex)
                                {
                                    CommonExcute.WriteLog(ex.Message);
                                }
                                finally
                                {
                                    Global.IsBusy = false;
                                }
                                // Placed after the finally block, so the completion dialog appears
                                // even when the update threw and the error was only logged.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, default(MessageType));
                                });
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
        /// <summary>
        /// Backing fields for the filter, list and paging properties; each property setter raises
        /// PropertyChanged with its own name so the bound view updates.
        /// </summary>
        private string userName;
        private string contactsName;
        private string phone;
        private bool isUser;
        private bool unUser;
        private bool isCall;
        private bool isUnCall;
        private ObservableCollection<CallNumberInfoState> callNumberList;
        private bool startTimeEnable;
        private bool endTimeEnable;
        private int totalPage;
        private bool connected;
        private bool unConnected;
        private string aiResult;

        /// <summary>
        /// All, IsCallAll and AllConnectState start as true, while the narrower filter flags start
        /// as false, so the first Search adds none of those conditions.
        /// </summary>
        private bool all = true;
        private bool isCallAll = true;
        /// <summary>
        /// Both bounds start at the current time, but they only become conditions when
        /// StartTimeEnable or EndTimeEnable is set.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        private DateTime endTime = DateTime.Now;
        /// <summary>
        /// Pages are numbered from 1; Query computes its LIMIT offset as (CurrPage - 1) * PageSize.
        /// </summary>
        private int currPage = 1;
        private bool allConnectState = true;

        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }
        public string ContactsName
        {
            get { return contactsName; }
            set { contactsName = value; RaisePropertyChanged("ContactsName"); }
        }
        public string Phone
        {
            get { return phone; }
            set { phone = value; RaisePropertyChanged("Phone"); }
        }
        public bool All
        {
            get { return all; }
            set { all = value; RaisePropertyChanged("All"); }
        }
        public bool IsUser
        {
            get { return isUser; }
            set { isUser = value; RaisePropertyChanged("IsUser"); }
        }
        public bool UnUser
        {
            get { return unUser; }
            set { unUser = value; RaisePropertyChanged("UnUser"); }
        }
        public bool IsCallAll
        {
            get { return isCallAll; }
            set { isCallAll = value; RaisePropertyChanged("IsCallAll"); }
        }
        public bool IsCall
        {
            get { return isCall; }
            set { isCall = value; RaisePropertyChanged("IsCall"); }
        }
        public bool IsUnCall
        {
            get { return isUnCall; }
            set { isUnCall = value; RaisePropertyChanged("IsUnCall"); }
        }
        /// <summary>
        /// Replaced as a whole by Query, SelectAll and SelectUnAll rather than edited in place, so
        /// views bound to it rebuild from the new collection.
        /// </summary>
        public ObservableCollection<CallNumberInfoState> CallNumberList
        {
            get { return callNumberList; }
            set { callNumberList = value; RaisePropertyChanged("CallNumberList"); }
        }
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; RaisePropertyChanged("StartTime"); }
        }
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; RaisePropertyChanged("EndTime"); }
        }
        public bool StartTimeEnable
        {
            get { return startTimeEnable; }
            set { startTimeEnable = value; RaisePropertyChanged("StartTimeEnable"); }
        }
        public bool EndTimeEnable
        {
            get { return endTimeEnable; }
            set { endTimeEnable = value; RaisePropertyChanged("EndTimeEnable"); }
        }
        public int CurrPage
        {
            get
            {
                return currPage;
            }
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }

        public int TotalPage
        {
            get
            {
                return totalPage;
            }
            set
            {
                totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }

        public bool AllConnectState
        {
            get
            {
                return allConnectState;
            }
            set
            {
                allConnectState = value;
                RaisePropertyChanged("AllConnectState");
            }
        }

        public bool Connected
        {
            get
            {
                return connected;
            }
            set
            {
                connected = value;
                RaisePropertyChanged("Connected");
               
            }
        }

        public bool UnConnected
        {
            get
            {
                return unConnected;
            }
            set
            {
                unConnected = value;
                RaisePropertyChanged("UnConnected");
            }
        }

        public string AIResult
        {
            get
            {
                return aiResult;
            }
            set
            {
                aiResult = value;
                RaisePropertyChanged("AIResult");
            }
        }

        /// <summary>
        /// Prepares user text for placement inside a single-quoted SQL literal by doubling
        /// backslashes first and then single quotes; for example O'Neil becomes O''Neil. Doing
        /// backslashes first keeps the backslashes that the quote step would add from being doubled
        /// again. It does not touch % or _, so those still act as LIKE wildcards.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds both condition strings from the current filter properties and then calls Init,
        /// which recounts pages and loads page 1. The filter properties have no effect on the list
        /// until this method runs.
        /// </summary>
        public void Search()
        {
            try
            {
                List<string> conditionList = new List<string>();
                List<string> calllogContionList = new List<string>();
                if (!string.IsNullOrWhiteSpace(UserName))
                {
                    // Text filters become substring matches: UserName "li" gives "u.username like
                    // '%li%'".
                    conditionList.Add($"u.username like '%{EscapeSqlValue(userName)}%'");
                }
                if (!string.IsNullOrWhiteSpace(ContactsName))
                {
                    conditionList.Add($"ci.name like '%{EscapeSqlValue(ContactsName)}%'");
                }
                if (!string.IsNullOrWhiteSpace(Phone))
                {
                    conditionList.Add($"cn.number like '%{EscapeSqlValue(Phone)}%'");
                }
                
                if (StartTimeEnable == true)
                {
                    // Dates are written as text in "yyyy-MM-dd HH:mm:ss" form so they compare with
                    // cn.datetime.
                    conditionList.Add($"cn.datetime >= '{StartTime.ToString("yyyy-MM-dd HH:mm:ss")}'");
                }
                if (EndTimeEnable == true)
                {
                    // The upper bound is one day after EndTime with a strict less-than, so when
                    // EndTime holds midnight of a day, every row from that whole day still
                    // matches.
                    conditionList.Add($"cn.datetime < '{EndTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss")}'");
                }
               
                // The else-if makes IsUser win when both IsUser and UnUser are true; when neither
                // is true, no user condition is added.
                if (IsUser)
                {
                    conditionList.Add($"u.username is not null");
                }
                else if (UnUser)
                {
                    conditionList.Add($"u.username is null");
                }
                if (IsCall)
                {
                    conditionList.Add($"cn.iscall = '1'");
                }
                else if (IsUnCall)
                {
                    conditionList.Add($"cn.iscall = '0'");
                }
                // The connection and AI result filters put their talktime and airesult tests in
                // the outer calllog conditions and also require cn.iscall = '1' in the inner ones.
                // The same iscall text can therefore appear several times, which changes nothing
                // in the result.
                if (Connected)
                {
                    calllogContionList.Add($"talktime <> '0'");
                    conditionList.Add($"cn.iscall = '1'");

                }
                else if (UnConnected)
                {
                    // A missing calllog row gives a null talktime through the LEFT JOIN, so
                    // numbers called but never logged count as not connected.
                    calllogContionList.Add($"(talktime = '0' or talktime is null)");
                    conditionList.Add($"cn.iscall = '1'");
                }
                if (!string.IsNullOrWhiteSpace(AIResult))
                {
                    calllogContionList.Add($"airesult like '%{EscapeSqlValue(AIResult)}%'");
                    conditionList.Add($"cn.iscall = '1'");
                }
                // A group admin only sees numbers whose assigned user belongs to the logged-in
                // user's group; unassigned rows have a null u.groupid and drop out.
                if(Global.IsGroupAdmin)
                {
                    conditionList.Add($"u.groupid = {Global.LoginUser.GroupID}");
                }
                // An empty list joins to an empty string, which UpdatePage and Query read as "no
                // WHERE clause".
                whereStr = string.Join(" and ", conditionList);
                calllogWhereStr = string.Join(" and ", calllogContionList);
                Init();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }


        /// <summary>
        /// Marks every row in the current page as checked; only the rows loaded by the last Query
        /// are affected, not the other pages. A null list throws, and the exception is caught and
        /// logged.
        /// </summary>
        private void SelectAll()
        {
            try
            {
                foreach (var item in CallNumberList)
                {
                    item.IsCheck = true;
                }
                // Wraps the same items in a new collection so the CallNumberList change
                // notification fires and bound views re-read the IsCheck values.
                this.CallNumberList = new ObservableCollection<CallNumberInfoState>(CallNumberList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void SelectUnAll()
        {
            try
            {
                foreach (var item in CallNumberList)
                {
                    item.IsCheck = false;
                }
                this.CallNumberList = new ObservableCollection<CallNumberInfoState>(CallNumberList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }


        /// <summary>
        /// UpdatePage must run first because it resets CurrPage to 1 before Query uses it for the
        /// LIMIT offset.
        /// </summary>
        private void Init()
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

        /// <summary>
        /// Counts the rows matching the stored conditions and derives DataCount, TotalPage and
        /// CurrPage from that count.
        /// </summary>
        private void UpdatePage()
        {
            try
            {

                // The calllog join can give several rows per callnumber; the wrapper below groups
                // them by id, so the count is per number and the outer calllog conditions are
                // applied after grouping.
                string sql = $"SELECT cn.*,cl.talktime,cl.airesult FROM callnumber cn LEFT JOIN USER u ON u.id = cn.userid LEFT JOIN contactsinfo ci ON ci.phone = cn.number LEFT JOIN calllog AS cl ON cl.userid = cn.userid AND cl.number = cn.number  {(string.IsNullOrWhiteSpace(whereStr) ? "" : " where " + whereStr)}";
                sql = $"select count(*) from (select * from ({sql} order by cl.answertime desc) as temp group by temp.id) as count {(string.IsNullOrWhiteSpace(calllogWhereStr) ? "" : " where " + calllogWhereStr)}";
                // A count query returns one row with one column, so the first cell of the first
                // row holds the total.
                int count = Convert.ToInt32(Global.LanDBCommon.GetDataTable(sql).Rows[0][0]);
                DataCount = count;
                // Integer division plus one extra page for a remainder rounds up: 85 rows with
                // PageSize 40 gives 2, then 3 pages.
                TotalPage = count / PageSize;
                if (count % PageSize != 0)
                {
                    TotalPage += 1;
                }
                // An empty result still reports one page, so the page display never shows zero and
                // DownPage stays disabled at page 1.
                if(TotalPage == 0)
                {
                    TotalPage = 1;
                }
                CurrPage = 1;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// Loads one page of rows with the stored conditions and replaces CallNumberList with new
        /// CallNumberInfoState objects, which drops any IsCheck marks made on the previous list.
        /// </summary>
        private void Query()
        {
            try
            {
                // Same joins as the count in UpdatePage plus username and the contact name,
                // ordered by cl.answertime descending before grouping.
                string sql = $"SELECT cn.*,u.username,ci.name,cl.talktime,cl.airesult FROM callnumber cn LEFT JOIN USER u ON u.id = cn.userid LEFT JOIN contactsinfo ci ON ci.phone = cn.number LEFT JOIN calllog AS cl ON cl.userid = cn.userid AND cl.number = cn.number {(string.IsNullOrWhiteSpace(whereStr) ? "" : " where " + whereStr)} order by cl.answertime desc  ";
                // Groups the joined rows to one per id, orders them by username and then iscall
                // descending, applies the calllog conditions and takes one page with the
                // MySQL-style LIMIT offset,count. For CurrPage 3 and PageSize 40 this is "limit
                // 80,40".
                sql = $"select * from (select * from ({sql}) as temp group by id order by username,iscall desc) as result  {(string.IsNullOrWhiteSpace(calllogWhereStr) ? "" : " where " + calllogWhereStr)} limit {(CurrPage - 1) * PageSize},{PageSize}";
                DataTable dt = Global.LanDBCommon.GetDataTable(sql);
                ObservableCollection<CallNumberInfoState> callNumberInfoList = new ObservableCollection<CallNumberInfoState>();
                foreach (DataRow item in dt.Rows)
                {
                    CallNumberInfoState callNumberInfoState = new CallNumberInfoState();
                    callNumberInfoState.ID = Convert.ToInt32(item["id"]);
                    callNumberInfoState.UserID = Convert.ToInt32(item["userid"]);
                    // userid -1 and -2 are special values shown with the "weifenpei" and
                    // "gonghaichi" strings; any other id shows the joined username, which is empty
                    // when no user row matched.
                    callNumberInfoState.UserName =
                        callNumberInfoState.UserID == -1 ? CommonExcute.GetStringByName("weifenpei") :
                        callNumberInfoState.UserID == -2 ? CommonExcute.GetStringByName("gonghaichi") :
                        item["username"].ToString();
                    callNumberInfoState.Number = item["number"].ToString();
                    callNumberInfoState.IsCall = item["iscall"].ToString() == "1" ? CommonExcute.GetStringByName("yiboda") : CommonExcute.GetStringByName("weiboda");
                    callNumberInfoState.ContactsName = item["name"].ToString();
                    callNumberInfoState.ImportTime = item["datetime"].ToString();
                    // The connection state is only filled for called numbers, so rows with iscall
                    // '0' keep the default value of ConnectState.
                    if (item["iscall"].ToString() == "1")
                    {
                        // An empty or "0" talktime counts as not connected; the null produced by
                        // the LEFT JOIN turns into an empty string through ToString.
                        callNumberInfoState.ConnectState = string.IsNullOrWhiteSpace(item["talktime"].ToString()) || item["talktime"].ToString() == "0" ? CommonExcute.GetStringByName("weijietong") : CommonExcute.GetStringByName("yijietong");
                        if (!string.IsNullOrWhiteSpace(item["airesult"].ToString()))
                        {
                            // A non-empty AI result is appended in parentheses after the
                            // connection text, for example "<connected text> (<airesult>)".
                            callNumberInfoState.ConnectState += $" ({ item["airesult"].ToString()})";
                        }
                    }
                    callNumberInfoList.Add(callNumberInfoState);
                }
                CallNumberList = callNumberInfoList;

            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
    }
}
