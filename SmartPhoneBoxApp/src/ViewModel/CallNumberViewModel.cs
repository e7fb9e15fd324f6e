/*
 * Keeps a paged list of phone numbers from the callnumber table and lets the view import, delete,
 * clear, export and cloud-check them. Every database call goes to SQLiteCommon or
 * Global.LanDBCommon, depending on Global.ProgramType. Each command handler does its slow work on
 * a background task, reports progress through Global.IsBusy and Global.BusyIndicateMsg, and sends
 * dialogs back to the UI thread through the dispatcher. After a change, Search recounts the rows
 * with UpdatePage, which puts CurrPage back to 1, and then QueryExcute loads one page of PageSize
 * rows, adds contact and user names, and replaces CallNumberList in one assignment. For non-admin
 * users, reads, clears and the import duplicate check are limited to their own user id plus the
 * SQL fragment in Global.UserMember or Global.DiyUserMember.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.Infrastructure;
using System.Threading;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// View model for the call-number list: import, paging, delete, export and the cloud
    /// risk-number check. Database calls go to SQLiteCommon in SINGLE mode and to
    /// Global.LanDBCommon in LAN mode.
    /// </summary>
    public class CallNumberViewModel : ValidatableViewModelBase, INavigate
    {
        /// <summary>
        /// Current 1-based page. UpdatePage sets it to 1, and UpPage and DownPage move it by one
        /// inside 1..TotalPage. QueryExcute turns it into the LIMIT offset.
        /// </summary>
        private int currPage;
        /// <summary>
        /// Number of pages from the last recount. UpdatePage never leaves it below 1, even for an
        /// empty table.
        /// </summary>
        private int totalPage;
        /// <summary>
        /// Rows per page. It is used both in the page-count division in UpdatePage and in the LIMIT
        /// clause in QueryExcute, so it must stay above zero.
        /// </summary>
        private int pageSize = 40;
        /// <summary>
        /// Total rows visible to the current user, taken from the count query in UpdatePage. It is
        /// not the size of the loaded page.
        /// </summary>
        private int dataCount;
        private bool importTypeEnable;
        /// <summary>
        /// The chosen import mode. Import compares its key with "0" to decide whether to delete
        /// existing rows before inserting. Any other key appends.
        /// </summary>
        private KeyValueInfo selectedImportType;
        /// <summary>
        /// Filled by Init on each navigation. It holds the append entry and, when
        /// Global.IsDeleteCallNumber is set, a clear entry before it.
        /// </summary>
        private List<KeyValueInfo> importTypeList;
        /// <summary>
        /// The grid's current row. DeleteSelected falls back to it only when no row in the page has
        /// ischeck set.
        /// </summary>
        private CallNumber selectedCallNumber;
        /// <summary>
        /// Holds only the rows of the current page. QueryExcute replaces the whole collection
        /// instead of adding to it.
        /// </summary>
        private ObservableCollection<CallNumber> callNumberList;

        /// <summary>
        /// Only wires the commands. No data is loaded until OnNavigatedTo calls Init.
        /// </summary>
        public CallNumberViewModel()
        {
            // Each command's Execute runs on the UI thread. The handlers start their own
            // background tasks, so the view stays responsive.
            CommandImport = new RelayCommand(() => { Import(); });
            CommandExport = new RelayCommand(() => { Export(); });
            CommandClean = new RelayCommand(() => { Clean(); });
            CommandDeleteSelected = new RelayCommand(() => { DeleteSelected(); });
            // The paging and search commands point straight at the methods, because those take no
            // arguments.
            CommandUpPage = new RelayCommand(UpPage);
            CommandDownPage = new RelayCommand(DownPage);
            CommandSearch = new RelayCommand(Search);
            CommandHmdCheck = new RelayCommand(HmdCheck);
        }

        #region 属性

        /// <summary>
        /// Command properties bound by the view. Each is assigned once in the constructor and is
        /// not replaced afterwards.
        /// </summary>
        public ICommand CommandImport { get; set; }

        public ICommand CommandExport { get; set; }

        public ICommand CommandClean { get; set; }

        public ICommand CommandDeleteSelected { get; set; }

        public ICommand CommandUpPage { get; set; }

        public ICommand CommandDownPage { get; set; }

        public ICommand CommandSearch { get; set; }

        public ICommand CommandHmdCheck { get; set; }
        #endregion

        #region 命令

        /// <summary>
        /// Shared by the check threads in HmdCheck and the loop that starts them. It guards
        /// hmdList, threadList and the progress counter.
        /// </summary>
        private readonly object HmdCheckShowLock = new object();
        /// <summary>
        /// 黑名单检测
        /// </summary>
        private void HmdCheck()
        {
            // This try only covers work on the calling thread. Exceptions inside the background
            // task are caught by that task's own handler.
            try
            {
                #region 黑名单检测
                // With a null or empty page nothing happens and no message is shown.
                if (this.CallNumberList?.Count > 0)
                {
                    // All three cloud settings must be on. If any is off, the error dialog in the
                    // else branch is shown instead.
                    if (Global.ConfigInfo.CloudManageEnable == true && Global.TempCloudManage.DHBHmdEnable && Global.TempCloudManage.IsEnable)
                    {
                        // The cloud calls and the database updates run off the UI thread. The task
                        // is not awaited, so the command returns at once.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Turns on the busy indicator for the whole check. The finally
                                // block at the end of this task turns it off.
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijianceheimingdan");
                                // Distinct numbers to send to the cloud. Uniqueness is checked by
                                // a linear Any over the list.
                                List<string> numList = new List<string>();
                                // The iscall test below compares against the localized text that
                                // QueryExcute writes for a stored "0". Both places use the key
                                // "weiboda", and they must keep using the same key.
                                foreach (var item in CallNumberList)
                                {
                                    // Only numbers that were never checked (hmdType empty) and are
                                    // not yet dialed are sent, each number once. The check covers
                                    // only the rows of the current page in CallNumberList.
                                    if (string.IsNullOrWhiteSpace(item.hmdType) && !numList.Any(t => t == item.number) && item.iscall == CommonExcute.GetStringByName("weiboda"))
                                    {
                                        numList.Add(item.number);
                                    }
                                }
                                // When no row qualifies, the task ends without a reload or a
                                // prompt.
                                if (numList.Count > 0)
                                {
                                    // index counts finished checks and totalCount stays fixed, so
                                    // the indicator reads, for example, "(3/10)" after three of
                                    // ten numbers.
                                    int index = 0;
                                    int totalCount = numList.Count;
                                    // Numbers whose check returned 0 or below. They become the
                                    // export-and-delete candidates after all threads finish.
                                    List<string> hmdList = new List<string>();
                                    // The threads still running. The throttle loop and the final
                                    // wait loop both poll its Count.
                                    List<Thread> threadList = new List<Thread>();
                                    // Shows "(0/total)" before the first thread starts.
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaijianceheimingdan")}({index}/{totalCount})";
                                    // One thread is created per distinct number. Each captures its
                                    // own item, because foreach gives every iteration a fresh
                                    // variable.
                                    foreach (var item in numList)
                                    {
                                        // The variable is declared before the lambda is built so
                                        // the lambda can refer to its own thread when removing
                                        // itself from threadList.
                                        Thread thModel = null;
                                        thModel = new Thread(() =>
                                        {
                                            // errMsg is passed by reference to DHBCheck, but its
                                            // value is not read afterwards.
                                            int errMsg = 0;
                                            // Sends the stored cloud credentials and the number.
                                            // The int result is then mapped to a stored code
                                            // below.
                                            var hmdCheckResult = CommonExcute.DHBCheck(Global.ConfigInfo.CloudManageUserName, Global.ConfigInfo.CloudManagePassword, item, 0, ref errMsg);
                                            // Results of 0 or below are collected for the export
                                            // prompt. That covers both flagged numbers and failed
                                            // checks, since a failed check maps to -1.
                                            if (hmdCheckResult <= 0)
                                            {
                                                lock (HmdCheckShowLock)
                                                {
                                                    hmdList.Add(item);
                                                }
                                            }
                                            // Maps the cloud result onto the stored hmdtype: 1
                                            // becomes 0 (normal), 0 becomes 1 (risk), anything
                                            // else becomes -1 (check failed). QueryExcute reads
                                            // these same three codes back when it builds hmdState.
                                            var hmdTypeTemp = hmdCheckResult == 1 ? 0 : hmdCheckResult == 0 ? 1 : -1;

                                            // Computes the same code inline as hmdTypeTemp. It
                                            // updates every callnumber row with this number, not
                                            // only one id. Single quotes are doubled so the number
                                            // fits inside the SQL literal.
                                            string sbSql = $"update callnumber set hmdtype = '{(hmdCheckResult == 1 ? 0 : hmdCheckResult == 0 ? 1 : -1)}' where number = '{item.Replace("'", "''")}'";
                                            // The LAN database is used when ProgramType is LAN.
                                            // Otherwise the local SQLite file is used.
                                            if (Global.ProgramType == PType.LAN)
                                            {
                                                Global.LanDBCommon.ExecuteSql(sbSql);
                                            }
                                            else
                                            {
                                                SQLiteCommon.ExecuteSql(sbSql);
                                            }

                                            // Marks matching contacts with the same code. Only the
                                            // phone column is matched here, while QueryExcute also
                                            // looks at the custom phone columns.
                                            string conSql = $"update contactsinfo set hmdtype = '{hmdTypeTemp}' where phone = '{item.Replace("'", "''")}'";
                                            if (Global.ProgramType == PType.LAN)
                                            {
                                                Global.LanDBCommon.ExecuteSql(conSql);
                                            }
                                            else
                                            {
                                                SQLiteCommon.ExecuteSql(conSql);
                                            }

                                            // The counter update and the list removal share the
                                            // lock, so two threads finishing at once cannot lose
                                            // an increment or corrupt the list.
                                            lock (HmdCheckShowLock)
                                            {
                                                index++;
                                                // Sets IsBusy back to true on every finished check,
                                                // so the indicator stays on while results come in.
                                                Global.IsBusy = true;
                                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaijianceheimingdan")}({index}/{totalCount})";
                                                // Each thread removes itself from threadList when it
                                                // ends. The wait loop below relies on the list
                                                // reaching zero, so a thread that throws before this
                                                // line is never removed and the wait never ends.
                                                threadList.Remove(thModel);
                                            }
                                        });
                                        // Throttle: no more than 200 check threads run at once.
                                        // The count is read without the lock, so the limit may be
                                        // passed by a small amount.
                                        while (true)
                                        {
                                            if (threadList.Count < 200)
                                            {
                                                break;
                                            }
                                            // Polls every 10 ms until a running thread removes
                                            // itself.
                                            Thread.Sleep(10);
                                        }
                                        // Background threads do not keep the process alive, so
                                        // closing the application does not wait for open cloud
                                        // calls.
                                        thModel.IsBackground = true;
                                        // threadList is shared with the worker threads, so adding
                                        // goes through the same lock they use to remove.
                                        lock (HmdCheckShowLock)
                                        {
                                            threadList.Add(thModel);
                                        }
                                        // The thread is started only after it is in threadList. A
                                        // check that finishes quickly therefore finds itself there
                                        // when it calls Remove.
                                        thModel.Start();
                                    }
                                    // Waits until every check thread has removed itself. Only then
                                    // are the stored hmdtype values final enough to reload.
                                    while (true)
                                    {
                                        // The starting loop has ended at this point, so no thread
                                        // is added again and a count of zero means all checks are
                                        // done.
                                        if (threadList.Count == 0)
                                        {
                                            break;
                                        }
                                        // Sleeps between polls so the wait does not spin the CPU.
                                        Thread.Sleep(10);
                                    }

                                    // Reloads synchronously on this worker thread, so the
                                    // exportList built below sees the new hmdType and hmdState
                                    // values.
                                    Query(false);

                                    // With no flagged or failed numbers, nothing more happens. The
                                    // page was already reloaded by Query(false).
                                    if (hmdList.Count > 0)
                                    {
                                        // The dialog must run on the UI thread. Invoke blocks this
                                        // worker until the whole lambda, including the file
                                        // dialog, has returned.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            if (WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifoudaochufengxianhaoma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                            {
                                                // Builds the export from the reloaded page by
                                                // number. Rows whose number appears several times
                                                // are all exported, and all of them are deleted
                                                // below.
                                                List<CallNumber> exportList = this.CallNumberList.Where(t => hmdList.Any(p => p == t.number)).ToList();
                                                // The save dialog opens on the UI thread inside the
                                                // same Invoke, right after the user agrees.
                                                SaveFileDialog fileDialog = new SaveFileDialog();
                                                // Only the .xls pattern is offered, and DefaultExt
                                                // adds ".xls" when the user types a bare name.
                                                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                                                fileDialog.DefaultExt = "xls";
                                                // If the save dialog is cancelled, nothing is
                                                // exported or deleted and the list is not refreshed.
                                                if (fileDialog.ShowDialog() == true)
                                                {
                                                    // The export runs on its own task so the UI thread
                                                    // is freed as soon as the file name is chosen.
                                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                    {
                                                        try
                                                        {
                                                            // Sets IsBusy again for the export, because the
                                                            // outer task's finally clears it once this task has
                                                            // been started.
                                                            Global.IsBusy = true;
                                                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");
                                                            // Converts the rows chosen from the reloaded page.
                                                            // Their hmdState text already reflects the new
                                                            // codes.
                                                            DataTable exportData = exportList.ToDataTable();
                                                            // ToDataTable puts the internal CallNumber fields
                                                            // first. The five leading columns are dropped by
                                                            // position, so the field order in CallNumber must
                                                            // match this code.
                                                            exportData.Columns.RemoveAt(0);
                                                            exportData.Columns.RemoveAt(0);
                                                            exportData.Columns.RemoveAt(0);
                                                            exportData.Columns.RemoveAt(0);
                                                            exportData.Columns.RemoveAt(0);
                                                            // Drops the raw code column. The localized hmdState
                                                            // column stays and is renamed below.
                                                            exportData.Columns.Remove("hmdType");
                                                            // In SINGLE mode one more leading column is dropped.
                                                            // QueryExcute leaves userid unset there, so the
                                                            // column carries no data.
                                                            if (Global.ProgramType == PType.Local)
                                                            {
                                                                exportData.Columns.RemoveAt(0);
                                                            }
                                                            // Renames the remaining model columns to localized
                                                            // headers. Columns not listed keep their property
                                                            // names.
                                                            foreach (DataColumn dc in exportData.Columns)
                                                            {
                                                                switch (dc.ColumnName)
                                                                {
                                                                    case "displaynumber":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("haoma");
                                                                        break;
                                                                    case "iscall":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("bodazhuangtai");
                                                                        break;
                                                                    case "contactsname":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("xinming");
                                                                        break;
                                                                    case "datetime":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("daorushijian");
                                                                        break;
                                                                    case "username":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("yonghu");
                                                                        break;
                                                                    case "connectstate":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("jietongzhuangtai");
                                                                        break;
                                                                    case "hmdState":
                                                                        dc.ColumnName = CommonExcute.GetStringByName("heimingdan");
                                                                        break;
                                                                }
                                                            }
                                                            // Writes the table to the chosen path as an Excel
                                                            // file.
                                                            CommonExcute.DataTableToExcel(exportData, fileDialog.FileName);

                                                            // The flagged numbers are deleted only after the
                                                            // Excel file has been written. If writing fails, the
                                                            // exception skips this delete and the numbers stay
                                                            // in the list.
                                                            string sql = $"delete from callnumber where number in ('{string.Join("','", hmdList.Select(t => t.Replace("'", "''")))}')";
                                                            // The delete goes to the same database that holds
                                                            // the rows.
                                                            if (Global.ProgramType == PType.LAN)
                                                            {
                                                                Global.LanDBCommon.ExecuteSql(sql);
                                                            }
                                                            else
                                                            {
                                                                SQLiteCommon.ExecuteSql(sql);
                                                            }

                                                            // The completion message needs the UI thread, so it
                                                            // is shown through the dispatcher from this task.
                                                            Application.Current.Dispatcher.Invoke(() =>
                                                            {
                                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                                                            });
                                                            // Reloads from page 1 so the deleted numbers
                                                            // disappear from the grid.
                                                            Search();
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // Failures are only logged. The user sees no error
                                                            // dialog.
                                                            CommonExcute.WriteException(ex);
                                                        }
                                                        finally
                                                        {
                                                            // Always turns the indicator off, whether the export
                                                            // succeeded or failed.
                                                            Global.IsBusy = false;
                                                        }
                                                    });


                                                }
                                            }
                                            else
                                            {
                                                // When the user declines the export, only the list
                                                // is refreshed; nothing is deleted.
                                                Search();
                                            }
                                        });
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                // Note that this clears the busy flag as soon as the export task
                                // has been started, while the export itself sets the flag again.
                                Global.IsBusy = false;
                            }
                        });
                    }
                    else
                    {
                        // This message is shown on the calling UI thread, before any background
                        // work begins.
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyoukaiqiheimingdangongneng"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Catches errors from the checks done before the task starts, such as reading the
                // Global settings.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        private void UpPage()
        {
            // Moves one page back and reloads it.
            try
            {
                // On page 1 the command does nothing.
                if (CurrPage > 1)
                {
                    // CurrPage changes before the rows arrive, because Query runs in the
                    // background by default.
                    CurrPage--;
                    Query();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the full exception.
                CommonExcute.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private void DownPage()
        {
            try
            {
                // Uses TotalPage from the last recount. Rows added since then only count after the
                // next Search.
                if (TotalPage > CurrPage)
                {
                    // The new page is loaded in the background, like UpPage.
                    CurrPage++;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }

        }

        /// <summary>
        /// Recounts the rows the user may see, derives DataCount and TotalPage, and returns to page
        /// 1.
        /// </summary>
        private void UpdatePage()
        {
            try
            {
                string sql = string.Empty;
                // Admins count the whole table.
                sql = $"select count(*) from callnumber";
                if (!Global.IsAdmin)
                {
                    // The non-admin count uses Global.UserMember, while QueryExcute filters rows
                    // with Global.DiyUserMember. The page count is only correct while both select
                    // the same rows.
                    sql = $"select count(*) from callnumber where (userid = { Global.LoginUser.ID}{(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                }
                DataTable dt;
                // PType.Local reads through SQLiteCommon, and every other program type reads
                // through LanDBCommon.
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                // count(*) returns one row with one cell, and Convert.ToInt32 handles the numeric
                // type the provider returns.
                var count = Convert.ToInt32(dt.Rows[0][0]);
                DataCount = count;
                // Ceiling division with a minimum of one page. For example, 85 rows at 40 per page
                // gives 2 + 1 = 3 pages, and 0 rows gives 1 page.
                TotalPage = count / PageSize;
                if (count % PageSize != 0)
                {
                    TotalPage += 1;
                }
                if (TotalPage == 0)
                {
                    TotalPage = 1;
                }
                // Every recount goes back to page 1, so an import, delete or search always shows
                // the first page.
                CurrPage = 1;
            }
            catch (Exception ex)
            {
                // If the count fails, TotalPage and CurrPage keep their old values.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// isTask=false runs the query on the caller's thread. Callers that must see the new
        /// CallNumberList right away pass false.
        /// </summary>
        private void Query(bool isTask = true)
        {
            // With isTask true the task is not awaited, so exceptions inside it are handled by
            // QueryExcute's own catch.
            try
            {
                if (isTask)
                {
                    Task.Factory.StartNew(() =>
                    {
                        QueryExcute();
                    });
                }
                else
                {
                    QueryExcute();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void QueryExcute()
        {
            // Loads one page of rows, fills in contact and user details, and publishes it as
            // CallNumberList.
            try
            {
                string sql = string.Empty;

                // Stays empty when there are no custom phone columns, so the contact query then
                // matches only on phone.
                string mergeSql = "";
                foreach (string item in GlobalDBList.DiyPhoneColumnsList)
                {
                    // Builds one "or column in ({1})" clause per custom phone column. The {1}
                    // placeholder is later replaced with the quoted number list, so a contact
                    // matches on any of its phone columns.
                    mergeSql += $" or {item} in ({{1}})";
                }
                // The left join keeps numbers that have no contact. DBNull.ToString gives an empty
                // string for their name.
                sql = $@" select a.*,b.name from callnumber a left join contactsinfo b on a.number = b.phone";
                if (!Global.IsAdmin)
                {
                    // Non-admins see their own rows plus those matched by the DiyUserMember
                    // fragment, which is joined with or inside the parentheses.
                    sql += $" where (a.userid = { Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.DiyUserMember) ? " or " + Global.DiyUserMember : "")} ) ";
                }

                // SQL "limit offset,count": page 3 at 40 per page gives "limit 80,40". CurrPage
                // must be 1 or more.
                sql += $" limit {(CurrPage - 1) * PageSize},{PageSize} ";
                // There is no ORDER BY, so the rows of each page come in whatever order the
                // database returns them.
                DataTable dt;
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                // The rows are built in a separate collection and assigned once at the end, so the
                // bound grid never sees a half-filled page.
                ObservableCollection<CallNumber> temp = new ObservableCollection<CallNumber>();
                int tempindex = 1;
                // Distinct user ids as strings. It is filled only in LAN mode, for the user-name
                // lookup.
                List<string> userIds = new List<string>();
                // Distinct quoted numbers for the IN list of the contact query.
                List<string> numberList = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    CallNumber model = new CallNumber();
                    // The row id is what DeleteSelected uses to delete checked or selected rows.
                    model.id = Convert.ToInt32(row["id"]);
                    // userid is read only in LAN mode. An empty value becomes -1, which matches no
                    // user in the lookup below.
                    if (Global.ProgramType == PType.LAN)
                    {
                        string userid = row["userid"].ToString();
                        model.userid = -1;
                        if (!string.IsNullOrWhiteSpace(userid))
                        {
                            model.userid = Convert.ToInt32(userid);
                        }
                    }
                    // index is the 1-based row number within the current page, not within the
                    // whole table.
                    model.index = tempindex;
                    tempindex++;
                    model.number = row["number"].ToString();
                    // hmdtype may not exist in the result. If reading it throws, hmdState and
                    // hmdType stay unset instead of the row failing.
                    try
                    {
                        // Stored codes "-1", "0" and "1" map to three localized texts. Any other
                        // value, such as a row never checked, falls through to the last key.
                        model.hmdState = row["hmdtype"].ToString() == "-1" ? CommonExcute.GetStringByName("fengxianhaomajianceshibai") : row["hmdtype"].ToString() == "0" ? CommonExcute.GetStringByName("zhengchanghaoma") : row["hmdtype"].ToString() == "1" ? CommonExcute.GetStringByName("fengxianhaoma") : CommonExcute.GetStringByName("weijiance");
                        // The raw code is kept as well. HmdCheck treats a blank hmdType as never
                        // checked, and the export drops this column.
                        model.hmdType = row["hmdtype"].ToString();
                    }
                    catch
                    {
                    }
                    // Starts as the full number. The masking step near the end may replace it.
                    model.displaynumber = row["number"].ToString();
                    // A stored "0" becomes the text for weiboda, and any other value becomes the
                    // text for yiboda. HmdCheck and the connect-state step below compare against
                    // these texts.
                    model.iscall = row["iscall"].ToString() == "0" ? CommonExcute.GetStringByName("weiboda") : CommonExcute.GetStringByName("yiboda");
                    // The import time is kept as the database's string form.
                    model.datetime = row["datetime"].ToString();

                    model.contactsname = row["name"].ToString();
                    temp.Add(model);
                    // A -1 id from an empty userid is collected too, and the lookup simply finds
                    // no user for it.
                    if (Global.ProgramType == PType.LAN && !userIds.Any(t => t == model.userid.ToString()))
                    {
                        userIds.Add(model.userid.ToString());
                    }
                    // Numbers are quoted and escaped here, once each, so they can go straight into
                    // the IN list of the contact query.
                    var insertPhone = $"'{model.number.Replace("'", "''")}'";
                    if (!numberList.Any(t => t == insertPhone))
                    {
                        numberList.Add(insertPhone);
                    }
                }

                List<User> userList = new List<User>();
                List<TmpContactsInfoModel> contactList = new List<TmpContactsInfoModel>();
                List<TempCalllogModel> tempCalllogList = new List<TempCalllogModel>();

                // In PType.Local mode userIds stays empty, so this LAN-only query is skipped and
                // every username stays null.
                if (userIds.Count > 0)
                {
                    // The user table is only read through LanDBCommon, so this must only run when
                    // userIds is filled, which happens only in LAN mode.
                    userList = Global.LanDBCommon.GetListBySQL<User>($"select * from user where id in ({string.Join(",", userIds)})", "");
                }
                if (numberList.Count > 0)
                {
                    string searchSql = string.Empty;
                    // The numbers are already quoted and escaped, so joining them with commas
                    // gives a valid IN list.
                    string numbers = string.Join(",", numberList);
                    if (!Global.IsAdmin)
                    {
                        // Non-admin users only see names from contacts within the same user filter
                        // as the rows. In LAN mode smartphoneisowncreate is also read for the
                        // masking rule.
                        searchSql = $"select name,phone{(Global.ProgramType == PType.LAN ? ",smartphoneisowncreate" : "")} from contactsinfo a where (phone in({numbers}){mergeSql.Replace("{1}", numbers)}) and (a.userid = {Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.DiyUserMember) ? " or " + Global.DiyUserMember : "")})";
                    }
                    else
                    {
                        // Admins match contacts from any user.
                        searchSql = $"select name,phone{(Global.ProgramType == PType.LAN ? ",smartphoneisowncreate" : "")} from contactsinfo a where (phone in({numbers}) {mergeSql.Replace("{1}", numbers)})";
                    }
                    foreach (DataRow row in (Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(searchSql) : Global.LanDBCommon.GetDataTable(searchSql)).Rows)
                    {
                        TmpContactsInfoModel model = new TmpContactsInfoModel()
                        {
                            name = row["name"].ToString(),
                            phone = row["phone"].ToString(),
                            smartphoneisowncreate = Global.ProgramType == PType.LAN ? row["smartphoneisowncreate"].ToString() : ""
                        };
                        contactList.Add(model);
                    }
                }
                foreach (var item in temp)
                {
                    // Gets a null username when no user matches, which is always the case in
                    // PType.Local mode.
                    item.username = userList.FirstOrDefault(t => t.ID == item.userid)?.UserName;
                    // Compares only the phone column. A contact found in SQL through a custom
                    // phone column does not match here, so it does not affect masking.
                    var temContactModel = contactList.FirstOrDefault(t => t.phone == item.number);
                    // tempCalllogList is never filled in this method, so connectstate always stays
                    // unset here.
                    if (item.iscall == CommonExcute.GetStringByName("yiboda"))
                    {
                        var tempCalllog = tempCalllogList.FirstOrDefault(t => t.number == item.number);
                        if (tempCalllog != null)
                        {
                            item.connectstate = tempCalllog.talktime == "0" ? CommonExcute.GetStringByName("weijietong") : CommonExcute.GetStringByName("yijietong");
                            if (!string.IsNullOrWhiteSpace(tempCalllog.airesult))
                            {
                                item.connectstate += $" ({tempCalllog.airesult})";
                            }
                        }
                    }
                    // In LAN mode, non-admins without the hide-number permission see masked
                    // numbers for contacts whose smartphoneisowncreate is "false". A number with
                    // no matching contact is shown in full.
                    if (Global.ProgramType == PType.LAN && !Global.IsAdmin && !Global.IsLookHideNumber)
                    {
                        // GetHideNumber makes the masked form. The comparison ignores case because
                        // of ToLower.
                        item.displaynumber = temContactModel?.smartphoneisowncreate?.ToString().ToLower() == "false" ? CommonExcute.GetHideNumber(item.number) : item.number;
                    }
                }
                // The whole collection is replaced at once, which raises change notices for both
                // CallNumberList and NumberCount.
                CallNumberList = temp;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Both steps run on the calling thread. Search calls this from a background task.
        /// </summary>
        private void InitQuery()
        {
            // The count must come first, because UpdatePage resets CurrPage to 1 and the query
            // reads CurrPage.
            try
            {
                //先更新总数
                UpdatePage();
                //再查询
                Query(false);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public void Search()
        {
            // Runs the recount and reload in the background and keeps the busy indicator on until
            // the rows are loaded.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The indicator stays on until both the count and the page load have finished,
                    // because InitQuery calls Query(false).
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");

                    // Any failure inside is already logged by UpdatePage or QueryExcute. This
                    // catch covers the rest.
                    InitQuery();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Clears the indicator even if the reload failed.
                    Global.IsBusy = false;
                }
            });
        }

        #endregion

        #region 字段

        /// <summary>
        /// The setter does not check the range. UpPage, DownPage and UpdatePage keep it between 1
        /// and TotalPage.
        /// </summary>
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
        /// <summary>
        /// Raises a change notice so the view's page display updates.
        /// </summary>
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

        /// <summary>
        /// Changing it does not reload anything. The new size takes effect on the next UpdatePage
        /// and query.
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
        /// Set only by UpdatePage.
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
        /// <summary>
        /// This is the number of rows on the current page. The total number of rows is in
        /// DataCount.
        /// </summary>
        public int NumberCount
        {
            get
            {
                // Returns 0 before the first load, when the collection is still null.
                if (this.CallNumberList == null)
                {
                    return 0;
                }
                else
                {
                    return this.CallNumberList.Count;
                }
            }
        }
        /// <summary>
        /// Raises a change notice when set, for the view to bind.
        /// </summary>
        public bool ImportTypeEnable
        {
            get
            {
                return importTypeEnable;
            }
            set
            {
                importTypeEnable = value;
                RaisePropertyChanged("ImportTypeEnable");
            }
        }
        /// <summary>
        /// Raises a change notice when set. Init assigns it after building the list.
        /// </summary>
        public KeyValueInfo SelectedImportType
        {
            get
            {
                return selectedImportType;
            }
            set
            {
                selectedImportType = value;
                RaisePropertyChanged("SelectedImportType");
            }
        }
        /// <summary>
        /// Replaced as a whole list by Init, and the notice tells the view to re-read it.
        /// </summary>
        public List<KeyValueInfo> ImportTypeList
        {
            get
            {
                return importTypeList;
            }
            set
            {
                importTypeList = value;
                RaisePropertyChanged("ImportTypeList");
            }
        }
        /// <summary>
        /// Set by the view through binding and read by DeleteSelected.
        /// </summary>
        public CallNumber SelectedCallNumber
        {
            get
            {
                return selectedCallNumber;
            }
            set
            {
                selectedCallNumber = value;
                RaisePropertyChanged("SelectedCallNumber");
            }
        }
        /// <summary>
        /// The setter also raises NumberCount, because that property is derived from this
        /// collection.
        /// </summary>
        public ObservableCollection<CallNumber> CallNumberList
        {
            get
            {
                return callNumberList;
            }
            set
            {
                callNumberList = value;
                RaisePropertyChanged("CallNumberList");
                RaisePropertyChanged("NumberCount");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 导入
        /// </summary>
        private void Import()
        {
            // Reads numbers from a text or Excel file, drops duplicates if the user agrees, and
            // inserts the rest in batches.
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // CSV, TXT, XLS and XLSX files can be chosen. Excel formats go through
                // CommonExcute.ExcelToDataTable.
                openFileDialog.Filter = $"{CommonExcute.GetStringByName("callnumberfilter")}|*.csv;*.txt;*.xls;*.xlsx";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");

                // Each entry pairs a 1-based position with the number text. The position keeps
                // equal numbers apart in later removals.
                List<Tuple<int, string>> nums = new List<Tuple<int, string>>();
                // If the dialog is cancelled, nothing runs and the list is not reloaded.
                if (openFileDialog.ShowDialog() == true)
                {
                    // The dialog object is used inside the task, after ShowDialog has returned on
                    // the UI thread.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");

                            // The extension is taken from the last dot of the file name. A name
                            // without a dot makes LastIndexOf return -1, Substring throws, and the
                            // error is logged.
                            var fileType = openFileDialog.SafeFileName.Substring(openFileDialog.SafeFileName.LastIndexOf("."), openFileDialog.SafeFileName.Length - openFileDialog.SafeFileName.LastIndexOf("."));
                            // The extension check ignores case, so ".TXT" counts as text.
                            if (fileType.ToLower() == ".csv" || fileType.ToLower() == ".txt")
                            {
                                // Each line of the file is treated as one number.
                                using (var stream = openFileDialog.OpenFile())
                                {
                                    // StreamReader's default is UTF-8 with byte-order-mark
                                    // detection.
                                    using (var sr = new StreamReader(stream))
                                    {
                                        var line = 1;
                                        while (!sr.EndOfStream)
                                        {
                                            string text = sr.ReadLine();
                                            if (!string.IsNullOrWhiteSpace(text))
                                            {
                                                // All spaces are removed, so "138 0000" and
                                                // "1380000" count as the same number for duplicate
                                                // checks.
                                                text = text.Replace(" ", "");

                                                // line counts only non-blank lines, so it is an
                                                // entry position, not the line number in the file.
                                                nums.Add(new Tuple<int, string>(line++, text));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DataTable excelTempData = new DataTable();
                                // A null result means the file could not be read as a table, and
                                // the else branch below warns the user.
                                excelTempData = CommonExcute.ExcelToDataTable(openFileDialog.FileName);
                                if (excelTempData != null)
                                {
                                    // The column names are collected to check for a header row.
                                    List<string> columnList = new List<string>();
                                    foreach (DataColumn item in excelTempData.Columns)
                                    {
                                        columnList.Add(item.ColumnName);
                                    }
                                    // If a header cell equals the localized "number" caption, the
                                    // first row is a header. Otherwise the reader's first row was
                                    // real data that became column names, so the first column name
                                    // is added back as entry 1 and the data rows shift by one.
                                    // Either way only column 0 is read.
                                    if (columnList.Any(t => t == CommonExcute.GetStringByName("haoma")))
                                    {
                                        foreach (DataRow dr in excelTempData.Rows)
                                        {
                                            // Only the first column is read, and blank cells are
                                            // skipped.
                                            var text = dr[0].ToString();
                                            if (!string.IsNullOrWhiteSpace(text))
                                            {
                                                text = text.Replace(" ", "");

                                                // The position is the row index plus one, so the
                                                // first data row below a header is position 1.
                                                nums.Add(new Tuple<int, string>(excelTempData.Rows.IndexOf(dr) + 1, text));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Adds back the value that the reader turned into a column
                                        // name. It is not checked for blanks.
                                        nums.Add(new Tuple<int, string>(1, excelTempData.Columns[0].ColumnName));
                                        foreach (DataRow dr in excelTempData.Rows)
                                        {
                                            var text = dr[0].ToString();
                                            if (!string.IsNullOrWhiteSpace(text))
                                            {
                                                text = text.Replace(" ", "");

                                                // The offset is 2 because position 1 is the
                                                // header-turned-value. Row index 0 becomes position
                                                // 2.
                                                nums.Add(new Tuple<int, string>(excelTempData.Rows.IndexOf(dr) + 2, text));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The warning is shown through the dispatcher because this
                                    // code runs on a background task.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                    });
                                    // The return still passes through the finally block, so Search
                                    // reloads the list.
                                    return;
                                }
                            }
                            // With nothing read, the database is left unchanged.
                            if (nums.Count > 0)
                            {
                                // The start time for the duration that ShowUseTime reports at the
                                // end.
                                DateTime time = DateTime.Now;
                                string sql = string.Empty;
                                // Key "0" (clear) first deletes existing rows: all rows in SINGLE
                                // mode, only the user's own rows in LAN mode. Only then is the
                                // list of existing numbers read, so the duplicate check sees what
                                // is left.
                                if (SelectedImportType.key == "0")
                                {
                                    // Admins in PType.Local mode and everyone in LAN mode go
                                    // through this branch. Only the LAN form limits the delete to
                                    // the user's own rows.
                                    sql = "delete from callnumber";
                                    if (Global.ProgramType == PType.LAN)
                                    {
                                        sql = $"delete from callnumber where userid = {Global.LoginUser.ID}";
                                    }
                                    if (Global.ProgramType == PType.Local)
                                    {
                                        SQLiteCommon.ExecuteSql(sql);
                                    }
                                    else
                                    {
                                        Global.LanDBCommon.ExecuteSql(sql);
                                    }
                                }
                                // Existing numbers are read for the duplicate check. Non-admin
                                // users only check against rows in their own scope.
                                sql = "select number from callnumber";
                                if (!Global.IsAdmin)
                                {
                                    sql = $"select number from callnumber where (userid = {Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                                }
                                // A null or empty result means no existing numbers, so no file
                                // entry is marked as already stored.
                                var dtNum = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                                // exists counts every marked entry, whether it is already stored
                                // or repeated in the file. The prompt shows this total.
                                int exists = 0;
                                List<Tuple<int, string>> deleteList = new List<Tuple<int, string>>();
                                if (dtNum != null && dtNum.Rows.Count > 0)
                                {
                                    // Each lookup scans the in-memory table, so a large file
                                    // compared with a large table takes time.
                                    foreach (var item in nums)
                                    {
                                        // Escapes single quotes for the DataTable.Select filter,
                                        // which would otherwise break on a number that contains a
                                        // quote.
                                        if (dtNum.Select($"number = '{item.Item2.Replace("'", "''")}'").Count() > 0)
                                        {
                                            // The whole tuple is stored, so only this entry is
                                            // removed later and not other entries with the same
                                            // number.
                                            deleteList.Add(item);
                                            exists++;
                                        }
                                    }
                                }

                                // The progress counters only advance here when the file has
                                // repeats. Otherwise this phase shows no progress.
                                int index = 1;
                                int tatolCount = nums.Count;
                                // Finds repeats within the file itself. The first entry of each
                                // group is kept, and later ones are marked unless they are already
                                // marked as present in the table. exists then counts both kinds.
                                if (nums.GroupBy(t => t.Item2).Count() != nums.Count)
                                {
                                    // Example: (1,"a"), (2,"b") and (3,"a") give group "a" with
                                    // two entries. (3,"a") is marked and exists goes up by one. If
                                    // "a" was also stored already, (1,"a") was marked earlier, so
                                    // neither copy is imported.
                                    foreach (var item in nums.GroupBy(t => t.Item2))
                                    {
                                        if (item.Count() > 1)
                                        {
                                            int tmpindex = 0;
                                            foreach (var item1 in item)
                                            {
                                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaijiancha")} ({index}/{tatolCount})";
                                                Global.IndicateProgressValue = (index * 1.0) / tatolCount;
                                                // tmpindex 0 is the first entry of the group, which
                                                // is kept unless the table check already marked it.
                                                if (!deleteList.Contains(item1) && tmpindex != 0)
                                                {
                                                    exists++;
                                                    deleteList.Add(item1);
                                                }
                                                tmpindex++;
                                                index++;
                                            }
                                        }
                                        else
                                        {
                                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaijiancha")} ({index}/{tatolCount})";
                                            Global.IndicateProgressValue = (index * 1.0) / tatolCount;
                                            index++;
                                        }
                                    }
                                }

                                // With no duplicates, no question is asked and every entry is
                                // inserted.
                                if (deleteList.Count > 0)
                                {
                                    // Asks the user on the UI thread whether to drop the
                                    // duplicates. Invoke blocks until an answer, so nums is
                                    // settled before the insert.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // If the user answers no, every entry is inserted,
                                        // including repeats and numbers already stored.
                                        if (WpfUIKit.Controls.DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("tishi48")}{exists}\r\n{CommonExcute.GetStringByName("tishi49")}", CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                        {
                                            foreach (var item in deleteList)
                                            {
                                                // Tuple equality compares values, and a (position,
                                                // number) pair is unique, so Remove deletes exactly
                                                // the marked entry.
                                                nums.Remove(item);
                                            }
                                            // The number of removed entries is logged.
                                            CommonExcute.WriteLog("导入号码去除重复 Count=" + exists);
                                        }
                                        else
                                        {
                                            CommonExcute.WriteLog("导入号码不去除重复");
                                        }
                                    });
                                }

                                // Each inner list becomes one multi-row INSERT statement.
                                List<List<string>> importList = new List<List<string>>();
                                List<string> tempImportSql = new List<string>();
                                string columns = string.Empty;
                                // tempcount is the 1-based slot in the current batch. A batch is
                                // closed when it would go past Config.MaxImportCount.
                                int tempcount = 1;
                                index = 1;
                                // Recounted because the prompt may have removed entries. If all
                                // were removed, the loop and the inserts are skipped.
                                tatolCount = nums.Count;
                                foreach (Tuple<int, string> num in nums)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaidaoru")} ({index}/{tatolCount})";
                                    Global.IndicateProgressValue = (index * 1.0) / tatolCount;
                                    // Sets the column list on the first entry only. PType.Local
                                    // rows have no userid column.
                                    if (nums.IndexOf(num) == 0)
                                    {
                                        columns = Global.ProgramType == PType.Local ? "(number,iscall,datetime)" : "(number,iscall,datetime,userid)";
                                    }
                                    // Splits the rows into INSERT statements of at most
                                    // Config.MaxImportCount rows each. With 1000 per batch and
                                    // 2500 rows, that gives 1000, 1000 and 500.
                                    if (tempcount > Config.MaxImportCount)
                                    {
                                        // A copy is stored and a new list is started, so later
                                        // additions do not change the stored batch.
                                        importList.Add(new List<string>(tempImportSql));
                                        tempImportSql = new List<string>();
                                        tempcount = 1;
                                    }
                                    if (Global.ProgramType == PType.Local)
                                    {
                                        // Each row is saved as not dialed ('0'), stamped with the
                                        // current time. The LAN form also records the importing
                                        // user.
                                        tempImportSql.Add($"('{num.Item2.Replace("'", "''")}','0','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}')");
                                    }
                                    else
                                    {
                                        tempImportSql.Add($"('{num.Item2.Replace("'", "''")}','0','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',{Global.LoginUser.ID})");
                                    }

                                    tempcount++;
                                    index++;
                                }
                                // Adds the final partial batch. It is never empty when nums had
                                // entries.
                                if (tempImportSql.Count > 0)
                                {
                                    importList.Add(tempImportSql);
                                }
                                foreach (var item in importList)
                                {
                                    // All batches use the same column list and one timestamp
                                    // format.
                                    sql = $"insert into callnumber{columns} values {string.Join(",", item)}";
                                    if (Global.ProgramType == PType.Local)
                                    {
                                        SQLiteCommon.ExecuteSql(sql);
                                    }
                                    else
                                    {
                                        Global.LanDBCommon.ExecuteSql(sql);
                                    }
                                }

                                // Reports the time taken from the start of the database work.
                                CommonExcute.ShowUseTime(DateTime.Now - time);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error in any batch stops the remaining batches. Rows from earlier
                            // batches stay in the table.
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            Global.IsBusy = false;
                            // Search runs in finally, so the list is reloaded even when the import
                            // fails or stops early.
                            Search();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            try
            {
                // Exports only the rows of the current page, and does nothing when the page is
                // empty.
                if (this.CallNumberList?.Count > 0)
                {
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                    fileDialog.DefaultExt = "xls";
                    // If the dialog is cancelled, nothing is written.
                    if (fileDialog.ShowDialog() == true)
                    {
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");

                                // The columns are trimmed and renamed exactly as in the export
                                // inside HmdCheck, so both files have the same layout.
                                DataTable exportData = this.CallNumberList.ToDataTable();
                                exportData.Columns.RemoveAt(0);
                                exportData.Columns.RemoveAt(0);
                                exportData.Columns.RemoveAt(0);
                                exportData.Columns.RemoveAt(0);
                                exportData.Columns.RemoveAt(0);
                                exportData.Columns.Remove("hmdType");
                                if (Global.ProgramType == PType.Local)
                                {
                                    exportData.Columns.RemoveAt(0);
                                }
                                foreach (DataColumn dc in exportData.Columns)
                                {
                                    switch (dc.ColumnName)
                                    {
                                        case "displaynumber":
                                            dc.ColumnName = CommonExcute.GetStringByName("haoma");
                                            break;
                                        case "iscall":
                                            dc.ColumnName = CommonExcute.GetStringByName("bodazhuangtai");
                                            break;
                                        case "contactsname":
                                            dc.ColumnName = CommonExcute.GetStringByName("xinming");
                                            break;
                                        case "datetime":
                                            dc.ColumnName = CommonExcute.GetStringByName("daorushijian");
                                            break;
                                        case "username":
                                            dc.ColumnName = CommonExcute.GetStringByName("yonghu");
                                            break;
                                        case "connectstate":
                                            dc.ColumnName = CommonExcute.GetStringByName("jietongzhuangtai");
                                            break;
                                        case "hmdState":
                                            dc.ColumnName = CommonExcute.GetStringByName("heimingdan");
                                            break;
                                    }
                                }
                                // Nothing is deleted afterwards, unlike the export in HmdCheck.
                                CommonExcute.DataTableToExcel(exportData, fileDialog.FileName);
                                // The completion message is sent to the UI thread.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            catch (Exception ex)
                            {
                                // Errors are logged, and the busy flag is cleared in finally.
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                Global.IsBusy = false;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        private void Clean()
        {
            // Clears the callnumber table for the current user after confirmation. The command
            // does nothing while the loaded page is empty.
            if (this.CallNumberList?.Count > 0)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The confirmation is shown through the dispatcher from the background
                        // task. Cancel is the default if the dialog returns nothing.
                        MessageBoxResult msgRet = MessageBoxResult.Cancel;
                        // Invoke blocks this task until the user answers, so msgRet is set before
                        // it is tested.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            msgRet = WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi21"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel);
                        });
                        // Any answer other than OK deletes nothing, but the finally block still
                        // reloads the list.
                        if (msgRet == MessageBoxResult.OK)
                        {
                            DateTime time = DateTime.Now;
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchu");
                            string sql = string.Empty;
                            sql = "delete from callnumber";
                            // Non-admins only clear their own rows and those picked out by
                            // UserMember. Admins clear the whole table.
                            if (!Global.IsAdmin)
                            {
                                // The UserMember fragment is joined with or inside the
                                // parentheses, the same scope UpdatePage counts.
                                sql = $"delete from callnumber where (userid={Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                            }
                            if (Global.ProgramType == PType.Local)
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                            // The statement that ran is logged.
                            CommonExcute.WriteSqlLog(sql);
                            CommonExcute.ShowUseTime(DateTime.Now - time);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        Global.IsBusy = false;
                        // Reloads from page 1 after a clear or a cancel.
                        Search();
                    }
                });
            }

        }

        /// <summary>
        /// 删除选中
        /// </summary>
        private void DeleteSelected()
        {
            try
            {
                // Deletes the checked rows of the current page, or else the selected row, and then
                // reloads.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        DateTime time = DateTime.Now;
                        // The busy flag is set inside the task, so the command returns at once.
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchu");
                        string sql = string.Empty;
                        // Checked rows take priority. The single selected row is deleted only when
                        // no rows are checked, and if neither exists nothing is deleted.
                        if (this.CallNumberList.Any(t => t.ischeck))
                        {
                            // Only checked rows on the loaded page are deleted. Checks on other
                            // pages are lost when the page changes, because QueryExcute builds new
                            // objects.
                            List<CallNumber> deleteItemList = this.CallNumberList.Where(t => t.ischeck).ToList();
                            List<int> ids = new List<int>();
                            foreach (CallNumber item in deleteItemList)
                            {
                                // The progress shows the position among the checked rows. IndexOf
                                // scans the list on each step.
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishanchu")} ({deleteItemList.IndexOf(item) + 1}/{deleteItemList.Count})";
                                Global.IndicateProgressValue = (deleteItemList.IndexOf(item) + 1) * 1.0 / deleteItemList.Count;
                                ids.Add(item.id);
                            }
                            // The ids are integers, so they go into the IN list without quotes.
                            sql = $"delete from callnumber where id in({string.Join(",", ids)})";
                            if (Global.ProgramType == PType.Local)
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                        }
                        else if (SelectedCallNumber != null)
                        {
                            // Deletes one row by its id.
                            sql = $"delete from callnumber where id = {SelectedCallNumber.id}";
                            if (Global.ProgramType == PType.Local)
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                        }
                        // This is logged even when nothing was deleted.
                        CommonExcute.WriteSqlLog(sql);
                        CommonExcute.ShowUseTime(DateTime.Now - time);
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        Global.IsBusy = false;
                        // Reloads from page 1 so the deleted rows disappear.
                        Search();
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region 初始化

        /// <summary>
        /// Builds the import options from Global.IsDeleteCallNumber and loads the first page.
        /// </summary>
        private void Init()
        {
            try
            {
                List<KeyValueInfo> list = new List<KeyValueInfo>();
                // The clear mode with key "0" is offered only when this permission is set.
                if (Global.IsDeleteCallNumber)
                {
                    list.Add(new KeyValueInfo { key = "0", value = CommonExcute.GetStringByName("qingkong") });
                }
                // The append mode with key "1" is always offered.
                list.Add(new KeyValueInfo { key = "1", value = CommonExcute.GetStringByName("zhuijia") });
                ImportTypeList = list;
                // Defaults to "append" when the clear option is offered. When only append exists,
                // it is the only entry.
                SelectedImportType = ImportTypeList.Count > 1 ? ImportTypeList[1] : ImportTypeList[0];
                // The load runs in the background, so navigation returns before the rows appear.
                Search();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region INavigate 成员

        /// <summary>
        /// Always returns true and does no cleanup.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// Each visit to this view rebuilds the import options and reloads from page 1.
        /// </summary>
        public void OnNavigatedTo()
        {
            // Init runs again on each visit, so the import options follow the current permission.
            Init();
        }
        #endregion
    }
}
