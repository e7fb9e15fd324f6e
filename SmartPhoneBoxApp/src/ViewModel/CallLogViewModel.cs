using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 通话详情 page: every call, newest first, page by page. The list, its row mapping and the
    /// record commands (play, stop, remark, export, to text, AI answer) are CallDetailsViewModel's;
    /// only the query differs. In LAN mode a user who may not look at all calls sees the calls of his
    /// own id and of Global.UserMember, as in the other call lists. Export writes the list to Excel;
    /// delete removes the ticked calls, or the selected one when none is ticked.
    /// </summary>
    public class CallLogViewModel : CallDetailsViewModel, INavigate
    {
        private int currPage = 1;
        private int totalPage = 1;
        private int pageSize = 40;
        private int dataCount;

        public CallLogViewModel()
        {
            CommandSearch = new RelayCommand(Search);
            CommandUpPage = new RelayCommand(() => ShowPage(CurrPage - 1));
            CommandDownPage = new RelayCommand(() => ShowPage(CurrPage + 1));
            CommandExportCall = new RelayCommand(ExportCall);
            CommandDeleteCall = new RelayCommand(DeleteCall);
        }

        public ICommand CommandSearch { get; set; }
        public ICommand CommandUpPage { get; set; }
        public ICommand CommandDownPage { get; set; }
        public ICommand CommandExportCall { get; set; }
        public ICommand CommandDeleteCall { get; set; }

        /// <summary>
        /// True only in LAN mode for a user without the right to see all calls.
        /// </summary>
        private bool IsLanUser
        {
            get { return Global.ProgramType == PType.LAN && !Global.IsLookAllCallLog; }
        }

        private string UserWhere(string column)
        {
            // Returns an empty string when no filter applies. Otherwise it matches the login id
            // and rewrites "userid" in Global.UserMember to the given column. For example, with
            // column "b.userid" the result starts "(b.userid = 5 or ...", so the same rule can
            // filter the contacts join.
            return IsLanUser ? $"({column} = {Global.LoginUser.ID} {(string.IsNullOrWhiteSpace(Global.UserMember) ? "" : " or " + Global.UserMember.Replace("userid", column))})" : "";
        }

        /// <summary>
        /// 查询，回到第一页
        /// </summary>
        public void Search()
        {
            try
            {
                string sql = "select count(*) from calllog" + (IsLanUser ? " where " + UserWhere("userid") : "");
                DataTable dt = Global.ProgramType == PType.LAN ? Global.LanDBCommon.GetDataTable(sql) : SQLiteCommon.GetDataTableBySql(sql);
                // An empty or missing result counts as 0 rows.
                DataCount = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
                // Rounds up, with at least one page. For example, 81 rows at 40 per page gives 3
                // pages, and 0 rows gives 1.
                TotalPage = Math.Max(1, (DataCount + PageSize - 1) / PageSize);
                CurrPage = 1;
                InitCallLog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 导出通话记录：列表的列写入 Excel
        /// </summary>
        private void ExportCall()
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                fileDialog.DefaultExt = "xls";
                // The list is checked first, so no dialog opens when there is nothing to export.
                if (CallLogList != null && fileDialog.ShowDialog() == true)
                {
                    DataTable dt = new DataTable();
                    // The header order must match the value order in the row added below.
                    foreach (string key in new[] { "haoma", "xinming", "yonghu", "shebei", "leixing", "riqi", "tonghuashichang", "aijieguo", "beizhu" })
                    {
                        dt.Columns.Add(CommonExcute.GetStringByName(key));
                    }
                    foreach (CallLogRecord item in CallLogList)
                    {
                        dt.Rows.Add(item.displaynumber, item.name, item.username, item.devicename, item.type, item.answertime, item.talktime, item.airesult, item.remark);
                    }
                    CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 删除勾选的通话记录，未勾选时删除选中的一条
        /// </summary>
        private void DeleteCall()
        {
            try
            {
                var list = CallLogList?.Where(t => t.ischeck).ToList();
                if (list == null || list.Count == 0)
                {
                    // With nothing ticked and nothing selected, list stays null and nothing is
                    // asked or deleted.
                    list = SelectedCallLog != null ? new List<CallLogRecord>() { SelectedCallLog } : null;
                }
                if (list != null && DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchuxuanzhongjiluma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    foreach (CallLogRecord item in list)
                    {
                        // Deletes one row per statement, by id.
                        Global.ExecuteRowSql("delete from calllog where id = @id", new Dictionary<string, object> { { "@id", item.id } });
                    }
                    // Recounts and goes back to page 1, since the page count may have shrunk.
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void ShowPage(int page)
        {
            // Out-of-range pages are ignored, such as Up on page 1 or Down on the last page.
            if (page < 1 || page > TotalPage) return;
            CurrPage = page;
            InitCallLog();
        }

        protected override string CallLogSql(string sql)
        {
            // Adds one match per custom phone column, so a contact can match on any of its
            // numbers.
            string diyPhone = string.Concat(GlobalDBList.DiyPhoneColumnsList.Select(t => $" or a.number = b.{t}"));
            // Only the page is cut in the subquery; for example, page 3 at 40 per page is "limit
            // 80,40". The contacts join then touches only those rows, and the outer order by
            // restores newest-first after the join.
            return $"select a.*,b.name{(Global.ProgramType == PType.LAN ? ",b.smartphoneisowncreate" : "")} from (select * from calllog {(IsLanUser ? "where " + UserWhere("userid") : "")} order by answertime desc limit {(CurrPage - 1) * PageSize},{PageSize}) as a " +
                $"left join contactsinfo b on (b.phone = a.number{diyPhone}) {(IsLanUser ? "and " + UserWhere("b.userid") : "")} order by a.answertime desc";
        }

        /// <summary>
        /// Navigation away is always allowed.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// Every visit reloads from page 1.
        /// </summary>
        public void OnNavigatedTo()
        {
            Search();
        }

        public int CurrPage
        {
            get { return currPage; }
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }

        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }

        /// <summary>
        /// Values below 1 count as 1.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = Math.Max(1, value);
                RaisePropertyChanged("PageSize");
            }
        }

        public int DataCount
        {
            get { return dataCount; }
            set
            {
                dataCount = value;
                RaisePropertyChanged("DataCount");
            }
        }
    }
}
