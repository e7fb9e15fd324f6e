/*
 * Builds a call-count report from the call log and exports it to an Excel file. OnNavigatedTo runs
 * Init and a first Search once; later searches and exports come from the two commands bound to the
 * view. Search and Export each run on a background task and set Global.IsBusy while they work.
 * They share ReportList: Search replaces it and Export reads it. The query depends on
 * Global.ProgramType (LAN, Local or another type) and on whether the logged-in user is an admin,
 * and the result is bucketed by user or group and optionally by day.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Implements INavigate so the host page can call OnNavigatedTo and OnNavigatedFrom. The
    /// private fields below back the bindable properties in the last region, and each setter raises
    /// a change notification.
    /// </summary>
    public class ReportCountViewModel : ViewModelBase, INavigate
    {
        #region 变量
        /// <summary>
        /// Set after the first navigation has run Init and Search, so coming back to the page keeps
        /// the user's filters and last results instead of resetting them.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Current report rows, including the trailing total row when there is data. Search
        /// replaces the whole collection and never edits it in place.
        /// </summary>
        private ObservableCollection<CallReport> reportList;
        private CallReport selectedCallReport;
        private DateTime startDateTime;
        private DateTime endDateTime;
        private string userName;
        /// <summary>
        /// When true, each bucket (or the whole result outside LAN mode) is split into one row per
        /// day key.
        /// </summary>
        private bool isGroupByDay;
        /// <summary>
        /// Used only in LAN mode: buckets rows by group name instead of user name.
        /// </summary>
        private bool isGroupByGroup;
        /// <summary>
        /// Filled only in LAN mode by Init. Its first entry has id 0, and Search treats that id as
        /// no group filter.
        /// </summary>
        private ObservableCollection<UserGroup> groupList;
        private UserGroup selectedGroup;
        #endregion
        public ReportCountViewModel()
        {
            // Neither command has a can-execute check. Each action starts a background task and
            // returns at once.
            CommandSearch = new RelayCommand(() => { Search(); }, false);
            CommandExport = new RelayCommand(() => { Export(); }, false);
        }

        /// <summary>
        /// Sets the default filters: start at midnight today, end now, and day grouping on. In LAN
        /// mode it also loads the groups and puts a synthetic entry first. A failure is only
        /// logged, and any values already assigned stay in place.
        /// </summary>
        private void Init()
        {
            try
            {
                // Example: opened at 14:30, the first search runs from 00:00:00 of that day to the
                // end of the same day, because the query formats only the date part of
                // EndDateTime.
                StartDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                EndDateTime = DateTime.Now;
                IsGroupByDay = true;
                if (Global.ProgramType == PType.LAN)
                {
                    // Group loading is done only for LAN, since the Local and other queries have
                    // no group join.
                    var userGroupList = Global.LanDBCommon.GetList<UserGroup>("", "");
                    // The inserted entry has id 0, which Search recognises and skips when building
                    // the group condition. Its name is a localized label.
                    userGroupList.Insert(0, new UserGroup
                    {
                        id = 0,
                        name = CommonExcute.GetStringByName("suoyou")
                    });
                    GroupList = new ObservableCollection<UserGroup>(userGroupList);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand CommandSearch { get; set; }
        public ICommand CommandExport { get; set; }

        #region 方法
        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            // Does nothing when there are no rows. The save path is read inside the task after the
            // dialog has closed. The column work runs off the UI thread, and the completion
            // message is sent back through the dispatcher.
            if (ReportList != null && ReportList.Count > 0)
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls";
                fileDialog.DefaultExt = "xls";

                // Only a confirmed dialog starts the export; cancelling returns without touching
                // the busy flag.
                if ((bool)fileDialog.ShowDialog())
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");

                            // The switch below expects this table's columns to carry the
                            // CallReport property names. The total row is exported like any other
                            // row.
                            DataTable dataTable = CommonExcute.ToDataTable(ReportList);
                            if (Global.ProgramType == PType.Local)
                            {
                                // The Local query selects no user name, so that column would be
                                // empty and is dropped.
                                dataTable.Columns.Remove("UserName");
                            }
                            if (!isGroupByDay)
                            {
                                // Without day grouping no row has a date, so the date column is
                                // removed. This reads the flag as it stands at export time.
                                dataTable.Columns.Remove("DateTime");
                            }

                            // Renaming a column does not change the Columns collection, so it is
                            // done inside the enumeration. Each known property name gets a
                            // localized header, and any other column keeps its name.
                            foreach (DataColumn dc in dataTable.Columns)
                            {
                                switch (dc.ColumnName)
                                {
                                    case "Index":
                                        dc.ColumnName = CommonExcute.GetStringByName("xuhao");
                                        break;
                                    case "UserName":
                                        dc.ColumnName = CommonExcute.GetStringByName("yonghu");
                                        break;
                                    case "DateTime":
                                        dc.ColumnName = CommonExcute.GetStringByName("riqi");
                                        break;
                                    case "CallOutTotalCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("huchuzongshu");
                                        break;
                                    case "CallOutAnswerCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("huchujietongshuliang");
                                        break;
                                    case "CallOutUnAnswerCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("huchuweijietongshuliang");
                                        break;
                                    case "CallInTotalCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("huruzongshu");
                                        break;
                                    case "CallInAnswerCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("hurujietongshuliang");
                                        break;
                                    case "CallInUnAnswerCount":
                                        dc.ColumnName = CommonExcute.GetStringByName("huruweijietongshuliang");
                                        break;
                                    case "CallOutAnswerRate":
                                        dc.ColumnName = CommonExcute.GetStringByName("huchujietonglv");
                                        break;
                                    case "CallInAnswerRate":
                                        dc.ColumnName = CommonExcute.GetStringByName("hurujietonglv");
                                        break;
                                    case "TalkTime":
                                        dc.ColumnName = CommonExcute.GetStringByName("tonghuashichang");
                                        break;
                                    case "GroupName":
                                        dc.ColumnName = CommonExcute.GetStringByName("fenzu");
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Writes to the path chosen in the dialog. An exception here skips the
                            // completion message and is only logged.
                            CommonExcute.DataTableToExcel(dataTable, fileDialog.FileName);
                            // DialogWindow is a UI element, so the message must be shown on the
                            // dispatcher thread, not on this task's thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                            }));
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            // Cleared in finally so the busy indicator goes away even when the
                            // export fails.
                            Global.IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Search()
        {
            // The whole query and aggregation run on a background task. The view sees the result
            // only when ReportList is assigned at the end, and an exception anywhere leaves the
            // previous list in place.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichazhao");
                    // Shows or hides the date column in the view to match the grouping used for
                    // this search.
                    if (IsGroupByDay)
                    {
                        Global.ReportDateTimeEnable = Visibility.Visible;
                    }
                    else
                    {
                        Global.ReportDateTimeEnable = Visibility.Collapsed;
                    }
                    List<string> funcUser = new List<string>();
                    // No selection, or the id 0 entry inserted by Init, adds no condition.
                    if (this.SelectedGroup != null && this.SelectedGroup.id != 0) //选择组别
                    {
                        // Example: group id 5 gives "ug.id = 5", and the LAN query appends it
                        // after " and ". Only this one condition can exist, so the join never
                        // inserts a separator.
                        funcUser.Add(string.Format("ug.id = {0}", this.SelectedGroup.id));
                    }
                    //拼接方法字段
                    string funcUserString = string.Join(" and  ", funcUser);

                    ObservableCollection<CallReport> callReports = new ObservableCollection<CallReport>();
                    string sSql = string.Empty;

                    // This is the base query for programs that are not LAN. Both bounds are
                    // inclusive and compared as "yyyy-MM-dd HH:mm:ss" text; the end bound is the
                    // last second of the end day, which the date picker gives as 00:00. The
                    // descending order means day groups below come out newest first, because
                    // GroupBy keeps first-seen order.
                    sSql = string.Format("select type,talktime,answertime from calllog where answertime >= '{0}' and answertime <= '{1}' order by answertime desc", StartDateTime.ToString("yyyy-MM-dd HH:mm:ss"), EndDateTime.ToString("yyyy-MM-dd 23:59:59"));
                    // One entry per call log row, with type and talk time kept as text. The first
                    // 10 characters of the answertime text become the day key used for grouping.
                    List<TempCallReport> listTemp = new List<TempCallReport>();
                    DataTable dt = new DataTable();
                    if (Global.ProgramType == PType.LAN)
                    {
                        // The LAN query joins each call to its user and that user's group. The
                        // left join keeps users with no group; their groupname comes back empty
                        // and they share one bucket when grouping by group.
                        sSql = string.Format("select type,talktime,answertime,username,ug.name as groupname from calllog join user b on userid = b.id left join usergroup ug on ug.id = b.groupid where answertime >= '{0}' and answertime <= '{1}' {2} order by answertime desc", StartDateTime.ToString("yyyy-MM-dd HH:mm:ss"), EndDateTime.ToString("yyyy-MM-dd 23:59:59"),!string.IsNullOrWhiteSpace(funcUserString) ? " and " + funcUserString : "");
                        if (!Global.IsAdmin)
                        {
                            // Non-admins see their own calls plus whatever condition
                            // Global.UserMember holds. Both are OR-ed inside parentheses so the
                            // date and group conditions still apply to all of them.
                            sSql = string.Format("select type,talktime,answertime,username,ug.name as groupname from calllog join user b on userid = b.id left join usergroup ug on ug.id = b.groupid where answertime >= '{0}' and answertime <= '{1}' and (userid = {2} {3}) {4} order by answertime desc", StartDateTime.ToString("yyyy-MM-dd HH:mm:ss"), EndDateTime.ToString("yyyy-MM-dd 23:59:59"), Global.LoginUser.ID,!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "", !string.IsNullOrWhiteSpace(funcUserString) ? " and " + funcUserString : "");
                        }
                        DataTable dataTable = Global.LanDBCommon.GetDataTable(sSql);

                        foreach (DataRow dr in dataTable.Rows)
                        {
                            listTemp.Add(new TempCallReport
                            {
                                talktime = dr["talktime"].ToString(),
                                type = dr["type"].ToString(),
                                datetime = dr["answertime"].ToString().Substring(0, 10),
                                username = dr["username"].ToString(),
                                groupname = dr["groupname"].ToString()
                            });
                        }

                        // The user name filter runs in memory after the query, as an exact,
                        // case-sensitive match on the username column.
                        if (!string.IsNullOrWhiteSpace(UserName))
                        {
                            listTemp = listTemp.Where(t => t.username == UserName).ToList();
                        }
                        if (IsGroupByGroup)
                        {
                            // i numbers rows 1, 2, 3 and so on across all buckets and days. The
                            // total row gets a label instead of a number.
                            int i = 1;
                            var query = listTemp.GroupBy(t => t.groupname);
                            foreach (var v in query)
                            {
                                CallReport callReport = new CallReport();
                                if (!IsGroupByDay)
                                {
                                    callReport.Index = i.ToString();
                                    callReport.GroupName = v.FirstOrDefault()?.groupname;
                                    // Types 0 and 1 count as calls out, and 2 and 3 as calls in. A
                                    // row with any other type is left out of every count but still
                                    // adds its talk time.
                                    callReport.CallOutTotalCount = v.Count(t => t.type == "0" || t.type == "1");
                                    callReport.CallOutAnswerCount = v.Count(t => t.type == "0");
                                    callReport.CallOutUnAnswerCount = v.Count(t => t.type == "1");
                                    callReport.CallInTotalCount = v.Count(t => t.type == "2" || t.type == "3");
                                    callReport.CallInAnswerCount = v.Count(t => t.type == "2");
                                    callReport.CallInUnAnswerCount = v.Count(t => t.type == "3");
                                    // Each rate is answered divided by total, as a percentage with
                                    // two decimals. A zero total gives "0%" instead of dividing by
                                    // zero. Example: 3 answered out of 4 gives 75.00%.
                                    callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                    callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                    // Talk time is summed as whole seconds and formatted by
                                    // SecondToHMS. Convert.ToInt32 throws on non-numeric text, and
                                    // that ends the whole search through the catch below.
                                    callReport.TalkTime = CommonExcute.SecondToHMS(v.Sum(t => Convert.ToInt32(t.talktime)).ToString());
                                    callReports.Add(callReport);
                                    i++;
                                }
                                else
                                {
                                    // Day split inside one group: one row per day key, each
                                    // repeating the group name.
                                    var query2 = v.GroupBy(t => t.datetime);
                                    foreach (var v2 in query2)
                                    {
                                        // The object created before the branch is replaced here,
                                        // so each day gets its own row.
                                        callReport = new CallReport();
                                        callReport.Index = i.ToString();
                                        callReport.GroupName = v.FirstOrDefault()?.groupname;
                                        callReport.DateTime = v2.FirstOrDefault()?.datetime;
                                        callReport.CallOutTotalCount = v2.Count(t => t.type == "0" || t.type == "1");
                                        callReport.CallOutAnswerCount = v2.Count(t => t.type == "0");
                                        callReport.CallOutUnAnswerCount = v2.Count(t => t.type == "1");
                                        callReport.CallInTotalCount = v2.Count(t => t.type == "2" || t.type == "3");
                                        callReport.CallInAnswerCount = v2.Count(t => t.type == "2");
                                        callReport.CallInUnAnswerCount = v2.Count(t => t.type == "3");

                                        callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                        callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                        callReport.TalkTime = CommonExcute.SecondToHMS(v2.Sum(t => Convert.ToInt32(t.talktime)).ToString());

                                        callReports.Add(callReport);
                                        i++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            int i = 1;
                            // Default LAN grouping is by user name. GroupName is taken from the
                            // first call in the bucket.
                            var query = listTemp.GroupBy(t => t.username);
                            foreach (var v in query)
                            {
                                CallReport callReport = new CallReport();
                                if (!IsGroupByDay)
                                {
                                    callReport.Index = i.ToString();
                                    callReport.UserName = v.FirstOrDefault()?.username;
                                    callReport.GroupName = v.FirstOrDefault()?.groupname;
                                    callReport.CallOutTotalCount = v.Count(t => t.type == "0" || t.type == "1");
                                    callReport.CallOutAnswerCount = v.Count(t => t.type == "0");
                                    callReport.CallOutUnAnswerCount = v.Count(t => t.type == "1");
                                    callReport.CallInTotalCount = v.Count(t => t.type == "2" || t.type == "3");
                                    callReport.CallInAnswerCount = v.Count(t => t.type == "2");
                                    callReport.CallInUnAnswerCount = v.Count(t => t.type == "3");
                                    callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                    callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                    callReport.TalkTime = CommonExcute.SecondToHMS(v.Sum(t => Convert.ToInt32(t.talktime)).ToString());
                                    callReports.Add(callReport);
                                    i++;
                                }
                                else
                                {
                                    var query2 = v.GroupBy(t => t.datetime);
                                    foreach (var v2 in query2)
                                    {
                                        callReport = new CallReport();
                                        callReport.Index = i.ToString();
                                        callReport.UserName = v.FirstOrDefault()?.username;
                                        callReport.GroupName = v.FirstOrDefault()?.groupname;
                                        callReport.DateTime = v2.FirstOrDefault()?.datetime;
                                        callReport.CallOutTotalCount = v2.Count(t => t.type == "0" || t.type == "1");
                                        callReport.CallOutAnswerCount = v2.Count(t => t.type == "0");
                                        callReport.CallOutUnAnswerCount = v2.Count(t => t.type == "1");
                                        callReport.CallInTotalCount = v2.Count(t => t.type == "2" || t.type == "3");
                                        callReport.CallInAnswerCount = v2.Count(t => t.type == "2");
                                        callReport.CallInUnAnswerCount = v2.Count(t => t.type == "3");

                                        callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                        callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                        callReport.TalkTime = CommonExcute.SecondToHMS(v2.Sum(t => Convert.ToInt32(t.talktime)).ToString());

                                        callReports.Add(callReport);
                                        i++;
                                    }
                                }
                            }
                        }
                        // A total row over every filtered call is appended whenever at least one
                        // row exists. Its Index holds a localized label, and it carries no user,
                        // group or date.
                        if (callReports.Count > 0)
                        {
                            CallReport callReport = new CallReport();
                            callReport.Index = CommonExcute.GetStringByName("heji");
                            // The totals count listTemp directly, so they equal the sum of the
                            // bucket rows. Example: two users with 3 and 2 calls out give 5.
                            callReport.CallOutTotalCount = listTemp.Count(t => t.type == "0" || t.type == "1");
                            callReport.CallOutAnswerCount = listTemp.Count(t => t.type == "0");
                            callReport.CallOutUnAnswerCount = listTemp.Count(t => t.type == "1");
                            callReport.CallInTotalCount = listTemp.Count(t => t.type == "2" || t.type == "3");
                            callReport.CallInAnswerCount = listTemp.Count(t => t.type == "2");
                            callReport.CallInUnAnswerCount = listTemp.Count(t => t.type == "3");

                            callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                            callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                            callReport.TalkTime = CommonExcute.SecondToHMS(listTemp.Sum(t => Convert.ToInt32(t.talktime)).ToString());

                            callReports.Add(callReport);
                        }


                    }
                    else
                    {
                        if (!Global.IsAdmin)
                        {
                            // Non-LAN non-admins get the same user restriction as in LAN mode.
                            // There is no group condition because this query has no group join.
                            sSql = string.Format("select type,talktime,answertime from calllog where answertime >= '{0}' and answertime <= '{1}' and (userid = {2} {3}) order by answertime desc", StartDateTime.ToString("yyyy-MM-dd HH:mm:ss"), EndDateTime.ToString("yyyy-MM-dd 23:59:59"), Global.LoginUser.ID, !string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "");
                        }


                        // Local mode reads the SQLite store. Any other non-LAN type still goes
                        // through the LAN database object with the simpler query.
                        DataTable dataTable = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sSql) : Global.LanDBCommon.GetDataTable(sSql);
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            listTemp.Add(new TempCallReport
                            {
                                talktime = dr["talktime"].ToString(),
                                type = dr["type"].ToString(),
                                datetime = dr["answertime"].ToString().Substring(0, 10)
                            });
                        }
                        // With no rows, callReports stays empty, and the view gets an empty list
                        // with no total row.
                        if (listTemp.Count > 0)
                        {
                            // Without day grouping there is a single summary row numbered 1 and no
                            // separate total row, because a total would repeat the same numbers.
                            if (!IsGroupByDay)
                            {
                                CallReport callReport = new CallReport();
                                callReport.Index = "1";
                                callReport.CallOutTotalCount = listTemp.Count(t => t.type == "0" || t.type == "1");
                                callReport.CallOutAnswerCount = listTemp.Count(t => t.type == "0");
                                callReport.CallOutUnAnswerCount = listTemp.Count(t => t.type == "1");
                                callReport.CallInTotalCount = listTemp.Count(t => t.type == "2" || t.type == "3");
                                callReport.CallInAnswerCount = listTemp.Count(t => t.type == "2");
                                callReport.CallInUnAnswerCount = listTemp.Count(t => t.type == "3");

                                callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                callReport.TalkTime = CommonExcute.SecondToHMS(listTemp.Sum(t => Convert.ToInt32(t.talktime)).ToString());

                                callReports.Add(callReport);
                            }
                            else
                            {
                                int i = 1;
                                var query = listTemp.GroupBy(t => t.datetime);
                                foreach (var v in query)
                                {
                                    CallReport callReport = new CallReport();
                                    callReport.Index = i.ToString();
                                    callReport.DateTime = v.FirstOrDefault()?.datetime;
                                    callReport.CallOutTotalCount = v.Count(t => t.type == "0" || t.type == "1");
                                    callReport.CallOutAnswerCount = v.Count(t => t.type == "0");
                                    callReport.CallOutUnAnswerCount = v.Count(t => t.type == "1");
                                    callReport.CallInTotalCount = v.Count(t => t.type == "2" || t.type == "3");
                                    callReport.CallInAnswerCount = v.Count(t => t.type == "2");
                                    callReport.CallInUnAnswerCount = v.Count(t => t.type == "3");

                                    callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                    callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                    callReport.TalkTime = CommonExcute.SecondToHMS(v.Sum(t => Convert.ToInt32(t.talktime)).ToString());


                                    callReports.Add(callReport);
                                    i++;
                                }
                                // Always true at this point, because listTemp is non-empty and so
                                // at least one day row was added.
                                if (callReports.Count > 0)
                                {
                                    CallReport callReport = new CallReport();
                                    callReport.Index = CommonExcute.GetStringByName("heji");
                                    callReport.CallOutTotalCount = listTemp.Count(t => t.type == "0" || t.type == "1");
                                    callReport.CallOutAnswerCount = listTemp.Count(t => t.type == "0");
                                    callReport.CallOutUnAnswerCount = listTemp.Count(t => t.type == "1");
                                    callReport.CallInTotalCount = listTemp.Count(t => t.type == "2" || t.type == "3");
                                    callReport.CallInAnswerCount = listTemp.Count(t => t.type == "2");
                                    callReport.CallInUnAnswerCount = listTemp.Count(t => t.type == "3");

                                    callReport.CallOutAnswerRate = callReport.CallOutTotalCount == 0 ? "0%" : ((double)callReport.CallOutAnswerCount / (double)callReport.CallOutTotalCount * 100).ToString("f2") + "%";
                                    callReport.CallInAnswerRate = callReport.CallInTotalCount == 0 ? "0%" : ((double)callReport.CallInAnswerCount / (double)callReport.CallInTotalCount * 100).ToString("f2") + "%";
                                    callReport.TalkTime = CommonExcute.SecondToHMS(listTemp.Sum(t => Convert.ToInt32(t.talktime)).ToString());

                                    callReports.Add(callReport);
                                }
                            }
                        }
                    }
                    // A new collection replaces the bound one, and the setter raises the change
                    // notification for it.
                    ReportList = callReports;

                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        #endregion

        #region INavigate
        /// <summary>
        /// Leaving the page is always allowed; nothing is saved or cancelled.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// Only the first navigation does work. Init runs synchronously, so the defaults are set
        /// before Search starts its task and reads them.
        /// </summary>
        public void OnNavigatedTo()
        {
            if (!isInit)
            {
                Init();
                Search();
                isInit = true;
            }
        }
        #endregion

        #region 字段
        /// <summary>
        /// Read-only pass-through of Global.IsShowUser. Nothing in this class raises a change
        /// notification for it.
        /// </summary>
        public Visibility IsShowUser
        {
            get
            {
                return Global.IsShowUser;
            }
        }
        public ObservableCollection<CallReport> ReportList
        {
            get
            {
                return reportList;
            }
            set
            {
                reportList = value;
                RaisePropertyChanged("ReportList");
            }
        }
        public CallReport SelectedCallReport
        {
            get
            {
                return selectedCallReport;
            }
            set
            {
                selectedCallReport = value;
                RaisePropertyChanged("CallReport");
            }
        }
        /// <summary>
        /// Formatted to the second in the query and used as an inclusive lower bound.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                startDateTime = value;
                RaisePropertyChanged("StartDateTime");
                
            }

        }

        /// <summary>
        /// Only its date part reaches the query, so any time of day on the chosen date gives the
        /// same upper bound.
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                endDateTime = value;
                RaisePropertyChanged("EndDateTime");
            }
        }

        /// <summary>
        /// Used only in LAN mode. A null, empty or whitespace value means no user filter.
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        /// <summary>
        /// Changing it does not re-run Search. It takes effect on the next search, and Export reads
        /// it when deciding whether to drop the date column.
        /// </summary>
        public bool IsGroupByDay
        {
            get
            {
                return isGroupByDay;
            }
            set
            {
                isGroupByDay = value;
                RaisePropertyChanged("IsGroupByDay");
            }
        }

        public bool IsGroupByGroup
        {
            get
            {
                return isGroupByGroup;
            }
            set
            {
                isGroupByGroup = value;
                RaisePropertyChanged("IsGroupByGroup");
            }
        }

        public ObservableCollection<UserGroup> GroupList
        {
            get
            {
                return groupList;
            }
            set
            {
                groupList = value;
                RaisePropertyChanged("GroupList");
            }
        }

        /// <summary>
        /// Read only by the LAN query. Null or id 0 adds no group condition.
        /// </summary>
        public UserGroup SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }
        #endregion
    }
}
