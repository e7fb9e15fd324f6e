/*
 * Backs a WPF contacts screen. It loads one page of contact rows into ContactsTable, from local
 * SQLite or the LAN database as Global.ProgramType chooses, and runs commands on the grid's
 * checked or selected rows. Search turns the filter properties into whereStr. InitQuery then has
 * UpdatePage build the shared FROM/WHERE text in globalSQL and count pages, and QueryExcute
 * fetches the current page and renames and reshapes its columns. Paging and the call-list commands
 * reuse that state, and the call-list commands batch numbers into callnumber inserts. Long work
 * runs on Task.Factory tasks that set Global.IsBusy and open dialogs through the dispatcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfUIKit.Controls;


namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 联系人管理viewmodel
    /// </summary>
    public class ContactsViewModel : ViewModelBase, SmartPhoneBoxApp.Infrastructure.INavigate
    {
        /// <summary>
        /// Wires every ICommand property to a private handler through MVVM Light RelayCommand, with
        /// no CanExecute predicate, so each command is always enabled and any guard lives in the
        /// handler itself. Paired commands share one handler and differ only in the bool they pass:
        /// true clears the callnumber table before inserting, false appends and offers to skip
        /// numbers already there.
        /// </summary>
        public ContactsViewModel()
        {
            CommandEdit = new RelayCommand(() => { Edit(); });
            CommandDelete = new RelayCommand(() => { Delete(); });
            CommandAdd = new RelayCommand(() => { Add(); });
            CommandColumnsSet = new RelayCommand(() => { ColumnsSet(); });
            CommandAddContacts = new RelayCommand(() => { AddContacts(); });
            CommandSelectedAll = new RelayCommand(() => { SelectedAll(); });
            CommandSelectedUnAll = new RelayCommand(() => { SelectedUnAll(); });
            CommandDeleteSelected = new RelayCommand(() => { DeleteSelected(); });
            CommandSearch = new RelayCommand(() => { Search(); });             
            CommandImport = new RelayCommand(() => { Import(); });
            CommandExport = new RelayCommand(() => { Export(); });
            CommandDial = new RelayCommand(() => { Dial(); });
            CommandSendSMS = new RelayCommand(() => { SendSMS(); });
            // GroupAddToNumber reads every row that matches the current filter, not just the
            // visible page, so it depends on globalSQL having been built by an earlier Search.
            CommandGroupAddToNumberClean = new RelayCommand(() => { GroupAddToNumber(true); });
            CommandGroupAddToNumberAppend = new RelayCommand(() => { GroupAddToNumber(false); });
            CommandContactsAddToNumberClean = new RelayCommand(() => { ContactsAddToNumber(true); });
            CommandContactsAddToNumberAppend = new RelayCommand(() => { ContactsAddToNumber(false); });
            CommandDeleteContacts = new RelayCommand(() => { DeleteContacts(); });
            CommandEditContacts = new RelayCommand(() => { EditContacts(); });
            CommandChangeGroup = new RelayCommand(() => { ChangeGroup(); });
            // The remaining handlers take no arguments, so their method groups are passed directly
            // instead of being wrapped in a lambda.
            CommandUpPage = new RelayCommand(UpPage);
            CommandDownPage = new RelayCommand(DownPage);
            CommandGetPublicContacts = new RelayCommand(GetPublicContacts);
            CommandReturnPublicContacts = new RelayCommand(ReturnPublicContacts);
            CommandContactsColumnOrder = new RelayCommand(ContactsColumnOrder);
            CommandAddToTaskRemind = new RelayCommand(AddToTaskRemind);
            CommandHmdCheck = new RelayCommand(HmdCheck);
            CommandCopyNumber = new RelayCommand(CopyNumber);
            CommandFP = new RelayCommand(FP);
            CommandPoiImport = new RelayCommand(PoiImport);
            // AutoDial's flag is passed straight through as its isClean argument: the Delete
            // variant passes true and clears the callnumber rows first, while the Add variant
            // passes false and appends.
            CommandAutoDialAdd = new RelayCommand(() => { AutoDial(false); });
            CommandAutoDialDelete = new RelayCommand(() => { AutoDial(true); });
            CommandUpdateContactsDialInfo = new RelayCommand(UpdateContactsDialInfo);
        }

        /// <summary>
        /// Recomputes dialstate, talkstate and dialtime for every contact from the calllog table.
        /// It reads and writes through SQLiteCommon only, so it works on the local database
        /// whatever Global.ProgramType is set to.
        /// </summary>
        private void UpdateContactsDialInfo()
        {
            try
            {
                // Nothing happens unless the user presses OK. Cancel, or closing the box, returns
                // without starting the background task.
                if (MessageBox.Show(CommonExcute.GetStringByName("gengxinlianxirenbodaxinxihaoshichangqingkongxianshicaozuoshifoujixugengxin"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel,
                        MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // The per-contact loop can be long, so it runs on a thread-pool task, and the
                    // busy flag and message set inside it drive the indicator. The finally block
                    // clears IsBusy even when the outer catch returns early.
                    Task.Factory.StartNew(() =>
                   {
                       try
                       {
                           Global.IsBusy = true;
                           Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaigengxin");
                           string sql = string.Empty;
                           // The whole contactsinfo table is read into memory once. Its row count
                           // becomes the denominator of the progress text, for example "(3/120)".
                           sql = string.Format("select * from contactsinfo");
                           DataTable dt = SQLiteCommon.GetDataTableBySql(sql);
                           int totalCount = dt.Rows.Count;
                           int currIndex = 1;
                           foreach (DataRow item in dt.Rows)
                           {
                               Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaigengxin"), currIndex, totalCount);
                               string phone = item["phone"].ToString();
                               // The phone text goes into a quoted SQL literal, so EscapeSqlText
                               // doubles any single quote in it. A value such as 0'1 becomes 0''1.
                               sql = string.Format("select * from calllog where number = '{0}'", EscapeSqlText(phone));
                               try
                               {
                                   DataTable dtCalllog = SQLiteCommon.GetDataTableBySql(sql);
                                   // When a call exists, only the first calllog row the query
                                   // returns is read, and the query sets no order. talkstate
                                   // becomes '0' when that row's talktime text is exactly "0" and
                                   // '1' for anything else, so "35" gives '1'. dialtime takes the
                                   // row's answertime. With no calllog row, only dialstate is
                                   // reset to '0'.
                                   if (dtCalllog.Rows.Count > 0)
                                   {
                                       //如果有呼出记录
                                       sql = string.Format("update contactsinfo set dialstate = '1',talkstate='{0}',dialtime='{2}' where phone = '{1}'",
                                           dtCalllog.Rows[0]["talktime"].ToString()=="0"?"0":"1",EscapeSqlText(phone), EscapeSqlText(dtCalllog.Rows[0]["answertime"]));
                                   }
                                   else
                                   {
                                       //如果没有呼出记录设置为未拨打
                                       sql = string.Format("update contactsinfo set dialstate = '0' where phone = '{0}'", EscapeSqlText(phone));
                                   }
                                   // The inner catch swallows a failure on one contact, so the
                                   // loop carries on with the next phone instead of ending the
                                   // whole update.
                                   SQLiteCommon.ExecuteSql(sql);
                                   currIndex++;
                               }
                               catch
                               {
                               }
                           }
                       }
                       catch (Exception ex)
                       {
                           // The return only leaves the task delegate; the finally block below
                           // still clears IsBusy.
                           CommonExcute.WriteException(ex);
                           return;
                       }
                       finally
                       {
                           Global.IsBusy = false;
                       }
                   });
                }
            }
            catch (Exception ex)
            {
                // This guards only the confirmation box and the task start. Exceptions inside the
                // task are caught by the task's own handler.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Copies the checked rows of the current page into the callnumber dial list, then reloads
        /// the call list and starts auto calling on the home view model. A row with no number is
        /// keyed as "system_poi_" plus its poi, so such contacts can still be queued. The isClean
        /// flag picks between clearing the list first and appending with an optional duplicate
        /// filter.
        /// </summary>
        private void AutoDial(bool isClean)
        {
            if (ContactsTable != null)
            {
                // DataTable.Select runs on the in-memory page. Only rows whose ischeck column,
                // added by QueryExcute, is true are taken, so ticks on other pages are not
                // included.
                DataRow[] drs = ContactsTable.Select("ischeck = true");
                if (drs != null && drs.Count() > 0)
                {
                    int count = 0;
                    bool isImportDIYPhone = false;
                    // drs, isClean and the locals above are captured by the lambda. The background
                    // task therefore works on the rows chosen at the time of the click, even if
                    // the grid reloads meanwhile.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            string sql = string.Empty;
                            int exists = 0;
                            List<string> existsList = new List<string>();
                            bool isDeleteExists = false;
                            // Clear mode: in local mode the entire callnumber table is emptied,
                            // while in LAN mode only rows owned by the logged-in user are deleted.
                            // No duplicate check is needed afterwards, so exists stays 0 and no
                            // prompt appears.
                            if (isClean)
                            {
                                sql = "delete from callnumber";
                                if (Global.ProgramType == PType.LAN)
                                {
                                    sql = string.Format("delete from callnumber where (userid = {0})", Global.LoginUser.ID);
                                }
                                // ExecuteSql returns the affected row count, which is stored in
                                // count. The store is picked by program type exactly as in the
                                // other data calls of this class.
                                count = Global.ProgramType == PType.Local ?
                                    SQLiteCommon.ExecuteSql(sql) :
                                    Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                // Admins compare against the whole dial list. Other users compare
                                // against their own rows plus TempUserMember, the clause Search
                                // copies from Global.UserMember. With user 5 and TempUserMember
                                // "userid = 7" the filter is "where (userid = 5  or userid = 7)".
                                sql = "select number from callnumber";
                                if (!Global.IsAdmin)
                                {
                                    sql = string.Format("select number from callnumber where (userid = {0} {1})", Global.LoginUser.ID, string.IsNullOrWhiteSpace(TempUserMember) ? "" : " or " + TempUserMember);
                                }
                                DataTable dt = Global.ProgramType == PType.Local ?
                                        SQLiteCommon.GetDataTableBySql(sql)
                                        :
                                        Global.LanDBCommon.GetDataTable(sql);
                                // An empty or missing dial list skips the duplicate scan, leaving
                                // exists at 0, so every checked number is inserted without asking.
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    int total = drs.Count();
                                    int index = 1;
                                    //判断去除重复
                                    foreach (var dr in drs)
                                    {
                                        Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaijiancha"), index, total);
                                        Global.IndicateProgressValue = ((double)index / total);

                                        // valuephone holds the unmasked number copied in
                                        // QueryExcute. The displayed phone column may be masked
                                        // for non-admin users, so it cannot be compared with
                                        // stored numbers.
                                        string valuePhone = dr["valuephone"].ToString();
                                        if(string.IsNullOrWhiteSpace(valuePhone))
                                        {
                                            // This fallback key must match the one built in the
                                            // insert loop below; otherwise poi-only contacts would
                                            // never be recognised as already queued.
                                            valuePhone = string.Format("system_poi_{0}", dr["poi"].ToString());
                                        }
                                        // dt.Select uses DataTable filter syntax, which also
                                        // quotes with single quotes, so the number is escaped here
                                        // too. Any match counts the number once and records it in
                                        // existsList.
                                        if (dt.Select(string.Format("number = '{0}'", EscapeSqlText(valuePhone))).Count() > 0)
                                        {
                                            existsList.Add(valuePhone);
                                            exists++;
                                        }
                                        index++;
                                    }
                                }
                            }


                            // The prompt runs synchronously on the UI thread through
                            // Dispatcher.Invoke, so isDeleteExists is settled before the insert
                            // loop reads it. Yes drops the listed numbers; No inserts them again
                            // alongside the existing rows.
                            if (exists > 0)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (DialogWindow.ShowMessage(string.Format("{0}{1}\r\n{2}", CommonExcute.GetStringByName("tishi48"), exists, CommonExcute.GetStringByName("tishi49")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes)
                                    {
                                        isDeleteExists = true;
                                        CommonExcute.WriteLog("导入号码去除重复 Count=" + exists.ToString());
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog("导入号码不去除重复");
                                    }
                                }));
                            }

                            // Rows are batched into multi-row inserts. When count2 exceeds
                            // Config.MaxImportCount, the current list is copied into list2 and a
                            // new one is started. With a limit of 2 and numbers a, b, c, the
                            // batches become [a, b] and [c], and the last one is added after the
                            // loop.
                            int totalCount = drs.Count();
                            int currIndex = 1;
                            List<string> list = new List<string>();
                            List<List<string>> list2 = new List<List<string>>();
                            int count2 = 1;
                            // These four columns match the four quoted values of each tuple. In
                            // LAN mode userid is appended here, and each tuple gains a trailing
                            // ",<user id>", so the column count and value count stay equal.
                            List<string> columnList = new List<string> { "number", "iscall", "datetime", "hmdtype" };
                            if (Global.ProgramType == PType.LAN)
                                columnList.Add("userid");
                            foreach (var dr in drs)
                            {
                                Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), currIndex, totalCount);
                                Global.IndicateProgressValue = ((double)currIndex / totalCount);
                                // The number is taken from valuephone again rather than from the
                                // duplicate pass, so the same poi fallback is applied below.
                                string phone = dr["valuephone"].ToString();
                                if(string.IsNullOrWhiteSpace(phone))
                                {
                                    phone = string.Format("system_poi_{0}",dr["poi"].ToString());
                                }
                                if (isImportDIYPhone)
                                {
                                    foreach (var diyColumns in GlobalDBList.DiyPhoneColumnsList)
                                    {
                                        string diyPhone = dr[string.Format("system_{0}", diyColumns)].ToString();
                                        if (!string.IsNullOrWhiteSpace(diyPhone))
                                        {
                                            if (!isDeleteExists || !(existsList.Any(t => t == diyPhone)))
                                            {
                                                if (count2 > Config.MaxImportCount)
                                                {
                                                    list2.Add(new List<string>(list));
                                                    list = new List<string>();
                                                    count2 = 1;
                                                }
                                                list.Add(string.Format("('{0}','{1}','{2}','{3}' {4})",
                                                                EscapeSqlText(diyPhone),
                                                                "0",
                                                                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                EscapeSqlText(dr["system_hmdtype"]),
                                                                Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""
                                                                ));
                                                count2++;
                                            }
                                        }
                                    }
                                }

                                // A number is skipped only when the user chose to drop duplicates
                                // and it appears in existsList; otherwise it is queued.
                                if (!isDeleteExists || !(existsList.Any(t => t == phone)))
                                {
                                    if (count2 > Config.MaxImportCount)
                                    {
                                        list2.Add(new List<string>(list));
                                        list = new List<string>();
                                        count2 = 1;
                                    }
                                    // Each tuple holds the number, iscall '0', the current time as
                                    // yyyy-MM-dd HH:mm:ss, and system_hmdtype. That last value is
                                    // the raw code QueryExcute saved before translating hmdtype
                                    // into display text.
                                    list.Add(string.Format("('{0}','{1}','{2}','{3}' {4})", EscapeSqlText(phone), "0", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSqlText(dr["system_hmdtype"]), Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""));
                                    count2++;
                                    currIndex++;
                                }

                            }
                            // The final, partly filled batch is not handled inside the loop, so it
                            // is appended here. When nothing was queued, list2 stays empty and no
                            // insert runs.
                            if (list.Count > 0)
                            {
                                list2.Add(list);
                            }
                            foreach (var item in list2)
                            {
                                // One statement per batch, for example "insert into
                                // callnumber(number,iscall,datetime,hmdtype)
                                // values('a','0','…',''),('b','0','…','')".
                                sql = string.Format("insert into callnumber({0}) values{1}", string.Join(",", columnList), string.Join(",", item));
                                count = Global.ProgramType == PType.Local ?
                                SQLiteCommon.ExecuteSql(sql) :
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                            // Called only after every batch is written, so the reloaded call list
                            // includes the new numbers before auto calling starts.
                            CommonExcute.LoadCallNumberList();
                            ViewModelLocator.HomeVM.StartAutoCall();


                        }
                        catch (Exception ex)
                        {
                            // Any failure is logged and the task ends. Batches already inserted
                            // stay in place, and the call list is not reloaded.
                            CommonExcute.WriteException(ex);
                            return;
                        }
                        finally
                        {
                            Global.IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Imports contacts keyed by poi from an Excel sheet. The sheet needs a poi column, and the
        /// contact field list must contain poi and the 电话1, 电话2 and 电话3 fields. Sheet columns the
        /// field list does not know are dropped, blank-poi rows are removed, and pois already
        /// stored are skipped. In LAN mode the remaining rows are dealt out to chosen users in
        /// turn.
        /// </summary>
        private void PoiImport()
        {
            try
            {
                // The open-file dialog runs on the calling UI thread before any background work
                // starts. The filter limits the choice to .xls and .xlsx files.
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls;*.xlsx";
                if (fileDialog.ShowDialog() == true)
                {
                    string sql = string.Empty;
                    // The task reads fileDialog.FileName through the captured dialog object, which
                    // keeps the path chosen before the dialog closed.
                    Task.Factory.StartNew(() =>
                    {

                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            // ExcelToDataTable returns the sheet as a table whose column names
                            // come from the file. A null result leads to the error message at the
                            // end of the method.
                            DataTable dt = CommonExcute.ExcelToDataTable(fileDialog.FileName);
                            bool usergroup = false;
                            if (dt != null)
                            {
                                // Both the sheet and the configured field list must have poi;
                                // otherwise no row can be keyed and the import stops with an
                                // error.
                                if (dt.Columns.Contains("poi") && ContactsColumnList.Any(t => t.name == "poi"))
                                {
                                    if (ContactsColumnList.Any(t => t.name == "电话1") &&
                                               ContactsColumnList.Any(t => t.name == "电话2") &&
                                               ContactsColumnList.Any(t => t.name == "电话3"))
                                    {
                                        //列名处理，先将当前不在字典表中的列删除
                                        List<DataColumn> delColumnList = new List<DataColumn>();
                                        // Unknown columns are gathered first and removed
                                        // afterwards, because removing from dt.Columns while
                                        // enumerating it would throw. The group column, found by
                                        // the resource key fenzu, is kept even though it is not a
                                        // field.
                                        foreach (DataColumn item in dt.Columns)
                                        {
                                            if (!ContactsColumnList.Any(t => t.name == item.ColumnName) && item.ColumnName != CommonExcute.GetStringByName("fenzu"))
                                            {
                                                delColumnList.Add(item);
                                            }
                                        }
                                        foreach (var item in delColumnList)
                                        {
                                            dt.Columns.Remove(item);
                                        }


                                        // If the sheet keeps the group column, usergroup makes
                                        // each row's group id come from that column's group name
                                        // instead of the currently selected group.
                                        if (dt.Columns.Contains(CommonExcute.GetStringByName("fenzu")))
                                        {
                                            usergroup = true;
                                        }
                                        // The start time is taken here so that ShowUseTime can
                                        // report the elapsed import time at the end.
                                        DateTime importtime = DateTime.Now;
                                        List<string> columnList = new List<string>();
                                        if (dt.Rows.Count > 0)
                                        {
                                            // Rows with a blank poi are collected and removed
                                            // after the loop, for the same enumeration reason as
                                            // the columns above.
                                            List<DataRow> removeList = new List<DataRow>();
                                            foreach (DataRow dr in dt.Rows)
                                            {
                                                if (string.IsNullOrWhiteSpace(dr["poi"].ToString()))
                                                {
                                                    removeList.Add(dr);
                                                    continue;
                                                }
                                                // The poi cell is overwritten with whatever
                                                // GetNumberByString returns for it, so the duplicate
                                                // check and the insert below both use that form.
                                                dr["poi"] = CommonExcute.GetNumberByString(dr["poi"].ToString());
                                            }

                                            foreach (var dr in removeList)
                                            {
                                                dt.Rows.Remove(dr);
                                            }

                                            //得到所有列名
                                            foreach (DataColumn dc in dt.Columns)
                                            {
                                                columnList.Add(dc.ColumnName);
                                            }
                                            // The import-time display column is dropped from the
                                            // column list, because importdatetime is always
                                            // written with the current time instead.
                                            columnList.Remove(CommonExcute.GetStringByName("daorushijian"));

                                            //判断重复的拨打编号是否已经存在数据库中
                                            List<string> poiIDList = new List<string>();
                                            // Every poi already stored is loaded once. Each sheet
                                            // row is then tested with List.Contains, a linear scan
                                            // over this list.
                                            string selectpoiSQL = "select poi from contactsinfo";
                                            DataTable dtpoi = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(selectpoiSQL) : Global.LanDBCommon.GetDataTable(selectpoiSQL);
                                            if (dtpoi != null)
                                            {
                                                foreach (DataRow item in dtpoi.Rows)
                                                {
                                                    poiIDList.Add(item[0].ToString());
                                                }
                                            }

                                            // list holds the finished insert batches and subList
                                            // the one being filled. subCount counts rows in
                                            // subList and starts at 1, matching the other batch
                                            // loops in this class.
                                            List<List<string>> list = new List<List<string>>();
                                            List<string> subList = new List<string>();
                                            // column holds the insert's column list. It is set
                                            // once from the first new row, which is valid because
                                            // every row walks the same columnList in the same
                                            // order.
                                            string column = string.Empty;
                                            int subCount = 1;

                                            //寻找需要指派的用户
                                            if (Global.ProgramType == PType.LAN)
                                            {
                                                // The user picker is created and shown on the UI
                                                // thread through Dispatcher.Invoke. Its result and
                                                // form are read back here after the synchronous call
                                                // returns.
                                                bool isShowDialog = false;
                                                SelectUser selectUserForm = null; ;
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                 {
                                                     selectUserForm = new SelectUser("", -1, false, false);
                                                     selectUserForm.Owner = Application.Current.MainWindow;
                                                     isShowDialog = selectUserForm.ShowDialog()==true;                                                 
                                                 }));
                                                // If the picker is cancelled or returns no ids, no
                                                // row is queued: the insert loop then has nothing to
                                                // run, and only the elapsed time is shown.
                                                if (isShowDialog)
                                                {
                                                    string selectUserIDstr = selectUserForm.SelectedUser;
                                                    if (!string.IsNullOrWhiteSpace(selectUserIDstr))
                                                    {
                                                        // The chosen ids come back as one comma-separated
                                                        // string. With "3,8" and new rows A, B, C, the
                                                        // assignment is A→3, B→8, C→3, because the index
                                                        // wraps to 0 once it reaches the count. Rows skipped
                                                        // for an existing poi do not advance the index.
                                                        List<string> selectUserIDList = selectUserIDstr.Split(',').ToList();
                                                        int selectUserIDCount = selectUserIDList.Count;
                                                        int selectUserIDIndex = 0;
                                                        foreach (DataRow dr in dt.Rows)
                                                        {
                                                            // The progress text uses IndexOf, which is
                                                            // zero-based, so the first row shows 0 of n.
                                                            Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), dt.Rows.IndexOf(dr), dt.Rows.Count);
                                                            Global.IndicateProgressValue = (((double)dt.Rows.IndexOf(dr)) / dt.Rows.Count);
                                                            if (!poiIDList.Contains(dr["poi"].ToString()))
                                                            {
                                                                if (selectUserIDIndex >= selectUserIDCount)
                                                                {
                                                                    selectUserIDIndex = 0;
                                                                }
                                                                string columnName = string.Empty;
                                                                string vauleSQL = string.Empty;
                                                                // Display names are mapped back to database columns:
                                                                // the names the code uses for name, phone and remark
                                                                // become those columns, and any other field name is
                                                                // used as-is. The group column is written separately
                                                                // as groupid, and the import-time column is skipped.
                                                                foreach (var item in columnList)
                                                                {
                                                                    if (item == CommonExcute.GetStringByName("fenzu"))
                                                                        continue;
                                                                    if (item == CommonExcute.GetStringByName("xinming"))
                                                                    {
                                                                        columnName += "name,";
                                                                    }
                                                                    else if (item == CommonExcute.GetStringByName("dianhua"))
                                                                    {
                                                                        columnName += "phone,";
                                                                    }
                                                                    else if (item == CommonExcute.GetStringByName("lianxirenbeizhu"))
                                                                    {
                                                                        columnName += "remark,";
                                                                    }
                                                                    else if (item == CommonExcute.GetStringByName("daorushijian"))
                                                                    {
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        columnName += item + ",";
                                                                    }
                                                                    // Each value is wrapped in single quotes with
                                                                    // embedded quotes doubled. An empty cell holds
                                                                    // DBNull, whose ToString is empty, so it is stored
                                                                    // as ''.
                                                                    vauleSQL += "'" + dr[item]?.ToString().Replace("'", "''") + "',";
                                                                }
                                                                // In LAN mode every row gets the assigned user id
                                                                // and smartphoneisowncreate 1. QueryExcute's masking
                                                                // skips rows whose smartphoneisowncreate text is not
                                                                // "false".
                                                                columnName += "userid,";
                                                                columnName += "smartphoneisowncreate,";
                                                                vauleSQL += selectUserIDList[selectUserIDIndex] + ",";
                                                                vauleSQL += "1,";
                                                                columnName += "importdatetime,";
                                                                vauleSQL += "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";

                                                                // Each piece above was added with a trailing comma;
                                                                // trimming removes the last one so the lists are
                                                                // valid SQL.
                                                                columnName = columnName.TrimEnd(',');
                                                                vauleSQL = vauleSQL.TrimEnd(',');
                                                                if (string.IsNullOrWhiteSpace(column))
                                                                {
                                                                    column = string.Format("(groupid,{0})", columnName);
                                                                }

                                                                // The same batching rule as the dial-list commands:
                                                                // once subCount passes Config.MaxImportCount, the
                                                                // batch is sealed into list and a new one is
                                                                // started.
                                                                if (subCount > Config.MaxImportCount)
                                                                {
                                                                    list.Add(new List<string>(subList));
                                                                    subList = new List<string>();
                                                                    subCount = 1;
                                                                }

                                                                // Group id rules: with a group column, a blank or
                                                                // unmatched name gives 0, and otherwise the id of
                                                                // the first ContactsGroupList entry whose displayed
                                                                // name matches. Without the column, the selected
                                                                // group's id is used, or 0 when none is selected.
                                                                string groupidStr = "0";
                                                                if (usergroup)
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(dr[CommonExcute.GetStringByName("fenzu")].ToString()))
                                                                    {
                                                                        groupidStr = "0";
                                                                    }
                                                                    else
                                                                    {
                                                                        ContactsGroup cg = ContactsGroupList.FirstOrDefault(t => t.name == dr[CommonExcute.GetStringByName("fenzu")].ToString());
                                                                        if (cg == null)
                                                                        {
                                                                            groupidStr = "0";
                                                                        }
                                                                        else
                                                                        {
                                                                            groupidStr = cg.id.ToString();
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    groupidStr = SelectedContacsGroup == null ? "0" : SelectedContacsGroup.id.ToString();
                                                                }

                                                                // The tuple starts with groupid, matching the
                                                                // "(groupid,...)" prefix given to column.
                                                                subList.Add(string.Format("({0},{1})", groupidStr, vauleSQL));
                                                                subCount++;
                                                                selectUserIDIndex++;
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // Outside LAN mode every row keeps the same mapping
                                                // and group rules, and no user assignment happens.
                                                foreach (DataRow dr in dt.Rows)
                                                {
                                                    Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), dt.Rows.IndexOf(dr), dt.Rows.Count);
                                                    Global.IndicateProgressValue = (((double)dt.Rows.IndexOf(dr)) / dt.Rows.Count);
                                                    if (!poiIDList.Contains(dr["poi"].ToString()))
                                                    {
                                                        string columnName = string.Empty;
                                                        string vauleSQL = string.Empty;
                                                        foreach (var item in columnList)
                                                        {
                                                            if (item == CommonExcute.GetStringByName("fenzu"))
                                                                continue;
                                                            if (item == CommonExcute.GetStringByName("xinming"))
                                                            {
                                                                columnName += "name,";
                                                            }
                                                            else if (item == CommonExcute.GetStringByName("dianhua"))
                                                            {
                                                                columnName += "phone,";
                                                            }
                                                            else if (item == CommonExcute.GetStringByName("lianxirenbeizhu"))
                                                            {
                                                                columnName += "remark,";
                                                            }
                                                            else if (item == CommonExcute.GetStringByName("daorushijian"))
                                                            {
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                columnName += item + ",";
                                                            }
                                                            vauleSQL += "'" + dr[item]?.ToString().Replace("'", "''") + "',";
                                                        }
                                                        if (Global.ProgramType == PType.LAN)
                                                        {
                                                            columnName += "userid,";
                                                            columnName += "smartphoneisowncreate,";
                                                            vauleSQL += Global.LoginUser.ID.ToString() + ",";
                                                            vauleSQL += "1,";
                                                        }
                                                        columnName += "importdatetime,";
                                                        vauleSQL += "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";

                                                        columnName = columnName.TrimEnd(',');
                                                        vauleSQL = vauleSQL.TrimEnd(',');
                                                        if (string.IsNullOrWhiteSpace(column))
                                                        {
                                                            column = string.Format("(groupid,{0})", columnName);
                                                        }

                                                        if (subCount > Config.MaxImportCount)
                                                        {
                                                            list.Add(new List<string>(subList));
                                                            subList = new List<string>();
                                                            subCount = 1;
                                                        }

                                                        string groupidStr = "0";
                                                        if (usergroup)
                                                        {
                                                            if (string.IsNullOrWhiteSpace(dr[CommonExcute.GetStringByName("fenzu")].ToString()))
                                                            {
                                                                groupidStr = "0";
                                                            }
                                                            else
                                                            {
                                                                ContactsGroup cg = ContactsGroupList.FirstOrDefault(t => t.name == dr[CommonExcute.GetStringByName("fenzu")].ToString());
                                                                if (cg == null)
                                                                {
                                                                    groupidStr = "0";
                                                                }
                                                                else
                                                                {
                                                                    groupidStr = cg.id.ToString();
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            groupidStr = SelectedContacsGroup == null ? "0" : SelectedContacsGroup.id.ToString();
                                                        }

                                                        subList.Add(string.Format("({0},{1})", groupidStr, vauleSQL));
                                                        subCount++;
                                                    }
                                                }
                                            }                                                                                       
                                            // The last partial batch is added here; an empty
                                            // subList adds nothing.
                                            if (subList.Count > 0)
                                            {
                                                list.Add(new List<string>(subList));
                                            }
                                            foreach (var item in list)
                                            {
                                                // Import stops at the first batch that reports zero
                                                // affected rows. Batches sent before it have already
                                                // been executed by their own calls.
                                                sql = string.Format("insert into contactsinfo{0} values{1}", column, string.Join(",", item));
                                                int result = Global.ProgramType == PType.Local ?
                                                    SQLiteCommon.ExecuteSql(sql) :
                                                    Global.LanDBCommon.ExecuteSql(sql);
                                                if (result == 0)
                                                {
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                    }));
                                                    return;
                                                }
                                            }
                                            // Reached only when every batch reported at least one
                                            // affected row.
                                            CommonExcute.ShowUseTime(DateTime.Now - importtime);
                                        }
                                    }
                                    else
                                    {
                                        // Shown when any of the three numbered phone fields is
                                        // missing from the contact field list.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            DialogWindow.ShowMessage("请创建 电话1 电话2 列", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                        }));
                                    }
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyouzhaodaopoilie"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }));
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error text is shown on the UI thread and logged, and the finally
                            // block still runs.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                            CommonExcute.WriteException(ex);
                            return;
                        }
                        finally
                        {
                            // Clears the busy flag and starts Search, which rebuilds the filter,
                            // recounts pages and reloads page 1 on its own task.
                            Global.IsBusy = false;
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
        /// Reassigns the checked contacts to users chosen in a picker, using the LAN database
        /// directly. Rows are dealt out round-robin, grouped per user into one update each, and
        /// logged one by one through InsertDataLog. The user can then choose to delete calllog rows
        /// for the moved numbers.
        /// </summary>
        private void FP()
        {
            if (ContactsTable != null)
            {
                // Only checked rows of the loaded page are reassigned.
                DataRow[] drs = ContactsTable.Select("ischeck = true");
                if (drs != null && drs.Count() > 0)
                {
                    SelectUser selectUserWindow =
                        new SelectUser("", -1, false, true);
                    selectUserWindow.Owner = Application.Current.MainWindow;
                    // The picker runs on the calling UI thread. Nothing happens if it is cancelled
                    // or returns an empty id string.
                    if (selectUserWindow.ShowDialog() == true)
                    {
                        string idstr = selectUserWindow.SelectedUser;
                        if (!string.IsNullOrWhiteSpace(idstr))
                        {
                            List<string> userIDList = idstr.Split(',').ToList();
                            int userIDListCount = userIDList.Count;
                            int userIDIndex = 0;
                            Task.Factory.StartNew(() =>
                           {
                               try
                               {
                                   Global.IsBusy = true;
                                   Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaifenpei");

                                   // Each checked row becomes a ContactsInfoState with IsCheck set
                                   // to true, so the Where filter below keeps every one of them.
                                   List<ContactsInfoState> dataList = new List<ContactsInfoState>();
                                   foreach (DataRow item in drs)
                                   {
                                       ContactsInfoState model = new ContactsInfoState();
                                       model.IsCheck = true;
                                       // id and userid must be numeric; a blank or non-numeric
                                       // cell throws, which the catch below logs and ends the task
                                       // on.
                                       model.ID = Convert.ToInt32(item["id"]);
                                       model.UserID = Convert.ToInt32(item["userid"]);
                                       model.Phone = item["valuephone"].ToString();
                                       dataList.Add(model);
                                   }
                                   var selectedList = dataList.Where(t => t.IsCheck == true).ToList();
                                   List<ChangeUserSate> datalist3 = new List<ChangeUserSate>();
                                   int index = 1;
                                   int total = selectedList.Count;

                                   List<DataLogModel> logList = new List<DataLogModel>();
                                   List<string> phoneList = new List<string>();
                                   foreach (var item in selectedList)
                                   {
                                       Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaifenpei"), index, total);
                                       Global.IndicateProgressValue = (double)index / total;
                                       // Round-robin assignment. With ids "4,9" and five rows, the
                                       // users are 4, 9, 4, 9, 4, since the index resets to 0 once
                                       // it reaches the count.
                                       if (userIDIndex >= userIDListCount)
                                       {
                                           userIDIndex = 0;
                                       }
                                       // A ChangeUserSate bucket is created on first use for each
                                       // user id and then collects contact ids, so each user needs
                                       // only one update statement.
                                       var datalist = datalist3.FirstOrDefault(t => t.UserID == Convert.ToInt32(userIDList[userIDIndex]));
                                       if (datalist == null)
                                       {
                                           datalist = new ChangeUserSate();
                                           datalist.UserID = Convert.ToInt32(userIDList[userIDIndex]);
                                           datalist.IDList = new List<int>();
                                           datalist3.Add(datalist);
                                       }
                                       DataLogModel model = new DataLogModel();
                                       model.Number = item.Phone;
                                       // The raw number, quoted and escaped, is kept for the
                                       // optional calllog delete at the end.
                                       phoneList.Add("'" + EscapeSqlText(item.Phone) + "'");
                                       // The log Type is 2 when the target user id is -2 and 1
                                       // otherwise. These entries record UserID -1 and the name
                                       // from the resource key guanligongju as the acting user.
                                       model.Type = datalist.UserID == -2 ? 2 : 1;
                                       model.UserID = -1;
                                       model.UserName = CommonExcute.GetStringByName("guanligongju");
                                       model.OldUserID = item.UserID.ToString();
                                       model.OldUserName = item.UserName;
                                       model.NewUserID = datalist.UserID.ToString();
                                       logList.Add(model);
                                       datalist.IDList.Add(item.ID);
                                       userIDIndex++;
                                       index++;
                                   }
                                   foreach (var item in datalist3)
                                   {
                                       Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaifenpei"), datalist3.IndexOf(item) + 1, datalist3.Count);
                                       Global.IndicateProgressValue = (double)(datalist3.IndexOf(item) + 1) / datalist3.Count;
                                       // Example: "update contactsinfo set userid =
                                       // 9,importdatetime = '…' where id in (5,12)".
                                       // importdatetime is reset to now for every moved row.
                                       string sql = string.Format("update contactsinfo set userid = {0},importdatetime = '{2}' where id in ({1})", item.UserID, string.Join(",", item.IDList), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                       Global.LanDBCommon.ExecuteSql(sql);
                                   }

                                   // Log rows are written after the updates, one InsertDataLog
                                   // call per contact.
                                   foreach (var item in logList)
                                   {
                                       CommonExcute.InsertDataLog(item);
                                   }

                                   bool isDelete = false;
                                   // The question runs on the UI thread through Dispatcher.Invoke,
                                   // which blocks until the answer is stored in isDelete.
                                   Application.Current.Dispatcher.Invoke(new Action(() =>
                              {
                                  isDelete = DialogWindow.ShowMessage(CommonExcute.GetStringByName("shitouqingchuxiangguantonghuajilu"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes;
                              }));
                                   if (isDelete)
                                   {
                                       // phoneList entries are already quoted, so the IN list
                                       // reads "('a','b')". The statement is also written to the
                                       // SQL log.
                                       string sql2 =
                                           string.Format("delete from calllog where number in ({0})", string.Join(",", phoneList));
                                       Global.LanDBCommon.ExecuteSql(sql2);
                                       CommonExcute.WriteSqlLog(sql2);
                                   }
                                   Application.Current.Dispatcher.Invoke(new Action(() =>
                                   {
                                       DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                   }));
                               }
                               catch (Exception ex)
                               {
                                   CommonExcute.WriteException(ex);
                                   return;
                               }
                               finally
                               {
                                   Global.IsBusy = false;
                               }
                           });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the phone shown in the grid for the selected row. For non-admin users that column
        /// may hold the masked form made by QueryExcute, not the raw valuephone.
        /// </summary>
        private void CopyNumber()
        {
            try
            {
                if (SelectedContacts != null)
                {
                    Clipboard.SetDataObject(SelectedContacts.Row[CommonExcute.GetStringByName("dianhua")].ToString());
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 黑名单搜索
        /// </summary>
        private readonly object HmdCheckShowLock = new object();
        /// <summary>
        /// Checks each checked number with CommonExcute.DHBCheck on its own background thread, then
        /// writes the result code into contactsinfo.hmdtype and callnumber.hmdtype. It runs only
        /// when cloud management and its DHB option are enabled in config. HmdCheckShowLock guards
        /// the shared counters, the result list and the thread list.
        /// </summary>
        private void HmdCheck()
        {
            if (Global.ConfigInfo.CloudManageEnable == true && Global.TempCloudManage.DHBHmdEnable && Global.TempCloudManage.IsEnable)
            {
                // The polling below waits on threads, so the whole check runs on a task to keep
                // the UI responsive. IsBusy is set before the try, and the finally block clears
                // it.
                Task.Factory.StartNew(() =>
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijianceheimingdan");
                    try
                    {
                        if (ContactsTable != null)
                        {
                            DataRow[] drs = ContactsTable.Select("ischeck = true");
                            if (drs != null && drs.Count() > 0)
                            {
                                // Numbers come from valuephone, so unmasked values are checked and
                                // stored.
                                List<string> selectedList = new List<string>();
                                foreach (var dr in drs)
                                {
                                    selectedList.Add(dr["valuephone"].ToString());
                                }
                                if (selectedList.Count > 0)
                                {
                                    int index = 0;
                                    int totalCount = selectedList.Count;
                                    List<string> hmdList = new List<string>();
                                    // threadList holds the threads still running. The throttle
                                    // below and the final wait both read its Count.
                                    List<Thread> threadList = new List<Thread>();

                                    foreach (var item in selectedList)                                    
                                    {
                                        Thread thModel = null;
                                        // thModel is assigned before Start, so when the lambda
                                        // removes thModel from threadList it removes its own
                                        // thread. item is the foreach variable, which C# 5 and
                                        // later scope per iteration, so each thread checks its own
                                        // number.
                                        thModel = new Thread(new ThreadStart(() =>
                                        {
                                            int errorid = 0;
                                            // DHBCheck uses the cloud account from config. errorid
                                            // is passed by ref but not read afterwards.
                                            int hmdType = CommonExcute.DHBCheck(Global.ConfigInfo.CloudManageUserName, Global.ConfigInfo.CloudManagePassword, item, 0, ref errorid);
                                                     
                                            if (hmdType <= 0)
                                            {
                                                lock (HmdCheckShowLock)
                                                {
                                                    hmdList.Add(item);
                                                }
                                            }
                                            //大黄蜂黑名单0代表正常，1代表风险号码，-1检测失败，
                                            int hmdTypeFor505 = hmdType == 1 ? 0 : (hmdType == 0 ? 1 : -1);
                                            // The check result is stored under another code: 1 →
                                            // 0, 0 → 1, anything else → -1. QueryExcute turns
                                            // stored "0", "1" and "-1" into three texts, and any
                                            // other value into a fourth.
                                            string sql = string.Format("update contactsinfo set hmdtype = '{0}' where phone = '{1}'", hmdType == 1 ? 0 : (hmdType == 0 ? 1 : -1), EscapeSqlText(item));
                                            // Both updates use the store for the current program
                                            // type; any type other than Local goes to the LAN
                                            // database.
                                            if (Global.ProgramType != PType.Local)
                                            {
                                                Global.LanDBCommon.ExecuteSql(sql);
                                            }
                                            else
                                            {
                                                SQLiteCommon.ExecuteSql(sql);
                                            }

                                            // The same mapped code goes to every matching
                                            // callnumber row, so the dial list's hmdtype agrees
                                            // with the contact.
                                            string sqlFor505 = string.Format("update callnumber set hmdtype = '{0}' where number = '{1}'", hmdTypeFor505, EscapeSqlText(item));
                                            if (Global.ProgramType != PType.Local)
                                            {
                                                Global.LanDBCommon.ExecuteSql(sqlFor505);
                                            }
                                            else
                                            {
                                                SQLiteCommon.ExecuteSql(sqlFor505);
                                            }
                                            // Progress and removal from threadList share the lock
                                            // with the add below, because List<T> is not safe for
                                            // concurrent changes.
                                            lock (HmdCheckShowLock)
                                            {
                                                index++;
                                                Global.IsBusy = true;
                                                Global.BusyIndicateMsg = string.Format("{0}({1}/{2})", CommonExcute.GetStringByName("zhengzaijianceheimingdan"), index, totalCount);
                                                threadList.Remove(thModel);
                                            }
                                        }));
                                        // Throttle: while 200 or more threads are registered, poll
                                        // every 10 ms before starting another.
                                        while (true)
                                        {
                                            if (threadList.Count < 200)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(10);
                                        }
                                        // Background threads do not keep the process alive if the
                                        // application exits during the check.
                                        thModel.IsBackground = true;
                                        lock (HmdCheckShowLock)
                                        {
                                            threadList.Add(thModel);
                                        }
                                        thModel.Start();
                                    }
                                    // Waits until every thread has removed itself from threadList,
                                    // then refreshes the grid with Search so the new hmdtype
                                    // values show.
                                    while (true)
                                    {
                                        if (threadList.Count == 0)
                                        {
                                            break;
                                        }
                                        Thread.Sleep(10);
                                    }
                                    // 刷新页面
                                    Search();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                        return;
                    }
                    finally
                    {
                        Global.IsBusy = false;
                    }
                });
            }
            else
            {
                // Shown directly on the calling thread when the required flags are off.
                DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyoukaiqiheimingdangongneng"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
            }
        }

        private void AddToTaskRemind()
        {
            try
            {
                if (SelectedContacts != null)
                {
                    // TaskRemind receives the raw valuephone rather than the possibly masked
                    // display number.
                    TaskRemind form = new TaskRemind(SelectedContacts.Row["valuephone"].ToString());
                    form.Owner = Application.Current.MainWindow;
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void ContactsColumnOrder()
        {
            try
            {
                // The dialog edits GlobalDBList.ContactsColumnsOrder. Query reruns the current
                // page, and QueryExcute applies that order to the grid's columns.
                SmartPhoneBoxApp.View.ContactsColumnOrder form = new SmartPhoneBoxApp.View.ContactsColumnOrder();
                form.Owner = Application.Current.MainWindow;
                if (form.ShowDialog() == true)
                {
                    //重新绑定数据
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Claims checked rows for the logged-in user and moves them into a group picked from a
        /// dialog, using the LAN database. A row is taken only when its user column, which the LAN
        /// query adds, holds the label QueryExcute gives userid -2. Each claim is logged with Type
        /// 3.
        /// </summary>
        private void GetPublicContacts()
        {
            try
            {
                // The filter compares the user column's display text with the label for userid -2,
                // so it depends on the renaming QueryExcute did when it loaded the page.
                DataRow[] drs = ContactsTable.Select(string.Format("{0} = true and {1} = '{2}'", "ischeck", CommonExcute.GetStringByName("yonghu"), CommonExcute.GetStringByName("gonghaichi")));
                if (drs.Count() > 0)
                {
                    SelectContactsGroup groupSelect = null;
                    bool? isShowDialog = false;
                    // The group dialog is shown through Dispatcher.Invoke, which blocks until it
                    // closes, so groupSelect and its result can be read right after.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        groupSelect = new SelectContactsGroup();
                        groupSelect.Owner = Application.Current.MainWindow;
                        isShowDialog = groupSelect.ShowDialog();
                    }));
                    if (isShowDialog == true)
                    {
                        int groupid = groupSelect.GroupID;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");
                                List<string> phones = new List<string>();
                                List<string> poiList = new List<string>();
                                List<DataLogModel> logList = new List<DataLogModel>();

                                // Rows with a number are matched by phone. Rows without one are
                                // matched by poi only when DoubleAXBVersion is on, and are
                                // otherwise just logged.
                                foreach (DataRow dr in drs)
                                {
                                    DataLogModel model = new DataLogModel();
                                    model.Number = dr["valuephone"].ToString();
                                    model.Type = 3;
                                    model.UserID = Global.LoginUser.ID;
                                    model.UserName = Global.LoginUser.UserName;
                                    model.OldUserID = dr["userid"].ToString();
                                    model.OldUserName = dr[CommonExcute.GetStringByName("yonghu")].ToString();
                                    model.NewUserID = Global.LoginUser.ID.ToString();
                                    if (string.IsNullOrWhiteSpace(model.Number))
                                    {
                                        if (Global.ConfigInfo.DoubleAXBVersion == true)
                                        {
                                            model.poi = dr["poi"].ToString();
                                            poiList.Add("'" + EscapeSqlText(dr["poi"]) + "'");
                                        }
                                    }
                                    else
                                    {
                                        phones.Add("'" + EscapeSqlText(dr["valuephone"]) + "'");
                                    }
                                    logList.Add(model);
                                }
                                string sql = string.Empty;
                                if (phones.Count > 0)
                                {
                                    // Example: "update contactsinfo set userid = 5,groupid = 3
                                    // where phone in ('a','b')". Every stored row with one of
                                    // these phones moves, not just the visible one.
                                    sql = string.Format("update contactsinfo set userid = {0},groupid = {1} where phone in ({2})", Global.LoginUser.ID, groupid, string.Join(",", phones));
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                if (Global.ConfigInfo.DoubleAXBVersion == true && poiList.Count > 0)
                                {
                                    sql = string.Format("update contactsinfo set userid = {0},groupid = {1} where poi in ({2})", Global.LoginUser.ID, groupid, string.Join(",", poiList));
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                foreach (DataLogModel item in logList)
                                {
                                    CommonExcute.InsertDataLog(item);
                                }
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                }));
                                // Search runs after the done message and refreshes the page, which
                                // no longer lists the claimed rows as belonging to the pool.
                                Search();
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                                return;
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
        /// The reverse of GetPublicContacts: checked rows whose user label is not the pool label
        /// get userid -2, matched by phone, or by poi when DoubleAXBVersion is on. The change is
        /// confirmed first, and each row is logged with Type 2 and new user id -2.
        /// </summary>
        private void ReturnPublicContacts()
        {
            try
            {
                DataRow[] drs = ContactsTable.Select(string.Format("{0} = true and {1} <> '{2}'", "ischeck", CommonExcute.GetStringByName("yonghu"), CommonExcute.GetStringByName("gonghaichi")));
                if (drs.Count() > 0)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifoutuihuixuanzhonglianxiren"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");
                                List<string> phones = new List<string>();
                                List<string> poiList = new List<string>();
                                List<DataLogModel> logList = new List<DataLogModel>();

                                foreach (DataRow dr in drs)
                                {
                                    DataLogModel model = new DataLogModel();
                                    model.Number = dr["valuephone"].ToString();
                                    model.Type = 2;
                                    model.UserID = Global.LoginUser.ID;
                                    model.UserName = Global.LoginUser.UserName;
                                    model.OldUserID = dr["userid"].ToString();
                                    model.OldUserName = dr[CommonExcute.GetStringByName("yonghu")].ToString();
                                    model.NewUserID = "-2";
                                    if (string.IsNullOrWhiteSpace(model.Number))
                                    {
                                        if (Global.ConfigInfo.DoubleAXBVersion == true && string.IsNullOrWhiteSpace(model.Number))
                                        {
                                            model.poi = dr["poi"].ToString();
                                            poiList.Add("'" + EscapeSqlText(dr["poi"]) + "'");
                                        }
                                    }
                                    else
                                    {
                                        phones.Add("'" + EscapeSqlText(dr["valuephone"]) + "'");
                                    }
                                    logList.Add(model);
                                }
                                string sql = string.Empty;
                                if (phones.Count > 0)
                                {
                                    // The literal "-2" is written unquoted, so the column receives
                                    // the number -2 that QueryExcute maps back to the pool label.
                                    sql = string.Format("update contactsinfo set userid = {0} where phone in ({1})", "-2", string.Join(",", phones));
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                if (Global.ConfigInfo.DoubleAXBVersion == true && poiList.Count > 0)
                                {
                                    sql = string.Format("update contactsinfo set userid = {0} where poi in ({1})", "-2", string.Join(",", poiList));
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                foreach (DataLogModel item in logList)
                                {
                                    CommonExcute.InsertDataLog(item);
                                }
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                }));
                                Search();
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                                return;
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
        /// 翻页
        /// </summary>
        private void UpPage()
        {
            try
            {
                // CurrPage is 1-based. Query reuses the existing globalSQL and TotalPage, so
                // paging never recounts rows; only Search does that.
                if (CurrPage > 1)
                {
                    CurrPage--;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void DownPage()
        {
            try
            {
                // Moves forward only while pages remain, so the button does nothing on the last
                // page.
                if (TotalPage > CurrPage)
                {
                    CurrPage++;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }


        public DataGrid _test;
        /// <summary>
        /// Bound from the view; each one is created in the constructor and never replaced
        /// afterwards.
        /// </summary>
        public ICommand CommandSendSMS { get; set; }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandDelete { get; set; }
        public ICommand CommandAdd { get; set; }
        public ICommand CommandColumnsSet { get; set; }
        public ICommand CommandAddContacts { get; set; }
        public ICommand CommandSelectedAll { get; set; }
        public ICommand CommandSelectedUnAll { get; set; }
        public ICommand CommandDeleteSelected { get; set; }
        public ICommand CommandSearch { get; set; }
        public ICommand CommandImport { get; set; }
        public ICommand CommandExport { get; set; }
        public ICommand CommandDial { get; set; }
        public ICommand CommandGroupAddToNumberClean { get; set; }
        public ICommand CommandGroupAddToNumberAppend { get; set; }
        public ICommand CommandContactsAddToNumberClean { get; set; }
        public ICommand CommandContactsAddToNumberAppend { get; set; }
        public ICommand CommandDeleteContacts { get; set; }
        public ICommand CommandEditContacts { get; set; }
        public ICommand CommandChangeGroup { get; set; }
        public ICommand CommandUpPage { get; set; }
        public ICommand CommandDownPage { get; set; }
        public ICommand CommandGetPublicContacts { get; set; }
        public ICommand CommandReturnPublicContacts { get; set; }
        public ICommand CommandContactsColumnOrder { get; set; }
        public ICommand CommandAddToTaskRemind { get; set; }
        public ICommand CommandHmdCheck { get; set; }
        public ICommand CommandCopyNumber { get; set; }
        public ICommand CommandFP { get; set; }
        public ICommand CommandPoiImport { get; set; }
        public ICommand CommandAutoDialAdd { get; set; }
        public ICommand CommandAutoDialDelete { get; set; }
        public ICommand CommandUpdateContactsDialInfo { get; set; }

        private bool isSelectCalllog;

        /// <summary>
        /// The extra ownership clause added for non-admin users. Search sets it from
        /// Global.UserMember, or to " userid = -2 " when the pool group -3 is selected. UpdatePage
        /// and the dial-list commands read it.
        /// </summary>
        private string TempUserMember;

        private bool isCall;
        private bool isUnCall;
        private bool isConnected;
        private bool isUnConnected;
        private bool _isAllCall = true;
        /// <summary>
        /// 呼出状态是否选择了所有
        /// </summary>
        public bool IsAllCall
        {
            get { return _isAllCall; }
            set
            {
                _isAllCall = value;
                RaisePropertyChanged("IsAllCall");
            }
        }

        /// <summary>
        /// When true, Search adds a.dialstate = '1' to the filter.
        /// </summary>
        public bool IsCall
        {
            get { return isCall; }
            set
            {
                isCall = value;
                RaisePropertyChanged("IsCall");
            }
        }

        /// <summary>
        /// When true, Search keeps rows whose dialstate is '0', empty or null.
        /// </summary>
        public bool IsUnCall
        {
            get { return isUnCall; }
            set
            {
                isUnCall = value;
                RaisePropertyChanged("IsUnCall");
            }
        }



        /// <summary>
        /// 建联状态是否选择了所有
        /// </summary>
        private bool _isAllConnected = true;
        /// <summary>
        /// Search reads only IsConnected and IsUnConnected; this flag is held for the view.
        /// </summary>
        public bool IsAllConnected
        {
            get { return _isAllConnected; }
            set
            {
                _isAllConnected = value;
                RaisePropertyChanged("IsAllConnected");
            }
        }

        /// <summary>
        /// When true, Search adds a.talkstate = '1'.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// When true, Search adds a.talkstate = '0'; a null or empty talkstate does not match.
        /// </summary>
        public bool IsUnConnected
        {
            get { return isUnConnected; }
            set
            {
                isUnConnected = value;
                RaisePropertyChanged("IsUnConnected");
            }
        }

        /// <summary>
        /// True only when the user may both add and delete call numbers. It is computed from Global
        /// flags on each read and never raises a change.
        /// </summary>
        public bool AddCallNumberEnable
        {
            get
            {
                return (Global.IsAddCallNumber && Global.IsDeleteCallNumber);
            }
        }

        private int currPage;
        /// <summary>
        /// The 1-based page shown. QueryExcute turns it into the LIMIT offset (CurrPage - 1) *
        /// PageSize, so page 3 at 40 rows starts at row 80.
        /// </summary>
        public int CurrPage
        {
            get { return currPage; }
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }

        private int totalPage;
        /// <summary>
        /// Set by UpdatePage to the ceiling of DataCount / PageSize, and never below 1.
        /// </summary>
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
        /// Rows per page. A change takes effect on the next query, because both UpdatePage and
        /// QueryExcute read it.
        /// </summary>
        private int _pageSize = 40;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        private int dataCount;
        /// <summary>
        /// Total rows matching the current filter, as counted by UpdatePage.
        /// </summary>
        public int DataCount
        {
            get { return dataCount; }
            set
            {
                dataCount = value;
                RaisePropertyChanged("DataCount");
            }
        }

        private string inputFindStr;
        /// <summary>
        /// Search text placed inside LIKE '%…%' with quotes doubled. A % or _ typed here still acts
        /// as a LIKE wildcard.
        /// </summary>
        public string InputFindStr
        {
            get
            {
                return inputFindStr;
            }
            set
            {
                inputFindStr = value;
                RaisePropertyChanged("InputFindStr");
            }
        }

        private string userName;
        /// <summary>
        /// Filters on b.username, which exists only in the LAN query's join with the user table.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        private ContactsColumn selectedContactsColumn;
        /// <summary>
        /// 当前选中的过滤列
        /// </summary>
        public ContactsColumn SelectedContactsColumn
        {
            get { return selectedContactsColumn; }
            // The id is remembered only for a non-null value, so when InitContactsColumn rebuilds
            // the list it can reselect the same field. The entry with id -1 means search across
            // every field.
            set
            {
                selectedContactsColumn = value;
                selectedID = SelectedContactsColumn == null ? selectedID : SelectedContactsColumn.id;
                RaisePropertyChanged("SelectedContactsColumn");
            }
        }

        /// <summary>
        /// Field names as shown: the database names for name, phone, remark and importdatetime are
        /// replaced with display names. Index 0 is always the id -1 entry added by
        /// InitContactsColumn.
        /// </summary>
        private ObservableCollection<ContactsColumn> contactsColumnList = new ObservableCollection<ContactsColumn>();
        /// <summary>
        /// 列名称
        /// </summary>
        public ObservableCollection<ContactsColumn> ContactsColumnList
        {
            get { return contactsColumnList; }
            set
            {
                contactsColumnList = value;
                RaisePropertyChanged("ContactsColumnList");
            }
        }

        /// <summary>
        /// One page of contacts plus helper columns added by QueryExcute: ischeck, valuephone,
        /// system_hmdtype and system_ copies of extra phone fields. Most commands read their rows
        /// from here.
        /// </summary>
        private DataTable contactsTable;
        /// <summary>
        /// 联系人数据
        /// </summary>
        public DataTable ContactsTable
        {
            get { return contactsTable; }
            set
            {
                contactsTable = value;
                RaisePropertyChanged("ContactsTable");
            }
        }

        /// <summary>
        /// The grid row under the cursor; its Row holds both display values and the raw system_ and
        /// valuephone copies.
        /// </summary>
        private DataRowView selectedContacts;
        /// <summary>
        /// 当前选中的联系人
        /// </summary>
        public DataRowView SelectedContacts
        {
            get { return selectedContacts; }
            set
            {
                selectedContacts = value;
                RaisePropertyChanged("SelectedContacts");
            }
        }

        /// <summary>
        /// Filled by Init from contactsgroup. Ids -1 and -2 get fixed names, and LAN mode adds a
        /// pool entry with id -3.
        /// </summary>
        private ObservableCollection<ContactsGroup> contactsGroupList = new ObservableCollection<ContactsGroup>();
        /// <summary>
        /// 联系人分组列表
        /// </summary>
        public ObservableCollection<ContactsGroup> ContactsGroupList
        {
            get { return contactsGroupList; }
            set
            {
                contactsGroupList = value;
                RaisePropertyChanged("ContactsGroupList");
            }
        }

        private ContactsGroup selectedContacsGroup;
        /// <summary>
        /// 选中的联系人分组
        /// </summary>
        public ContactsGroup SelectedContacsGroup
        {
            get { return selectedContacsGroup; }
            // A Search runs only when both the old and new values are non-null and their ids
            // differ. The first assignment in Init therefore does not search, and OnNavigatedTo
            // calls Search itself. Selecting the pool group (-3) turns dialing off.
            set
            {
                bool isValueChange = false;
                if (value != null && selectedContacsGroup != null && selectedContacsGroup.id != value.id)
                {
                    isValueChange = true;
                }
                selectedContacsGroup = value;
                RaisePropertyChanged("SelectedContacsGroup");
                if (value?.id == -3)
                {
                    IsDialEnable = false;
                }
                else
                {
                    IsDialEnable = true;
                }
                if (isValueChange)
                {
                    Search();
                }
            }
        }


        /// <summary>
        /// 本次查询唯一的编号
        /// </summary>
        private int selectedID = -2;
        /// <summary>
        /// The filter text that Search builds, made of conditions without the WHERE keyword, which
        /// UpdatePage wraps.
        /// </summary>
        private string whereStr = string.Empty;
        private string calllogWhereStr = string.Empty;
        /// <summary>
        /// The "from … where …" tail shared by the count query, QueryExcute and GroupAddToNumber.
        /// Only UpdatePage rebuilds it.
        /// </summary>
        private string globalSQL = string.Empty;
        /// <summary>
        /// Set on the first OnNavigatedTo so the groups, fields and first search load once.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// True while Init copies the saved config into AutoGroup, so that setter neither writes
        /// config back nor creates groups.
        /// </summary>
        private bool isAutoSet = false;

        /// <summary>
        /// Builds globalSQL from whereStr and the ownership rule, counts the matching rows and
        /// resets paging to page 1. It must run before QueryExcute after any filter change, because
        /// QueryExcute only appends ORDER BY and LIMIT to globalSQL.
        /// </summary>
        private void UpdatePage()
        {
            try
            {
                string countsql = string.Empty;
                globalSQL = string.Empty;
                // LAN mode joins the user table so QueryExcute can select b.username; the local
                // store has no user table.
                globalSQL = Global.ProgramType == PType.LAN ? "from contactsinfo a left join user b on b.id = a.userid" : " from contactsinfo a";
                string memberStr = string.Empty;
                if (!Global.IsLookAllContacts)
                {
                    // Users without IsLookAllContacts are limited to their own rows plus
                    // TempUserMember. Each "userid" in that text becomes "a.userid" to name the
                    // contact table. With id 5 and " userid = -2 " the clause is "(userid = 5  or
                    // a.userid = -2 )".
                    memberStr = string.Format("(userid = {0} {1})", Global.LoginUser.ID, string.IsNullOrWhiteSpace(TempUserMember) ? "" : " or " + TempUserMember.Replace("userid", "a.userid"));
                }
                if (!string.IsNullOrWhiteSpace(whereStr))
                {
                    // The same replacement qualifies the userid that Search writes for the pool
                    // group; the other conditions already start with "a.".
                    globalSQL += " where " + whereStr.Replace("userid", "a.userid");
                    globalSQL += !string.IsNullOrWhiteSpace(memberStr) ? " and " + memberStr : "";
                }
                else
                {
                    globalSQL += !string.IsNullOrWhiteSpace(memberStr) ? " where " + memberStr : "";
                }
                countsql = string.Format("select count(*) {0}", globalSQL);
                DataTable dtCount = Global.ProgramType == PType.Local
                    ? SQLiteCommon.GetDataTableBySql(countsql)
                    : Global.LanDBCommon.GetDataTable(countsql);
                // The first cell of the count query is the row count.
                int _total = Convert.ToInt32(dtCount.Rows[0][0]);
                DataCount = _total;
                // Ceiling division: 85 rows at 40 per page gives 2, plus 1 for the remainder, so 3
                // pages. 0 rows gives 0 and is raised to 1 below.
                TotalPage = _total / PageSize;
                if (_total % PageSize != 0)
                {
                    TotalPage += 1;
                }
                if (TotalPage == 0)
                {
                    TotalPage = 1;
                }
                // A new filter always starts again at page 1.
                CurrPage = 1;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                }));
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public void Query(bool isTask = true)
        {
            try
            {
                // Callers already on a background task, such as InitQuery, pass false so the load
                // runs in step after UpdatePage. UI callers keep the default and get a new task.
                if (isTask)
                {
                    Task.Factory.StartNew(() => { QueryExcute(); });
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
        /// Loads one page with globalSQL and turns it into display form. Raw values are saved into
        /// helper columns, codes become localized text, user and group ids become names, numbers
        /// may be masked, and columns are renamed and reordered. The result replaces ContactsTable.
        /// </summary>
        private void QueryExcute()
        {
            try
            {
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");
                bool isAdmin = false;
                string querysql = string.Empty;
                // In LAN mode the user name is selected under the display name of the user column,
                // so GetPublicContacts and ReturnPublicContacts can filter on it by that name.
                querysql = Global.ProgramType == PType.LAN ? string.Format("select b.username as '{0}',a.*", CommonExcute.GetStringByName("yonghu")) : "select * ";
                querysql += globalSQL;
                string columnStr = "id";
                if (IsOrderDialTime)
                {
                    columnStr = "dialtime";
                }
                // Sorts by id or dialtime, descending when IsOrderDesc is set. "limit 40,40" is
                // offset 40, count 40, a form both SQLite and MySQL accept.
                querysql += string.Format(" order by {2} {3} limit {0},{1}", ((CurrPage - 1) * PageSize), PageSize, columnStr, IsOrderDesc ? "desc" : "");
                DataTable dt = Global.ProgramType == PType.Local
                    ? SQLiteCommon.GetDataTableBySql(querysql)
                    : Global.LanDBCommon.GetDataTable(querysql);

                // Each added column is moved to position 0, so the row-number column ends up first
                // and the group column second.
                dt.Columns.Add(CommonExcute.GetStringByName("fenzu"), typeof(string)).SetOrdinal(0);
                dt.Columns.Add(CommonExcute.GetStringByName("xuhao"), typeof(string)).SetOrdinal(0);
                // Helper columns: ischeck backs the grid's checkboxes and every "ischeck = true"
                // Select, valuephone keeps the unmasked phone, and system_hmdtype keeps the raw
                // check code.
                dt.Columns.Add("ischeck", typeof(bool));
                dt.Columns.Add("valuephone", typeof(string));
                dt.Columns.Add("system_hmdtype", typeof(string));

                //系统自动扩展的号码
                if (GlobalDBList.DiyPhoneColumnsList.Count > 0)
                {
                    // Each extra phone field gets a system_ copy, so the raw value survives the
                    // masking below.
                    foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                    {
                        dt.Columns.Add(string.Format("system_{0}", item), typeof(string));
                    }
                }

                // 最近拨打时间
                List<string> numberList = new List<string>();             /*联系人列表*/
                List<TempCalllogModel> calllogList = new List<TempCalllogModel>();
                string selectLastDialTime = string.Empty;

                selectLastDialTime = string.Format("select answertime,talktime,airesult,number from calllog where number in ({0}) order by answertime desc", string.Join(",", numberList));
                if (!Global.IsAdmin)
                {
                    selectLastDialTime = string.Format("select answertime,talktime,airesult,number from calllog where number in ({0}) and (userid = {1} {2} ) order by answertime desc", string.Join(",", numberList), Global.LoginUser.ID, "");
                }
                numberList.Clear();
                if (numberList.Count > 0)
                {
                    DataTable dtCalllog = Global.ProgramType == PType.Local ?
                       SQLiteCommon.GetDataTableBySql(selectLastDialTime) :
                       Global.LanDBCommon.GetDataTable(selectLastDialTime);
                    foreach (DataRow dr in dtCalllog.Rows)
                    {
                        TempCalllogModel model = new TempCalllogModel();
                        model.answertime = dr["answertime"].ToString();
                        model.talktime = dr["talktime"].ToString();
                        model.airesult = dr["airesult"].ToString();
                        model.number = dr["number"].ToString();
                        if (!calllogList.Any(t => t.number == dr["number"].ToString()))
                        {
                            calllogList.Add(model);
                        }
                    }
                }


                // This local is true when the LAN user column is present, which is what enables
                // the user id relabelling below.
                isAdmin = dt.Columns.Contains(CommonExcute.GetStringByName("yonghu"));
                int xuhao = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    // The raw code must be copied before the line below overwrites hmdtype with
                    // text. The dial-list commands write this copy into callnumber.
                    dr["system_hmdtype"] = dr["hmdtype"].ToString();
                    // "-1", "0" and "1" each map to their own resource text; anything else,
                    // including blank, gets the text for weijiance.
                    dr["hmdtype"] = dr["hmdtype"].ToString() == "-1" ?
                        CommonExcute.GetStringByName("fengxianhaomajianceshibai") :
                         (dr["hmdtype"].ToString() == "0" ?
                        CommonExcute.GetStringByName("zhengchanghaoma") :
                         (dr["hmdtype"].ToString() == "1" ?
                        CommonExcute.GetStringByName("fengxianhaoma") :
                     CommonExcute.GetStringByName("weijiance")));

                    // dialstate "1" shows the yiboda text, and every other value, including blank,
                    // shows weiboda. talkstate shows blank for anything other than "0" or "1".
                    dr["dialstate"] = dr["dialstate"].ToString() == "0" ?
                        CommonExcute.GetStringByName("weiboda") :
                         (dr["dialstate"].ToString() == "1" ?
                        CommonExcute.GetStringByName("yiboda") :
                     CommonExcute.GetStringByName("weiboda"));
                    dr["talkstate"] = dr["talkstate"].ToString() == "0" ?
                        CommonExcute.GetStringByName("weijietong") :
                         (dr["talkstate"].ToString() == "1" ?
                        CommonExcute.GetStringByName("yijietong") :
                     "");
                    // User ids -1 and -2 have no user row, so they are given fixed labels; other
                    // rows keep the joined user name.
                    if (isAdmin)
                    {
                        string userIDstr = dr["userid"].ToString();
                        int userid = 0;
                        if (!string.IsNullOrWhiteSpace(userIDstr))
                        {
                            userid = Convert.ToInt32(userIDstr);
                        }
                        if (userid == -1)
                        {
                            dr[CommonExcute.GetStringByName("yonghu")] = CommonExcute.GetStringByName("weifenpei");
                        }
                        else if (userid == -2)
                        {
                            dr[CommonExcute.GetStringByName("yonghu")] = CommonExcute.GetStringByName("gonghaichi");
                        }
                    }

                    // A blank or 0 groupid is treated as group 1. If no loaded group has the id,
                    // for example after the group was deleted, the name of group 1 is used
                    // instead.
                    int groupid = string.IsNullOrWhiteSpace(dr["groupid"].ToString()) ? 1 : Convert.ToInt32(dr["groupid"]);
                    if (groupid == 0)
                    {
                        groupid = 1;
                    }
                    dr[CommonExcute.GetStringByName("fenzu")] = ContactsGroupList.FirstOrDefault(t => t.id == groupid)?.name;
                    if (string.IsNullOrWhiteSpace(dr[CommonExcute.GetStringByName("fenzu")].ToString()))
                    {
                        dr[CommonExcute.GetStringByName("fenzu")] = ContactsGroupList.FirstOrDefault(t => t.id == 1)?.name;
                    }
                    // Row number across pages: the third row of page 2 at 40 per page shows 43.
                    dr[CommonExcute.GetStringByName("xuhao")] = ((CurrPage - 1) * PageSize) + xuhao;
                    dr["ischeck"] = false;
                    // valuephone is set from the raw phone before any masking. Dial, delete,
                    // export and the dial-list commands use it.
                    dr["valuephone"] = dr["phone"].ToString();
                    foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                    {
                        dr[string.Format("system_{0}", item)] = dr[item].ToString();//系统使用的字段
                    }
                    // Masking applies only to non-admin users without IsLookHideNumber, and only
                    // to rows whose smartphoneisowncreate text, lowercased, is "false". It
                    // replaces the phone and every extra phone field with GetHideNumber's result.
                    if (!Global.IsAdmin)
                    {
                        //如果不是管理员，就不看联系人或客户的真实号码
                        if (!Global.IsLookHideNumber && dr["smartphoneisowncreate"].ToString().ToLower() == "false")
                        {
                            dr["phone"] = CommonExcute.GetHideNumber(dr["phone"].ToString());
                            foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                            {
                                dr[item] = CommonExcute.GetHideNumber(dr[item].ToString());
                            }
                        }
                    }

                    // Group names stored as "all", "dialconnected" or "dialunconnected", in any
                    // case, and blank names are shown with their resource texts.
                    string subgroup = dr[CommonExcute.GetStringByName("fenzu")].ToString();
                    if (string.IsNullOrWhiteSpace(subgroup) || subgroup.ToLower() == "all")
                    {
                        dr[CommonExcute.GetStringByName("fenzu")] = CommonExcute.GetStringByName("suoyou");
                    }
                    else if (subgroup.ToLower() == "dialconnected")
                    {
                        dr[CommonExcute.GetStringByName("fenzu")] = CommonExcute.GetStringByName("yibodazidong");
                    }
                    else if (subgroup.ToLower() == "dialunconnected")
                    {
                        dr[CommonExcute.GetStringByName("fenzu")] = CommonExcute.GetStringByName("weibodazidong");
                    }
                    xuhao++;
                }

                // Database columns become display names here. Search, Import and the other
                // commands map these names back to the database columns when they build SQL.
                foreach (DataColumn item in dt.Columns)
                {
                    if (item.ColumnName == "name")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("xinming");
                    }
                    else if (item.ColumnName == "phone")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("dianhua");
                    }
                    else if (item.ColumnName == "remark")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("lianxirenbeizhu");
                    }
                    else if (item.ColumnName == "importdatetime")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("daorushijian");
                    }
                    else if (item.ColumnName == "hmdtype")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("heimingdan");
                    }
                    else if (item.ColumnName == "dialtime")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("zuijinlianxishijian");
                    }
                    else if (item.ColumnName == "dialstate")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("bodazhuangtai");
                    }
                    else if (item.ColumnName == "talkstate")
                    {
                        item.ColumnName = CommonExcute.GetStringByName("jietongzhuangtai");
                    }
                }
                // The list is walked backwards and each column is moved to position 1. For the
                // order [A, B], B goes to 1 and then A goes to 1, pushing B to 2, so A and B
                // follow the row number in list order.
                for (int i = GlobalDBList.ContactsColumnsOrder.Count - 1; i >= 0; i--)
                {
                    // The DataColumnCollection name indexer returns null for an unknown name, so a
                    // saved name with no matching column is skipped.
                    DataColumn column = dt.Columns[GlobalDBList.ContactsColumnsOrder[i]];
                    if (column != null)
                        column.SetOrdinal(1);
                }
                // Replacing the table raises the change the grid binds to, and new checkboxes
                // start unticked.
                ContactsTable = dt;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                }));
                return;
            }
            finally
            {
                Global.IsBusy = false;
            }
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        private void InitQuery()
        {
            // Recounts first, then loads the page synchronously, so the page number QueryExcute
            // uses is the 1 that UpdatePage just set.
            try
            {
                UpdatePage();
                this.Query(false);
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
            // Rebuilds whereStr from the group, the search text, the check-state and call-state
            // flags and the user name. It then recounts and loads page 1, all on one background
            // task. Every condition is added with a trailing "and" or "or", which is trimmed at
            // the end.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");
                    whereStr = string.Empty;
                    calllogWhereStr = string.Empty;
                    // Reset on each search, so leaving the pool group brings back the user's
                    // normal membership clause.
                    TempUserMember = Global.UserMember;
                    List<string> temp1 = new List<string>();
                    //选中的联系人分组
                    if (SelectedContacsGroup.name != CommonExcute.GetStringByName("suoyou"))
                    {
                        // The group whose name equals the suoyou text adds no group condition. The
                        // pool group (-3) matches rows owned by -2 or in group -3, and it narrows
                        // TempUserMember so non-admin users may see pool rows.
                        if (SelectedContacsGroup.id != -3)
                        {
                            whereStr += string.Format(" a.groupid = {0} and", SelectedContacsGroup.id);
                        }
                        else
                        {
                            whereStr += string.Format(" (userid = -2 or a.groupid=-3) and");
                            TempUserMember = " userid = -2 ";
                        }
                    }


                    if (!string.IsNullOrWhiteSpace(InputFindStr))
                    {
                        // Quotes are doubled once here, so both the single-field and the
                        // all-fields form get the same escaped text.
                        string findStr = InputFindStr.Replace("'", "''");
                        if (SelectedContactsColumn.id != -1)
                        {
                            string key = string.Empty;
                            // Display names for name, phone, remark and import time map back to
                            // their database columns; any other field name is already a column
                            // name.
                            if (SelectedContactsColumn.name == CommonExcute.GetStringByName("xinming"))
                            {
                                key = "name";
                            }
                            else if (SelectedContactsColumn.name == CommonExcute.GetStringByName("dianhua"))
                            {
                                key = "phone";
                            }
                            else if (SelectedContactsColumn.name == CommonExcute.GetStringByName("lianxirenbeizhu"))
                            {
                                key = "remark";
                            }
                            else if (SelectedContactsColumn.name == CommonExcute.GetStringByName("daorushijian"))
                            {
                                key = "importdatetime";
                            }
                            else
                            {
                                key = SelectedContactsColumn.name;
                            }
                            // Example: searching "li" in the name field adds " a.name like '%li%'
                            // and".
                            whereStr += string.Format(" a.{0} like '%{1}%' and", key, findStr);

                        }
                        else
                        {
                            // For the id -1 entry, every other field is ORed inside parentheses.
                            // TrimEnd('r') and then TrimEnd('o') strip the last " or", giving " (
                            // a.name like '%x%' or a.phone like '%x%' ) and".
                            whereStr += " (";
                            foreach (var item in ContactsColumnList)
                            {
                                string key = item.name;
                                if (item.name == CommonExcute.GetStringByName("xinming"))
                                {
                                    key = "name";
                                }
                                else if (item.name == CommonExcute.GetStringByName("dianhua"))
                                {
                                    key = "phone";
                                }
                                else if (item.name == CommonExcute.GetStringByName("lianxirenbeizhu"))
                                {
                                    key = "remark";
                                }
                                else if (item.name == CommonExcute.GetStringByName("daorushijian"))
                                {
                                    key = "importdatetime";
                                }
                                else
                                {
                                    key = item.name;
                                }
                                if (item.id != -1)
                                {
                                    whereStr += string.Format(" a.{0} like '%{1}%' or", key, findStr);
                                }
                            }
                            whereStr = whereStr.TrimEnd('r').TrimEnd('o');
                            whereStr += ") and";
                        }
                    }
                    // The check-state filters are exclusive: not checked wins over normal, and
                    // normal wins over risky. The risky filter also includes '-1', the code stored
                    // when a check failed.
                    if (HmdUnCheck)
                    {
                        whereStr += "  (a.hmdtype is null or a.hmdtype='' ) and";
                    }
                    else if (HmdType0)
                    {
                        whereStr += " a.hmdtype = '0' and";
                    }
                    else if (HmdType1)
                    {
                        whereStr += " (a.hmdtype = '1' or a.hmdtype='-1') and";
                    }
                    // The call-state flags are not exclusive; any that are set are ANDed together.
                    if (IsCall)
                    {
                        whereStr += " a.dialstate = '1' and";
                    }

                    if (IsUnCall)
                    {
                        whereStr += " (a.dialstate = '' or a.dialstate is null or a.dialstate = '0') and";
                    }
                    if (IsConnected)
                    {
                        whereStr += " a.talkstate = '1' and";
                    }
                    if (IsUnConnected)
                    {
                        whereStr += " a.talkstate = '0' and";
                    }

                    // Strips the trailing " and" one character set at a time: "… = '1' and" ends
                    // as "… = '1' ". An empty whereStr stays empty.
                    whereStr = whereStr.TrimEnd('d').TrimEnd('n').TrimEnd('a');
                    if (!string.IsNullOrWhiteSpace(UserName))
                    {
                        // The user name condition needs " and " only when other conditions are
                        // present; otherwise it starts the clause by itself.
                        whereStr += string.Format(" {1} b.username like '%{0}%'", UserName.Replace("'", "''"), !string.IsNullOrWhiteSpace(whereStr) ? " and " : "");
                    }

                    calllogWhereStr = string.Join(" and ", temp1);
                    isSelectCalllog = !string.IsNullOrWhiteSpace(calllogWhereStr);
                    // Runs synchronously on this task, so IsBusy stays set until the count and the
                    // page load are done.
                    InitQuery();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    }));
                    return;
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 切换分组
        /// </summary>
        private void ChangeGroup()
        {
            // Moves the checked rows to a group picked in a dialog. Since the whole body runs on a
            // task, the dialog is opened through Dispatcher.Invoke and its result is read after
            // the call returns.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");
                    // Only checked rows of the current page are moved.
                    DataRow[] drs = ContactsTable.Select("ischeck = true");
                    if (drs != null && drs.Count() > 0)
                    {
                        SelectContactsGroup groupSelect = null;
                        bool? isShowDialog = false;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            groupSelect = new SelectContactsGroup();
                            groupSelect.Owner = Application.Current.MainWindow;
                            isShowDialog = groupSelect.ShowDialog();
                        }));
                        if (isShowDialog == true)
                        {
                            DateTime dt = DateTime.Now;
                            int groupID = groupSelect.GroupID;
                            List<string> phones = new List<string>();
                            int index = 1;
                            int total = drs.Count();
                            foreach (DataRow dr in drs)
                            {
                                Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaichulishuju"), index, total);
                                Global.IndicateProgressValue = ((double)index / total);

                                // Raw numbers from valuephone are used, so masked rows still match
                                // their stored phone.
                                phones.Add("'" + EscapeSqlText(dr["valuephone"]) + "'");
                                index++;
                            }
                            // Matched by phone, so every stored row with one of these numbers
                            // moves, including rows on other pages. Example: "update contactsinfo
                            // set groupid = 4 where phone in ('a','b')".
                            string sql = string.Format("update contactsinfo set groupid = {0} where phone in ({1})", groupID, string.Join(",", phones));
                            if (Global.ProgramType != PType.Local)
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                            CommonExcute.ShowUseTime(DateTime.Now - dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                    return;
                }
                finally
                {
                    Global.IsBusy = false;
                    // Reloads the current page without recounting. The finally block runs it even
                    // when the update failed.
                    Query();
                }
            });
        }

        /// <summary>
        /// 编辑联系人
        /// </summary>
        public void EditContacts()
        {
            try
            {
                if (SelectedContacts != null)
                {
                    if (Global.IsEditContacts)
                    {
                        // Uses the raw number. When it is blank and DoubleAXBVersion is on, the
                        // poi identifies the contact instead.
                        string phone = SelectedContacts.Row["valuephone"].ToString();
                        if (Global.ConfigInfo.DoubleAXBVersion == true && string.IsNullOrWhiteSpace(phone))
                        {
                            phone = SelectedContacts.Row["poi"].ToString();
                        }
                        // A true dialog result means a change was saved, so the current page is
                        // reloaded.
                        SmartPhoneBoxApp.View.CallDetails form = new SmartPhoneBoxApp.View.CallDetails(phone, true);
                        form.Owner = Application.Current.MainWindow;
                        if (form.ShowDialog() == true)
                        {
                            this.Query();
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi38"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        private void DeleteContacts()
        {
            // Deletes the selected contact after confirmation. The delete matches on the raw
            // phone, so every stored row with that number is removed, and the statement is written
            // to the SQL log.
            try
            {
                if (SelectedContacts != null)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi10"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Information) == MessageBoxResult.OK)
                    {
                        string selectedNumber = SelectedContacts.Row["valuephone"].ToString();
                        string sql = string.Format("delete from contactsinfo where phone = '{0}'", EscapeSqlText(selectedNumber));
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        CommonExcute.WriteSqlLog(sql);
                        // Search reloads from page 1 with a new count, since the total has
                        // changed.
                        Search();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendSMS()
        {
            // Opens the SMS window for the selected contact. If the contact also has values in
            // extra phone fields, a picker asks which number to use; the choice is mapped back to
            // valuephone or the matching system_ column so the raw number is sent.
            try
            {
                if (SelectedContacts != null)
                {
                    List<PhoneListModel> phoneList = new List<PhoneListModel>();
                    // Only the display value is read here, to decide whether a picker is needed.
                    // The number handed to GetSMSModel always comes from valuephone or a system_
                    // column.
                    string phone = SelectedContacts.Row[CommonExcute.GetStringByName("dianhua")].ToString();
                    phoneList.Add(new PhoneListModel() { ColumnName = CommonExcute.GetStringByName("dianhua"), PhoneNumber = phone });
                    //顺便把动态添加的和DIY添加的填充进去
                    if (GlobalDBList.DiyPhoneColumnsList.Count > 0)
                    {
                        foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                        {
                            // An extra field is offered only when the page has that column and its
                            // displayed value is not blank.
                            if (SelectedContacts.Row.Table.Columns.Contains(item) && !string.IsNullOrWhiteSpace(SelectedContacts.Row[item].ToString()))
                            {
                                PhoneListModel model = new PhoneListModel();
                                model.ColumnName = item.ToString();
                                model.PhoneNumber = SelectedContacts.Row[item].ToString();
                                phoneList.Add(model);
                            }
                        }
                    }

                    // This placeholder is replaced by GetSMSModel on every path that shows the
                    // window.
                    SMSInterface sendForm = new SMSInterface();
                    bool isShow = true;
                    if (phoneList.Count > 1)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            SelectPhone form3 = new SelectPhone(phoneList);
                            form3.Owner = Application.Current.MainWindow;
                            if (form3.ShowDialog() == true)
                            {
                                // The picker returns the chosen field's name. The main phone's
                                // display name selects valuephone, and any other name selects
                                // system_<name>.
                                if (form3.selectPhoneNumber == CommonExcute.GetStringByName("dianhua"))
                                {
                                    sendForm = Global.GetSMSModel(SelectedContacts.Row["valuephone"].ToString());
                                }
                                else
                                {
                                    var valueNumber = SelectedContacts.Row[string.Format("system_{0}", form3.selectPhoneNumber)]?.ToString();
                                    sendForm = Global.GetSMSModel(valueNumber);
                                }
                            }
                            else
                            {
                                // Cancelling the picker suppresses the SMS window.
                                isShow = false;
                            }
                        }));
                    }
                    else
                    {
                        sendForm = Global.GetSMSModel(SelectedContacts.Row["valuephone"].ToString());
                    }
                    if (isShow)
                    {
                        sendForm.Owner = Application.Current.MainWindow;
                        sendForm.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 联系人分组录入到自动外呼任务列表里面
        /// </summary>
        private void GroupAddToNumber(bool isClean)
        {
            // Queues every contact that matches the current filter into callnumber, optionally
            // with their extra phone fields. It follows the same steps as ContactsAddToNumber:
            // optional clearing, duplicate detection with a prompt, then batched inserts.
            try
            {
                // Requires a loaded page, although the rows themselves come from groupSql, not
                // from ContactsTable.
                if (ContactsTable != null && ContactsTable.Rows.Count > 0)
                {
                    int count = 0;
                    bool isImportDIYPhone = false;
                    // Asked up front on the UI thread, because the answer decides whether extra
                    // phone fields are checked and queued in the task.
                    if (GlobalDBList.DiyPhoneColumnsList.Count > 0)
                    {
                        isImportDIYPhone = DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifouyiqidaorukuozhandianhua"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes;
                    }

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            // The whole group, not only the page shown: the page's query without
                            // its limit, with the raw values the loops below read.
                            string groupSql = string.Format("select a.*, a.phone as valuephone, a.hmdtype as system_hmdtype{0} {1}", string.Join("", GlobalDBList.DiyPhoneColumnsList.Select(t => string.Format(", a.{0} as system_{0}", t))), globalSQL);
                            // With an extra field tel2, the select list gains ", a.tel2 as
                            // system_tel2". globalSQL has no LIMIT, so every matching row is
                            // returned.
                            DataTable groupTable = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(groupSql) : Global.LanDBCommon.GetDataTable(groupSql);
                            string sql = string.Empty;
                            int exists = 0;
                            List<string> existsList = new List<string>();                           
                            bool isDeleteExists = false;
                            // Clearing works as in AutoDial: the whole table in local mode, only
                            // the user's own rows in LAN mode.
                            if (isClean)
                            {
                                sql = "delete from callnumber";
                                if (Global.ProgramType == PType.LAN)
                                {
                                    sql = string.Format("delete from callnumber where (userid = {0})", Global.LoginUser.ID);
                                }
                                count = Global.ProgramType == PType.Local ?
                                    SQLiteCommon.ExecuteSql(sql) :
                                    Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                sql = "select number from callnumber";
                                if (!Global.IsAdmin)
                                {
                                    sql = string.Format("select number from callnumber where (userid = {0} {1})", Global.LoginUser.ID, string.IsNullOrWhiteSpace(TempUserMember) ? "" : " or " + TempUserMember);
                                }
                                DataTable dt = Global.ProgramType == PType.Local ?
                                        SQLiteCommon.GetDataTableBySql(sql)
                                        :
                                        Global.LanDBCommon.GetDataTable(sql);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    //判断去除重复
                                    foreach (DataRow dr in groupTable.Rows)
                                    {
                                        // Progress here counts source rows, 1-based, over the full
                                        // group.
                                        Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaijiancha"), groupTable.Rows.IndexOf(dr) + 1, groupTable.Rows.Count);
                                        Global.IndicateProgressValue = (((double)groupTable.Rows.IndexOf(dr) + 1) / groupTable.Rows.Count);
                                        string valuePhone = dr["valuephone"].ToString();
                                        // Extra numbers are checked against the existing list too,
                                        // so the duplicate count can be larger than the number of
                                        // contacts.
                                        if (isImportDIYPhone)
                                        { 
                                            foreach (var diyColumns in GlobalDBList.DiyPhoneColumnsList){
                                                string diyPhone = dr[string.Format("system_{0}",diyColumns)].ToString();
                                                if(!string.IsNullOrWhiteSpace(diyPhone) && dt.Select(string.Format("number = '{0}'", EscapeSqlText(diyPhone))).Count() > 0)
                                                {
                                                    existsList.Add(diyPhone);
                                                    exists++;
                                                } 
                                            }
                                        }
                                        // The main number is checked even if blank; a blank only
                                        // counts if the dial list already holds an empty number.
                                        if (dt.Select(string.Format("number = '{0}'", EscapeSqlText(valuePhone))).Count() > 0)
                                        {
                                            existsList.Add(valuePhone);
                                            exists++;
                                        }                                        
                                    }
                                }
                            }


                            // Same synchronous prompt as in AutoDial; the answer decides whether
                            // numbers in existsList are skipped.
                            if (exists > 0)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (DialogWindow.ShowMessage(string.Format("{0}{1}\r\n{2}", CommonExcute.GetStringByName("tishi48"), exists, CommonExcute.GetStringByName("tishi49")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes)
                                    {
                                        isDeleteExists = true;
                                        CommonExcute.WriteLog("导入号码去除重复 Count=" + exists.ToString());
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog("导入号码不去除重复");
                                    }
                                }));
                            }

                            List<string> list = new List<string>();
                            List<List<string>> list2 = new List<List<string>>();
                            int count2 = 1;
                            // Columns and tuple shape match AutoDial, with userid added in LAN
                            // mode.
                            List<string> columnList = new List<string> { "number", "iscall", "datetime", "hmdtype" };
                            if (Global.ProgramType == PType.LAN)
                                columnList.Add("userid");
                            int totalCount = groupTable.Rows.Count;
                            int currIndex = 1;
                            // A row's extra numbers are queued before its main number. Blank extra
                            // values are skipped, while the main number is queued even if blank.
                            foreach (DataRow dr in groupTable.Rows)
                            {
                                Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), currIndex, totalCount);
                                Global.IndicateProgressValue = ((double)currIndex / totalCount);
                                string phone = dr["valuephone"].ToString();
                                if (isImportDIYPhone)
                                {
                                    foreach (var diyColumns in GlobalDBList.DiyPhoneColumnsList)
                                    {
                                        string diyPhone = dr[string.Format("system_{0}", diyColumns)].ToString();

                                        // An extra number is queued unless it is blank, or
                                        // duplicates were to be dropped and it is in existsList.
                                        if(!string.IsNullOrWhiteSpace(diyPhone) && (!isDeleteExists || !(existsList.Any(t => t == diyPhone))))
                                        {
                                            if (count2 > Config.MaxImportCount)
                                            {
                                                list2.Add(new List<string>(list));
                                                list = new List<string>();
                                                count2 = 1;
                                            }
                                            list.Add(string.Format("('{0}','{1}','{2}','{3}' {4})",
                                                    EscapeSqlText(diyPhone),
                                                    "0",
                                                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                    EscapeSqlText(dr["system_hmdtype"]),
                                                    Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""
                                                    ));
                                            count2++;
                                        }
                                    }
                                }
                                
                                // The main number follows the same skip rule, and currIndex moves
                                // only when it is queued.
                                if (!isDeleteExists || !(existsList.Any(t => t == phone)))
                                {
                                    if (count2 > Config.MaxImportCount)
                                    {
                                        list2.Add(new List<string>(list));
                                        list = new List<string>();
                                        count2 = 1;
                                    }
                                    list.Add(string.Format("('{0}','{1}','{2}','{3}'{4})", EscapeSqlText(phone), "0", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSqlText(dr["system_hmdtype"]), Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""));
                                    count2++;
                                    currIndex++;
                                }
                            }
                            // Adds the last partial batch. No call-list reload or auto call
                            // follows, unlike AutoDial.
                            if (list.Count > 0)
                            {
                                list2.Add(list);
                            }
                            foreach (var item in list2)
                            {
                                sql = string.Format("insert into callnumber({0}) values{1}", string.Join(",", columnList), string.Join(",", item));
                                count = Global.ProgramType == PType.Local ?
                                SQLiteCommon.ExecuteSql(sql) :
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                            return;
                        }
                        finally
                        {
                            Global.IsBusy = false;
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
        /// 联系人录入到自动外呼任务列表里面
        /// </summary>
        private void ContactsAddToNumber(bool isClean)
        {
            // Queues the checked rows of the current page into callnumber, with the same clearing,
            // duplicate prompt, extra-field option and batching as GroupAddToNumber.
            if (ContactsTable != null)
            {
                DataRow[] drs = ContactsTable.Select("ischeck = true");
                if (drs != null && drs.Count() > 0)
                {
                    int count = 0;
                    bool isImportDIYPhone = false;
                    // The extra-field question is asked before the task starts, only when extra
                    // phone fields exist.
                    if (GlobalDBList.DiyPhoneColumnsList.Count > 0)
                    {
                        isImportDIYPhone = DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifouyiqidaorukuozhandianhua"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes;
                    }

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            string sql = string.Empty;
                            int exists = 0;
                            List<string> existsList = new List<string>();                            
                            bool isDeleteExists = false;
                            // Clearing follows the same rules as the other dial-list commands.
                            if (isClean)
                            {
                                sql = "delete from callnumber";
                                if (Global.ProgramType == PType.LAN)
                                {
                                    sql = string.Format("delete from callnumber where (userid = {0})", Global.LoginUser.ID);
                                }
                                count = Global.ProgramType == PType.Local ?
                                    SQLiteCommon.ExecuteSql(sql) :
                                    Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                // The existing list is scoped to the user plus TempUserMember for
                                // non-admin users, as in AutoDial.
                                sql = "select number from callnumber";
                                if (!Global.IsAdmin)
                                {
                                    sql = string.Format("select number from callnumber where (userid = {0} {1})", Global.LoginUser.ID, string.IsNullOrWhiteSpace(TempUserMember) ? "" : " or " + TempUserMember);
                                }
                                DataTable dt = Global.ProgramType == PType.Local ?
                                        SQLiteCommon.GetDataTableBySql(sql)
                                        :
                                        Global.LanDBCommon.GetDataTable(sql);
                                if (dt != null && dt.Rows.Count > 0)
                                {                                  
                                    //判断去除重复
                                    int total = drs.Count();
                                    // Progress counts checked rows, 1-based.
                                    int index = 1;
                                    foreach (DataRow dr in drs)
                                    {
                                        Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaijiancha"), index, total);
                                        Global.IndicateProgressValue = ((double)index / total);

                                        string valuePhone = dr["valuephone"].ToString();
                                        // Extra numbers and main numbers both feed existsList and
                                        // the duplicate total.
                                        if(isImportDIYPhone)
                                        {
                                            foreach (var diyColumns in GlobalDBList.DiyPhoneColumnsList)
                                            {
                                                string diyPhone = dr[string.Format("system_{0}", diyColumns)].ToString();
                                                if (!string.IsNullOrWhiteSpace(diyPhone) && dt.Select(string.Format("number = '{0}'", EscapeSqlText(diyPhone))).Count() > 0)
                                                {
                                                    existsList.Add(diyPhone);
                                                    exists++;
                                                }
                                            }
                                        }
                                        if (dt.Select(string.Format("number = '{0}'", EscapeSqlText(valuePhone))).Count() > 0)
                                        {
                                            existsList.Add(valuePhone);
                                            exists++;
                                        }
                                        index++;
                                    }
                                }
                            }


                            // The prompt is shown only when at least one duplicate was found.
                            if (exists > 0)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (DialogWindow.ShowMessage(string.Format("{0}{1}\r\n{2}", CommonExcute.GetStringByName("tishi48"), exists, CommonExcute.GetStringByName("tishi49")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes)
                                    {
                                        isDeleteExists = true;
                                        CommonExcute.WriteLog("导入号码去除重复 Count=" + exists.ToString());
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog("导入号码不去除重复");
                                    }
                                }));
                            }

                            // Same batching as the other dial-list commands: at most
                            // Config.MaxImportCount tuples per insert.
                            int totalCount = drs.Count();
                            int currIndex = 1;
                            List<string> list = new List<string>();
                            List<List<string>> list2 = new List<List<string>>();
                            int count2 = 1;
                            List<string> columnList = new List<string> { "number", "iscall", "datetime", "hmdtype" };
                            if (Global.ProgramType == PType.LAN)
                                columnList.Add("userid");
                            foreach (var dr in drs)
                            {
                                Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), currIndex, totalCount);
                                Global.IndicateProgressValue = ((double)currIndex / totalCount);
                                string phone = dr["valuephone"].ToString();
                                // A row's extra numbers are queued before its main number.
                                if (isImportDIYPhone)
                                {
                                    foreach (var diyColumns in GlobalDBList.DiyPhoneColumnsList)
                                    {
                                        string diyPhone = dr[string.Format("system_{0}", diyColumns)].ToString();
                                        if (!string.IsNullOrWhiteSpace(diyPhone))
                                        {
                                            if (!isDeleteExists || !(existsList.Any(t => t == diyPhone)))
                                            {
                                                if (count2 > Config.MaxImportCount)
                                                {
                                                    list2.Add(new List<string>(list));
                                                    list = new List<string>();
                                                    count2 = 1;
                                                }
                                                list.Add(string.Format("('{0}','{1}','{2}','{3}' {4})",
                                                        EscapeSqlText(diyPhone),
                                                        "0",
                                                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                        EscapeSqlText(dr["system_hmdtype"]),
                                                        Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""
                                                        ));
                                                count2++;
                                            }
                                        }
                                    }
                                }

                                // The main number is skipped only when duplicates are dropped and
                                // it is listed.
                                if (!isDeleteExists || !(existsList.Any(t => t == phone)))
                                {
                                    if (count2 > Config.MaxImportCount)
                                    {
                                        list2.Add(new List<string>(list));
                                        list = new List<string>();
                                        count2 = 1;
                                    }
                                    list.Add(string.Format("('{0}','{1}','{2}','{3}' {4})", EscapeSqlText(phone), "0", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSqlText(dr["system_hmdtype"]), Global.ProgramType == PType.LAN ? string.Format(",{0}", Global.LoginUser.ID) : ""));
                                    count2++;
                                    currIndex++;
                                }
                            }
                            if (list.Count > 0)
                            {
                                list2.Add(list);
                            }
                            // One insert per batch, sent to the store for the current program
                            // type.
                            foreach (var item in list2)
                            {
                                sql = string.Format("insert into callnumber({0}) values{1}", string.Join(",", columnList), string.Join(",", item));
                                count = Global.ProgramType == PType.Local ?
                                SQLiteCommon.ExecuteSql(sql) :
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                            return;
                        }
                        finally
                        {
                            Global.IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 拨号
        /// </summary>
        private void Dial()
        {
            // Dials the selected contact through CommonExcute.ManualDial on a background task. A
            // contact with no phone in DoubleAXBVersion mode first gets its numbers from a local
            // HTTP service by poi, and they are saved back to contactsinfo. If the contact has
            // extra numbers, a picker chooses which one to dial.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihujiao");
                    // Set when the poi lookup rewrote the row, so the page is reloaded after
                    // dialing.
                    bool modifyPhone = false;
                    if (SelectedContacts != null)
                    {
                        // When the device check fails, the task returns and the finally block
                        // clears IsBusy.
                        if (!CommonExcute.CheckDeviceEnable(Global.DeviceInfo, true))
                        {
                            return;
                        }
                        List<PhoneListModel> phoneList = new List<PhoneListModel>();
                        // The display phone is tested for blank. A masked number is not blank, so
                        // it still dials through valuephone below.
                        string phone = SelectedContacts.Row[CommonExcute.GetStringByName("dianhua")].ToString();
                        if (string.IsNullOrWhiteSpace(phone))
                        {
                            if (Global.ConfigInfo.DoubleAXBVersion == true)
                            {
                                string poi = SelectedContacts.Row["poi"].ToString();
                                if (!string.IsNullOrWhiteSpace(poi))
                                {
                                    // The request body is a form-style string and the call uses a
                                    // 15000 timeout value. A result of "-1" leads to the
                                    // quhaoshibai message.
                                    string writeStr = string.Format("type=getphone&poi={0}", poi);
                                    string result = CommonExcute.PostJsonUrl("http://127.0.0.1:8888", writeStr, "application/json", "default", 15000);
                                    if (result != "-1")
                                    {
                                        // The reply is parsed into PoiModel. A null model means
                                        // the format could not be read.
                                        PoiModel model = CommonExcute.StringToObject<PoiModel>(result);
                                        if (model != null)
                                        {

                                            // code "1" means no number was found. Any other code
                                            // is treated as success, and phone must then hold
                                            // '|'-separated numbers.
                                            if (model.code != "1")
                                            {
                                                // Example: phone "A|B|C" gives main number A, 电话1 =
                                                // B, 电话2 = C and 电话3 empty. Missing parts stay
                                                // empty.
                                                string newphone = model.phone.Split('|')[0];
                                                string phone1 = string.Empty;
                                                string phone2 = string.Empty;
                                                string phone3 = string.Empty;
                                                if (model.phone.Split('|').Count() > 1)
                                                {
                                                    phone1 = model.phone.Split('|')[1];
                                                }
                                                if (model.phone.Split('|').Count() > 2)
                                                {
                                                    phone2 = model.phone.Split('|')[2];
                                                }
                                                if (model.phone.Split('|').Count() > 3)
                                                {
                                                    phone3 = model.phone.Split('|')[3];
                                                }

                                                // Other contacts that already hold the new main
                                                // number are deleted first, so only the poi row will
                                                // carry it after the update below.
                                                string deleteSql = string.Format("delete from contactsinfo where phone = '{0}'", EscapeSqlText(newphone));
                                                if (Global.ProgramType != PType.Local)
                                                {
                                                    Global.LanDBCommon.ExecuteSql(deleteSql);
                                                }
                                                else
                                                {
                                                    SQLiteCommon.ExecuteSql(deleteSql);
                                                }
                                                // Writes the numbers and puts model.address into
                                                // remark, matching the row by poi.
                                                deleteSql = string.Format("update contactsinfo set phone='{0}',电话1='{1}',电话2='{2}',电话3='{3}',remark='{4}' where poi='{5}'",
                                                    EscapeSqlText(newphone), EscapeSqlText(phone1), EscapeSqlText(phone2), EscapeSqlText(phone3), EscapeSqlText(model.address), EscapeSqlText(poi));
                                                if (Global.ProgramType != PType.Local)
                                                {
                                                    Global.LanDBCommon.ExecuteSql(deleteSql);
                                                }
                                                else
                                                {
                                                    SQLiteCommon.ExecuteSql(deleteSql);
                                                }
                                                // The in-memory row is updated too, so the dial
                                                // below and the later reload use the new number.
                                                SelectedContacts.Row[CommonExcute.GetStringByName("dianhua")] = newphone;
                                                SelectedContacts.Row["valuephone"] = newphone;
                                                modifyPhone = true;
                                            }
                                            else
                                            {
                                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("zhaobudaopoihaoma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                                }));
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                DialogWindow.ShowMessage("poi返回格式错误", CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                            }));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("quhaoshibai"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                        }));
                                        return;
                                    }
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("poiweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                    }));
                                    return;
                                }
                            }
                        }
                        // The main phone is always listed first. The picker is only used when at
                        // least one extra field has a value.
                        phoneList.Add(new PhoneListModel() { ColumnName = CommonExcute.GetStringByName("dianhua"), PhoneNumber = phone });
                        //顺便把动态添加的和DIY添加的填充进去
                        if (GlobalDBList.DiyPhoneColumnsList.Count > 0)
                        {
                            foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                            {
                                if (SelectedContacts.Row.Table.Columns.Contains(item) && !string.IsNullOrWhiteSpace(SelectedContacts.Row[item].ToString()))
                                {
                                    PhoneListModel model = new PhoneListModel();
                                    model.ColumnName = item.ToString();
                                    model.PhoneNumber = SelectedContacts.Row[item].ToString();
                                    phoneList.Add(model);
                                }
                            }
                        }
                        if (phoneList.Count > 1)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                SelectPhone form3 = new SelectPhone(phoneList);
                                form3.Owner = Application.Current.MainWindow;
                                if (form3.ShowDialog() == true)
                                {
                                    if (form3.selectPhoneNumber == CommonExcute.GetStringByName("dianhua"))
                                    {
                                        // The picker result maps back to raw values: the main
                                        // phone's display name selects valuephone, and another
                                        // field name selects its system_ copy.
                                        CommonExcute.ManualDial(Global.DeviceInfo, SelectedContacts.Row["valuephone"].ToString());
                                    }
                                    else
                                    {
                                        CommonExcute.ManualDial(Global.DeviceInfo, (SelectedContacts.Row[string.Format("system_{0}", form3.selectPhoneNumber)]?.ToString()));
                                    }
                                }
                            }));
                        }
                        else
                        {
                            // With a single number there is no picker, and valuephone is dialed
                            // directly.
                            CommonExcute.ManualDial(Global.DeviceInfo, SelectedContacts.Row["valuephone"].ToString());
                        }
                        // The reload shows the numbers the poi lookup stored.
                        if (modifyPhone)
                        {
                            Query();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                    return;
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 导入联系人
        /// </summary>
        private void Import()
        {
            // Imports contacts from an Excel sheet keyed by phone. It drops unknown columns,
            // blank-phone rows and every copy of a phone repeated within the sheet, and can save
            // those copies to a file. New phones are inserted in batches, and existing ones are
            // updated if the user agrees.
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls;*.xlsx";
                // The file is chosen on the UI thread; the import itself runs on a task.
                if (fileDialog.ShowDialog() == true)
                {
                    string sql = string.Empty;
                    Task.Factory.StartNew(() =>
                    {

                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            //只存在于excel表中的列，则将列移除
                            DataTable dt = CommonExcute.ExcelToDataTable(fileDialog.FileName);
                            // As in PoiImport, a kept group column makes each row's group come
                            // from its group name.
                            bool usergroup = false;
                            if (dt != null)
                            {
                                //列名处理，先将当前不在字典表中的列删除
                                List<DataColumn> delColumnList = new List<DataColumn>();
                                // Same column filter as PoiImport: unknown columns are collected
                                // and then removed, and the group column is kept.
                                foreach (DataColumn item in dt.Columns)
                                {
                                    if (!ContactsColumnList.Any(t => t.name == item.ColumnName) && item.ColumnName != CommonExcute.GetStringByName("fenzu"))
                                    {
                                        delColumnList.Add(item);
                                    }
                                }
                                foreach (var item in delColumnList)
                                {
                                    dt.Columns.Remove(item);
                                }


                                if (dt.Columns.Contains(CommonExcute.GetStringByName("fenzu")))
                                {
                                    usergroup = true;
                                }
                                DateTime importtime = DateTime.Now;
                                List<string> columnList = new List<string>();
                                if (dt.Rows.Count > 0)
                                {
                                    List<DataRow> removeList = new List<DataRow>();
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        // Blank-phone rows are removed; the rest have their phone
                                        // replaced with GetNumberByString's result, so the later
                                        // comparisons use that form.
                                        if (string.IsNullOrWhiteSpace(dr[CommonExcute.GetStringByName("dianhua")].ToString()))
                                        {
                                            removeList.Add(dr);
                                            continue;
                                        }
                                        dr[CommonExcute.GetStringByName("dianhua")] = CommonExcute.GetNumberByString(dr[CommonExcute.GetStringByName("dianhua")].ToString());
                                    }
                                    foreach (var removeItem in removeList)
                                    {
                                        dt.Rows.Remove(removeItem);
                                    }
                                    removeList = new List<DataRow>();
                                    //移除重复的
                                    var mulitList = dt.Select().GroupBy(t => t[CommonExcute.GetStringByName("dianhua")].ToString());
                                    //重复的
                                    if (mulitList.Count() != dt.Rows.Count)
                                    {
                                        // If grouping by phone gives fewer groups than rows, some
                                        // phone repeats. Every row of a repeated phone is removed,
                                        // not all but one: numbers 1, 1, 2 give groups {1: 2 rows,
                                        // 2: 1 row}, so both rows with 1 go and only 2 is
                                        // imported.
                                        string multiNumber = string.Empty;
                                        //遍历分组后的
                                        foreach (var item in mulitList)
                                        {
                                            if (item.Count() > 1)
                                            {
                                                multiNumber += item.FirstOrDefault()[CommonExcute.GetStringByName("dianhua")].ToString() + ",";
                                                //移除重复，加入移除列表中，以便导出重复数据
                                                foreach (var delItem in item)
                                                {
                                                    removeList.Add(delItem);
                                                }
                                            }
                                        }
                                        multiNumber = multiNumber.TrimEnd(',');
                                        // The repeated numbers are listed in a message box on the
                                        // UI thread before the rows are removed.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(CommonExcute.GetStringByName("tishi13") + " " + multiNumber);
                                        }));

                                    }
                                    if (removeList.Count > 0)
                                    {
                                        // The export table is built while the rows still belong to
                                        // dt, before they are removed.
                                        DataTable removeTable = CommonExcute.ListDataRowToDataTable(removeList);
                                        foreach (var removeItem in removeList)
                                        {
                                            dt.Rows.Remove(removeItem);
                                        }

                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            SaveFileDialog fileDialog2 = new SaveFileDialog();
                                            fileDialog2.Title = CommonExcute.GetStringByName("chongfushuju");
                                            fileDialog2.FileName = CommonExcute.GetStringByName("chongfushuju");

                                            fileDialog2.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls";
                                            fileDialog2.DefaultExt = "xls";
                                            // Saving the repeated rows is optional; they are left
                                            // out of the import either way.
                                            if (fileDialog2.ShowDialog() == true)
                                            {
                                                CommonExcute.DataTableToExcel(removeTable, fileDialog2.FileName);
                                            }
                                        }));
                                    }

                                    //得到所有列名
                                    foreach (DataColumn dc in dt.Columns)
                                    {
                                        columnList.Add(dc.ColumnName);
                                    }
                                    // The import-time column is left out; importdatetime is
                                    // written with the current time for new rows and left
                                    // unchanged by updates.
                                    columnList.Remove(CommonExcute.GetStringByName("daorushijian"));

                                    //判断重复的是否已经存在数据库中
                                    bool existsData = false;
                                    List<string> phoneList = new List<string>();
                                    string selectPhoneSQL = "select phone from contactsinfo";
                                    // All stored phones are loaded once, and each sheet row is
                                    // checked against them with a linear Any.
                                    DataTable dtphone = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(selectPhoneSQL) : Global.LanDBCommon.GetDataTable(selectPhoneSQL);
                                    if (dtphone != null && dtphone.Rows.Count > 0)
                                    {
                                        foreach (DataRow dtphoneRow in dtphone.Rows)
                                        {
                                            phoneList.Add(dtphoneRow[0].ToString());
                                        }
                                    }
                                    // The loop stops at the first sheet phone already stored,
                                    // since one is enough to ask whether existing contacts should
                                    // be updated.
                                    foreach (DataRow item in dt.Rows)
                                    {
                                        if (string.IsNullOrWhiteSpace(item[CommonExcute.GetStringByName("dianhua")]?.ToString()))
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                DialogWindow.ShowMessage(string.Format("{0} {1}", CommonExcute.GetStringByName("tishi8"), (dt.Rows.IndexOf(item) + 1)), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                            }));
                                            return;
                                        }
                                        if (phoneList.Any(t => t == item[CommonExcute.GetStringByName("dianhua")].ToString()))
                                        {
                                            existsData = true;
                                            break;
                                        }
                                    }
                                    bool isUpdateOld = false;
                                    // Yes makes existing phones be updated from the sheet; No
                                    // leaves them untouched.
                                    if (existsData)
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            isUpdateOld = DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi12"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes;
                                        }));
                                    }

                                    List<List<string>> list = new List<List<string>>();
                                    List<string> subList = new List<string>();
                                    string column = string.Empty;
                                    int subCount = 1;
                                    foreach (DataRow item in dt.Rows)
                                    {
                                        Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaidaoru"), dt.Rows.IndexOf(item), dt.Rows.Count);
                                        Global.IndicateProgressValue = (((double)dt.Rows.IndexOf(item)) / dt.Rows.Count);
                                        // Phones not yet stored are inserted using the same column
                                        // mapping, LAN user fields and group rules as PoiImport.
                                        // Stored phones go to the update branch.
                                        if (!phoneList.Any(t => t == item[CommonExcute.GetStringByName("dianhua")].ToString()))
                                        {
                                            string columnName = string.Empty;
                                            string vauleSQL = string.Empty;
                                            foreach (var item2 in columnList)
                                            {
                                                if (item2 == CommonExcute.GetStringByName("fenzu"))
                                                    continue;
                                                if (item2 == CommonExcute.GetStringByName("xinming"))
                                                {
                                                    columnName += "name,";
                                                }
                                                else if (item2 == CommonExcute.GetStringByName("dianhua"))
                                                {
                                                    columnName += "phone,";
                                                }
                                                else if (item2 == CommonExcute.GetStringByName("lianxirenbeizhu"))
                                                {
                                                    columnName += "remark,";
                                                }
                                                else if (item2 == CommonExcute.GetStringByName("daorushijian"))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    columnName += item2 + ",";
                                                }
                                                // Values are quoted with embedded quotes doubled; an
                                                // empty cell holds DBNull and becomes ''.
                                                vauleSQL += "'" + item[item2]?.ToString().Replace("'", "''") + "',";
                                            }
                                            if (Global.ProgramType == PType.LAN)
                                            {
                                                columnName += "userid,";
                                                columnName += "smartphoneisowncreate,";
                                                vauleSQL += Global.LoginUser.ID.ToString() + ",";
                                                vauleSQL += "1,";
                                            }
                                            // New rows get the current time as importdatetime.
                                            columnName += "importdatetime,";
                                            vauleSQL += "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";

                                            columnName = columnName.TrimEnd(',');
                                            vauleSQL = vauleSQL.TrimEnd(',');
                                            if (string.IsNullOrWhiteSpace(column))
                                            {
                                                column = string.Format("(groupid,{0})", columnName);
                                            }

                                            if (subCount > Config.MaxImportCount)
                                            {
                                                list.Add(new List<string>(subList));
                                                subList = new List<string>();
                                                subCount = 1;
                                            }

                                            // Group rules: a blank or unknown group name gives 0,
                                            // a known name gives its id, and without a group
                                            // column the selected group's id, or 0, is used.
                                            string groupidStr = "0";
                                            if (usergroup)
                                            {
                                                if (string.IsNullOrWhiteSpace(item[CommonExcute.GetStringByName("fenzu")].ToString()))
                                                {
                                                    groupidStr = "0";
                                                }
                                                else
                                                {
                                                    ContactsGroup cg = ContactsGroupList.FirstOrDefault(t => t.name == item[CommonExcute.GetStringByName("fenzu")].ToString());
                                                    if (cg == null)
                                                    {
                                                        groupidStr = "0";
                                                    }
                                                    else
                                                    {
                                                        groupidStr = cg.id.ToString();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                groupidStr = SelectedContacsGroup == null ? "0" : SelectedContacsGroup.id.ToString();
                                            }

                                            subList.Add(string.Format("({0},{1})", groupidStr, vauleSQL));
                                            subCount++;
                                        }
                                        else
                                        {
                                            // Each existing phone is updated with its own
                                            // statement, outside the insert batches.
                                            if (isUpdateOld)
                                            {
                                                string column2 = string.Empty;
                                                //得到所有列名
                                                foreach (var item2 in columnList)
                                                {
                                                    // The group column is skipped here because groupid
                                                    // is set separately. The import-time column is
                                                    // already absent from columnList.
                                                    if (item2 == CommonExcute.GetStringByName("fenzu"))
                                                        continue;
                                                    if (item2 == CommonExcute.GetStringByName("xinming"))
                                                    {
                                                        column2 += string.Format("{0} = '{1}',", "name", item[item2].ToString().Replace("'", "''"));
                                                    }
                                                    else if (item2 == CommonExcute.GetStringByName("dianhua"))
                                                    {
                                                        column2 += string.Format("{0} = '{1}',", "phone", item[item2].ToString().Replace("'", "''"));
                                                    }
                                                    else if (item2 == CommonExcute.GetStringByName("lianxirenbeizhu"))
                                                    {
                                                        column2 += string.Format("{0} = '{1}',", "remark", item[item2].ToString().Replace("'", "''"));
                                                    }
                                                    else
                                                    {
                                                        column2 += string.Format("{0} = '{1}',", item2, item[item2].ToString().Replace("'", "''"));
                                                    }
                                                }

                                                string groupidStr = "0";
                                                if (usergroup)
                                                {
                                                    if (string.IsNullOrWhiteSpace(item[CommonExcute.GetStringByName("fenzu")].ToString()))
                                                    {
                                                        groupidStr = "0";
                                                    }
                                                    else
                                                    {
                                                        ContactsGroup cg = ContactsGroupList.FirstOrDefault(t => t.name == item[CommonExcute.GetStringByName("fenzu")].ToString());
                                                        if (cg == null)
                                                        {
                                                            groupidStr = "0";
                                                        }
                                                        else
                                                        {
                                                            groupidStr = cg.id.ToString();
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    groupidStr = SelectedContacsGroup == null ? "0" : SelectedContacsGroup.id.ToString();
                                                }


                                                column2 = column2.TrimEnd(',');
                                                // Example: "update contactsinfo set groupid = 3,name
                                                // = 'Li',phone = '138…' where phone='138…'".
                                                sql = string.Format("update contactsinfo set groupid = {0},{1} where phone='{2}'", groupidStr, column2, EscapeSqlText(item[CommonExcute.GetStringByName("dianhua")]));
                                                if (Global.ProgramType != PType.Local)
                                                {
                                                    Global.LanDBCommon.ExecuteSql(sql);
                                                }
                                                else
                                                {
                                                    SQLiteCommon.ExecuteSql(sql);
                                                }
                                            }
                                        }
                                    }
                                    if (subList.Count > 0)
                                    {
                                        list.Add(new List<string>(subList));
                                    }
                                    foreach (var item in list)
                                    {
                                        // Inserts stop at the first batch that reports zero
                                        // affected rows; updates made above are already done.
                                        sql = string.Format("insert into contactsinfo{0} values{1}", column, string.Join(",", item));
                                        int result = Global.ProgramType == PType.Local ?
                                            SQLiteCommon.ExecuteSql(sql) :
                                            Global.LanDBCommon.ExecuteSql(sql);
                                        if (result == 0)
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                            }));
                                            return;
                                        }
                                    }
                                    CommonExcute.ShowUseTime(DateTime.Now - importtime);
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                            CommonExcute.WriteException(ex);
                            return;
                        }
                        finally
                        {
                            Global.IsBusy = false;
                            // Search recounts and reloads page 1 after any outcome.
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
        /// 导出联系人
        /// </summary>
        private void Export()
        {
            // Exports the checked rows to an .xls file chosen by the user. Helper columns and the
            // id, groupid, userid and creation flag columns are dropped first, so the file holds
            // the display columns as shown.
            if (ContactsTable != null)

            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");
                        // Only checked rows of the current page are exported.
                        DataRow[] drs = ContactsTable.Select("ischeck = true");
                        if (drs != null && drs.Count() > 0)
                        {
                            //联系人电话
                            string whereStr = string.Empty;
                            foreach (DataRow item in drs)
                            {
                                whereStr += "'" + EscapeSqlText(item[CommonExcute.GetStringByName("dianhua")]) + "',";
                            }
                            whereStr = whereStr.TrimEnd(',');
                            string sql = string.Format("select a.phone,b.name from contactsinfo a join contactsgroup b on a.groupid = b.id where a.phone in({0})", whereStr);
                            DataTable dtGroupName = Global.ProgramType == PType.Local
                                ? SQLiteCommon.GetDataTableBySql(sql)
                                : Global.LanDBCommon.GetDataTable(sql);

                            foreach (DataRow item in dtGroupName.Rows)
                            {
                                if (item["name"].ToString().ToLower() == "all")
                                {
                                    item["name"] = CommonExcute.GetStringByName("suoyou");
                                }
                                else if (item["name"].ToString().ToLower() == "dialconnected")
                                {
                                    item["name"] = CommonExcute.GetStringByName("yibodazidong");
                                }
                                else if (item["name"].ToString().ToLower() == "dialunconnected")
                                {
                                    item["name"] = CommonExcute.GetStringByName("weibodazidong");
                                }
                            }

                            // CopyToDataTable copies the checked rows with the page's schema,
                            // including display names and masked numbers.
                            DataTable dt = drs.CopyToDataTable();
                            List<string> removeList = new List<string>
                            {
                                "id",
                                "groupid",
                                "userid",
                                "smartphoneisowncreate",
                                "valuephone",
                                "ischeck",
                            };
                            // Any column whose lowercased name contains "system_", such as
                            // system_hmdtype or the system_ copies of extra fields, is added to
                            // the removal list.
                            foreach (var item in dt.Columns)
                            {
                                if (item.ToString().ToLower().Contains("system_"))
                                {
                                    removeList.Add(item.ToString());
                                }
                            }
                            // Each name is checked before removal, because local-mode pages lack
                            // some columns, such as userid.
                            foreach (var item in removeList)
                            {
                                if (dt.Columns.Contains(item))
                                {
                                    dt.Columns.Remove(item);
                                }
                            }
                            SaveFileDialog fileDialog = null;
                            bool? isShowDialog = false;
                            // The save dialog is opened on the UI thread from the task, and its
                            // result is read after Invoke returns.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                fileDialog = new SaveFileDialog();
                                fileDialog.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls";
                                fileDialog.DefaultExt = "xls";
                                isShowDialog = fileDialog.ShowDialog();
                            }));
                            if (isShowDialog == true)
                            {
                                // The busy message changes to the export text while
                                // DataTableToExcel writes the file.
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");
                                CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                }));
                                Global.IsBusy = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                        return;
                    }
                    finally
                    {
                        Global.IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectedAll()
        {
            try
            {
                if (ContactsTable != null)
                {
                    // Only rows of the loaded page are ticked; other pages are reloaded with
                    // ischeck false.
                    foreach (DataRow item in ContactsTable.Rows)
                    {
                        item["ischeck"] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 全不选
        /// </summary>
        private void SelectedUnAll()
        {
            try
            {
                if (ContactsTable != null)
                {
                    foreach (DataRow item in ContactsTable.Rows)
                    {
                        item["ischeck"] = false;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 删除选中
        /// </summary>
        private void DeleteSelected()
        {
            // Deletes the checked rows by id after a confirmation dialog. The dialog's
            // isDeleteContacts flag can also delete calllog rows for their raw numbers.
            try
            {
                if (ContactsTable != null)
                {
                    var drs = ContactsTable.Select("ischeck = true");

                    if (drs != null && drs.Count() > 0)
                    {
                        DeleteContactsTip form = new DeleteContactsTip();
                        // The dialog is modal with no owner set. Its flag is read after it closes,
                        // and the delete runs only when ShowDialog returns true.
                        bool? isShowDialog = form.ShowDialog();
                        bool isDeleteCalllog = form.isDeleteContacts;

                        if (isShowDialog == true)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    var startTime = DateTime.Now;
                                    Global.IsBusy = true;
                                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchu");
                                    int total = drs.Count();
                                    int index = 1;
                                    // ids and raw numbers are gathered together. The ids are
                                    // quoted as text literals in the IN list.
                                    List<string> deleteIdList = new List<string>();
                                    List<string> deletePhoneList = new List<string>();
                                    foreach (var item in drs)
                                    {
                                        Global.BusyIndicateMsg = string.Format("{0} ({1}/{2})", CommonExcute.GetStringByName("zhengzaishanchu"), index, total);
                                        Global.IndicateProgressValue = ((double)index / total);
                                        deleteIdList.Add("'" + EscapeSqlText(item["id"]) + "'");
                                        deletePhoneList.Add("'" + EscapeSqlText(item["valuephone"]) + "'");
                                        index++;
                                    }
                                    if (deleteIdList.Count == 0)
                                    {
                                        deleteIdList.Add("-1");
                                    }
                                    if (deletePhoneList.Count == 0)
                                    {
                                        deletePhoneList.Add("-1");
                                    }

                                    // Example: "delete from contactsinfo where id in ('12','15')".
                                    // Only the checked records are removed, unlike DeleteContacts,
                                    // which matches by phone.
                                    string delSql = string.Format("delete from contactsinfo where id in ({0})", string.Join(",", deleteIdList));
                                    if (Global.ProgramType != PType.Local)
                                    {
                                        Global.LanDBCommon.ExecuteSql(delSql);
                                    }
                                    else
                                    {
                                        SQLiteCommon.ExecuteSql(delSql);
                                    }
                                    CommonExcute.ShowUseTime(DateTime.Now - startTime);

                                    // With the flag set, calllog rows whose number is one of the
                                    // raw phones are deleted too.
                                    if (isDeleteCalllog)
                                    {
                                        delSql = string.Format("delete from calllog where number in ({0})", string.Join(",", deletePhoneList));
                                        if (Global.ProgramType != PType.Local)
                                        {
                                            Global.LanDBCommon.ExecuteSql(delSql);
                                        }
                                        else
                                        {
                                            SQLiteCommon.ExecuteSql(delSql);
                                        }
                                        CommonExcute.WriteSqlLog(delSql);
                                    }
                                    CommonExcute.WriteSqlLog(delSql);
                                }
                                catch (Exception ex)
                                {
                                    CommonExcute.WriteException(ex);
                                    return;
                                }
                                finally
                                {
                                    Global.IsBusy = false;
                                    // Search recounts and reloads after deleting, even if the
                                    // delete failed.
                                    Search();
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 初始化联系人分组
        /// </summary>
        public void Init()
        {
            // Reloads groups from contactsgroup into a new collection. "all" is shown with the
            // suoyou text, groups -1 and -2 get fixed names, and LAN mode adds a pool entry with
            // id -3. The "all" entry is moved to the front and then selected.
            try
            {
                // The collection is replaced on the UI thread. The property setter runs later,
                // after the list is filled, so bindings see the new list only once.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    contactsGroupList = new ObservableCollection<ContactsGroup>();
                }));
                string sql = "select * from contactsgroup";

                DataTable dt = Global.ProgramType == PType.Local ?
                    SQLiteCommon.GetDataTableBySql(sql) :
                    Global.LanDBCommon.GetDataTable(sql);
                foreach (DataRow item in dt.Rows)
                {
                    ContactsGroup model = new ContactsGroup();
                    model.id = Convert.ToInt32(item["id"]);
                    // isedit is false for "all" and for any negative id, so these built-in groups
                    // are not editable.
                    model.name = item["name"].ToString() == "all" ? CommonExcute.GetStringByName("suoyou") : item["name"].ToString();
                    model.isedit = (item["name"].ToString() == "all" || model.id < 0 ? 0 : 1) == 1;
                    contactsGroupList.Add(model);
                }
                foreach (var item in contactsGroupList)
                {
                    if (item.id == -1)
                    {
                        item.name = CommonExcute.GetStringByName("weibodazidong");

                    }
                    else if (item.id == -2)
                    {
                        item.name = CommonExcute.GetStringByName("yibodazidong");
                    }
                }
                //公海池
                if (Global.ProgramType == PType.LAN)
                {
                    ContactsGroup group4 = new ContactsGroup();
                    group4.id = -3;
                    group4.name = CommonExcute.GetStringByName("gonghaichi");
                    contactsGroupList.Add(group4);
                }
                // The "all" entry is moved to index 0, so it is the group selected below.
                ContactsGroup group = contactsGroupList.FirstOrDefault(t => t.name == CommonExcute.GetStringByName("suoyou"));
                if (group != null)
                {
                    contactsGroupList.Remove(group);
                    contactsGroupList.Insert(0, group);
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Assigning the property to itself raises PropertyChanged for the collection
                    // that the field already holds.
                    ContactsGroupList = ContactsGroupList;
                    // Selecting index 0 triggers Search only if a group was already selected with
                    // a different id, as the setter requires.
                    SelectedContacsGroup = ContactsGroupList[0];
                }));
                // With isAutoSet set, AutoGroup only takes the saved value; it neither saves
                // config nor inserts the automatic groups.
                isAutoSet = true;
                AutoGroup = Global.ConfigInfo.IsAutoGroup == true;
                isAutoSet = false;

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 初始化联系人字段列表
        /// </summary>
        private void InitContactsColumn()
        {
            // Loads the editable field list from contactscolumn, leaving out dialtime, dialstate
            // and talkstate. Database names become display names, hmdtype is left out, and the
            // import-time field goes at index 3. The list is rebuilt on the UI thread, and the
            // previous selection is restored by id.
            string sql = "select * from contactscolumn where name<> 'dialtime' and name <> 'dialstate' and name <> 'talkstate'";
            DataTable dt = Global.ProgramType == PType.Local ?
                SQLiteCommon.GetDataTableBySql(sql) :
                Global.LanDBCommon.GetDataTable(sql);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ContactsColumnList = new ObservableCollection<ContactsColumn>();
                // The id -1 entry always comes first; it stands for searching every field and is
                // skipped by the all-fields OR in Search.
                ContactsColumnList.Add(new ContactsColumn() { id = -1, name = CommonExcute.GetStringByName("quanbu"), isedit = false });
            }));

            // Renaming happens in the DataRow first, so the hmdtype test and the import-time test
            // below compare names after renaming.
            foreach (DataRow item in dt.Rows)
            {
                if (item["name"].ToString() == "name")
                {
                    item["name"] = CommonExcute.GetStringByName("xinming");
                }
                else if (item["name"].ToString() == "phone")
                {
                    item["name"] = CommonExcute.GetStringByName("dianhua");
                }
                else if (item["name"].ToString() == "remark")
                {
                    item["name"] = CommonExcute.GetStringByName("lianxirenbeizhu");
                }
                else if (item["name"].ToString() == "importdatetime")
                {
                    item["name"] = CommonExcute.GetStringByName("daorushijian");
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ContactsColumn model = new ContactsColumn();
                    model.id = Convert.ToInt32(item["id"]);
                    model.name = item["name"].ToString();
                    try
                    {
                        // isedit may arrive as "True" or "False" text, or as "1" or "0"; a parse
                        // failure falls back to comparing with "1".
                        model.isedit = Convert.ToBoolean(item["isedit"].ToString());
                    }
                    catch (Exception)
                    {
                        model.isedit = item["isedit"].ToString() == "1" ? true : false;
                    }
                    if (item["name"].ToString() != "hmdtype")
                    {
                        if (item["name"].ToString() == CommonExcute.GetStringByName("daorushijian"))
                        {
                            // Insert(3) needs at least three entries already in the list; with
                            // fewer it throws ArgumentOutOfRangeException.
                            ContactsColumnList.Insert(3, model);
                        }
                        else
                        {
                            ContactsColumnList.Add(model);
                        }
                    }
                }));
            }
            RaisePropertyChanged("ContactsColumnList");
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // On first load, selectedID is still -2, so the id -1 entry is chosen. Later
                // reloads reselect the field with the remembered id, or set null if it is gone,
                // and the setter keeps the old id when given null.
                if (selectedID == -2)
                {
                    SelectedContactsColumn = ContactsColumnList[0];
                }
                else
                {
                    SelectedContactsColumn = ContactsColumnList.FirstOrDefault(t => t.id == selectedID);
                }
            }));
        }

        /// <summary>
        /// 添加联系人分组
        /// </summary>
        private void Add()
        {
            try
            {
                GlobalEdit form = new GlobalEdit();
                form.Owner = Application.Current.MainWindow;
                if (form.ShowDialog() == true)
                {
                    string sql = string.Empty;
                    string content = form.content;
                    // form.content may be null; quotes are doubled before it goes into both
                    // statements.
                    string safeContent = (content ?? string.Empty).Replace("'", "''");
                    sql = string.Format("select * from contactsgroup where name='{0}' ", safeContent);
                    // The lookup matches on the exact name; any existing row blocks the insert and
                    // shows the warning.
                    if (Global.ProgramType != PType.Local ? Global.LanDBCommon.GetDataTable(sql).Rows.Count == 0 : SQLiteCommon.GetDataTableBySql(sql).Rows.Count == 0)
                    {
                        sql = string.Format("insert into contactsgroup(name) values('{0}')", safeContent);
                        if (Global.ProgramType != PType.Local ? Global.LanDBCommon.ExecuteSql(sql) > 0 : SQLiteCommon.ExecuteSql(sql) > 0)
                        {
                            // Init reloads the groups only when the insert affected a row.
                            Init();
                        }
                    }
                    else
                    {
                        DialogWindow.ShowMessage(string.Format("{0} [{1}] {2}", CommonExcute.GetStringByName("fenzu"), content, CommonExcute.GetStringByName("yicunzai")), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 编辑联系人分组
        /// </summary>
        private void Edit()
        {
            try
            {
                // The "all" group, matched by its displayed text, cannot be renamed.
                if (selectedContacsGroup.name == CommonExcute.GetStringByName("suoyou"))
                {
                    return;
                }
                GlobalEdit form = new GlobalEdit(SelectedContacsGroup.name);
                form.Owner = Application.Current.MainWindow;
                if (form.ShowDialog() == true)
                {
                    string sql = string.Empty;
                    string content = form.content;
                    string safeContent = (content ?? string.Empty).Replace("'", "''");

                    // The name check leaves out the group being renamed, so saving an unchanged
                    // name is allowed.
                    sql = string.Format("select * from contactsgroup where name='{0}' and id <> {1}", safeContent, SelectedContacsGroup.id);
                    if (Global.ProgramType != PType.Local ? Global.LanDBCommon.GetDataTable(sql).Rows.Count == 0 : SQLiteCommon.GetDataTableBySql(sql).Rows.Count == 0)
                    {
                        sql = string.Format("update contactsgroup set name = '{0}' where id = {1}", safeContent, SelectedContacsGroup.id);
                        if (Global.ProgramType != PType.Local ? Global.LanDBCommon.ExecuteSql(sql) > 0 : SQLiteCommon.ExecuteSql(sql) > 0)
                        {
                            Init();
                        }
                    }
                    else
                    {
                        DialogWindow.ShowMessage(string.Format("{0} [{1}] {2}", CommonExcute.GetStringByName("fenzu"), content, CommonExcute.GetStringByName("yicunzai")), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 删除联系人分组
        /// </summary>
        private void Delete()
        {
            try
            {
                // The "all" group cannot be deleted. Contacts of a deleted group keep its id, and
                // QueryExcute then shows them under group 1's name.
                if (selectedContacsGroup.name == CommonExcute.GetStringByName("suoyou"))
                {
                    return;
                }
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifoushanchu") + CommonExcute.GetStringByName("fenzu") + "[" + selectedContacsGroup.name + "]", CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Information) == MessageBoxResult.Yes)
                {
                    string sql = string.Format("delete from contactsgroup where id = {0} ", SelectedContacsGroup.id);
                    if (Global.ProgramType != PType.Local ? Global.LanDBCommon.ExecuteSql(sql) > 0 : SQLiteCommon.ExecuteSql(sql) > 0)
                    {
                        Init();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 联系人字段设置
        /// </summary>
        private void ColumnsSet()
        {
            try
            {
                ContactsColumnEdit form = new ContactsColumnEdit();
                form.Owner = Application.Current.MainWindow;
                form.ShowDialog();
                // Runs after the dialog closes whatever its result, reloading the field list and
                // then the current page.
                InitContactsColumn();
                Query();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        private void AddContacts()
        {
            ContactsEdit form = new ContactsEdit(EditType.Add, 0);
            form.Owner = Application.Current.MainWindow;
            // Search reloads from page 1 when the new contact was saved.
            if (form.ShowDialog() == true)
            {
                Search();
            }
        }



        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            // null becomes an empty string, and DBNull's ToString is also empty; each single quote
            // is doubled, so O'Neil becomes O''Neil.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 按poi取号返回的数据
        /// </summary>
        public class PoiModel
        {
            /// <summary>
            /// Filled from the poi lookup reply in Dial: code "1" means no number, phone holds
            /// '|'-separated numbers, and address is written into remark.
            /// </summary>
            public string code { get; set; }
            public string phone { get; set; }
            public string address { get; set; }
        }

        /// <summary>
        /// 按照最近联系时间进行排序
        /// </summary>       
        public bool IsOrderDialTime
        {
            // Read by QueryExcute to sort by dialtime instead of id; changing it does not reload
            // by itself.
            get
            {
                return isOrderDialTime;
            }
            set
            {
                isOrderDialTime = value;
                RaisePropertyChanged("IsOrderDialTime");
            }
        }
        private bool isOrderDialTime = false;

        /// <summary>
        /// 降序
        /// </summary>
        public bool IsOrderDesc
        {
            // Adds desc to the sort; like the sort column, it takes effect on the next query.
            get
            {
                return isOrderDesc;
            }
            set
            {
                isOrderDesc = value;
                RaisePropertyChanged("IsOrderDesc");
            }
        }
        private bool isOrderDesc = false;


        private bool autoGroup = false;
        /// <summary>
        /// 自动分组
        /// </summary>       
        public bool AutoGroup
        {
            // A user change saves the value to config. Turning it on also makes sure contactsgroup
            // holds rows with ids -1 and -2, inserting any that are missing with fixed raw names.
            // Failures are swallowed, and Init reloads the groups when an insert was attempted.
            get
            {
                return autoGroup;
            }
            set
            {
                autoGroup = value;
                // Skipped while Init loads the value, so reading config does not write it straight
                // back.
                if (!isAutoSet)
                {
                    Global.ConfigInfo.IsAutoGroup = value;
                    Config.UpdateConfigSet(Global.ConfigInfo);
                }
                if (value && !isAutoSet)
                {
                    if (ContactsGroupList != null)
                    {
                        bool isRefresh = false;
                        try
                        {
                            string sql = string.Empty;
                            // The check uses the loaded ContactsGroupList, so it is only as
                            // current as the last Init.
                            if (!ContactsGroupList.Any(t => t.id == -1))
                            {
                                isRefresh=true;
                                sql = "insert into contactsgroup(id,name) values(-1,'dialunconnected')";
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                            if (!ContactsGroupList.Any(t => t.id == -2))
                            {
                                isRefresh = true;
                                sql = "insert into contactsgroup(id,name) values(-2,'dialconnected')";
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Init runs in finally, so it reloads even if one of the inserts
                            // threw.
                            if(isRefresh)
                            {
                                Init();
                            }
                        }
                    }
                }
                RaisePropertyChanged("AutoGroup");
            }
        }


        /// <summary>
        /// Turned off by the SelectedContacsGroup setter when the pool group (-3) is selected, and
        /// on for any other group.
        /// </summary>
        private bool isDialEnable = false;

        /// <summary>
        /// 是否可以发起呼叫
        /// </summary>
        public bool IsDialEnable
        {
            get
            {
                return isDialEnable;
            }
            set
            {
                isDialEnable = value;
                RaisePropertyChanged("IsDialEnable");
            }
        }

        private bool hmdAll = true;
        /// <summary>
        /// 黑名单全选
        /// </summary>
        public bool HmdAll
        {
            get
            {
                return hmdAll;
            }
            set
            {
                hmdAll = value;
                RaisePropertyChanged("HmdAll");
            }
        }

        /// <summary>
        /// Search adds a.hmdtype = '0' when this is set, unless HmdUnCheck is also set.
        /// </summary>
        private bool hmdType0;
        /// <summary>
        /// 黑名单 正常
        /// </summary>
        public bool HmdType0
        {
            get
            {
                return hmdType0;
            }
            set
            {
                hmdType0 = value;
                RaisePropertyChanged("HmdType0");
            }
        }

        /// <summary>
        /// Search adds hmdtype '1' or '-1' when this is set and neither HmdUnCheck nor HmdType0 is
        /// set.
        /// </summary>
        private bool hmdType1;
        /// <summary>
        /// 黑名单 风险
        /// </summary>
        public bool HmdType1
        {
            get
            {
                return hmdType1;
            }
            set
            {
                hmdType1 = value;
                RaisePropertyChanged("HmdType1");
            }
        }
        /// <summary>
        /// Has priority over the other check-state filters; it matches a null or empty hmdtype.
        /// </summary>
        private bool hmdUnCheck;
        /// <summary>
        /// 黑名单 未检测
        /// </summary>
        public bool HmdUnCheck
        {
            get
            {
                return hmdUnCheck;
            }
            set
            {
                hmdUnCheck = value;
                RaisePropertyChanged("HmdUnCheck");
            }
        }        

        /// <summary>
        /// Computed from Global.IsFP on each read; it raises no change notification.
        /// </summary>
        public Visibility IsFP
        {
            get
            {
                return Global.IsFP ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only when DoubleAXBVersion is on, the same flag that enables the poi paths in
        /// Dial and the public-pool commands.
        /// </summary>
        public Visibility IsPoi
        {
            get
            {
                return Global.ConfigInfo.DoubleAXBVersion == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Visible only in local mode; both LAN and any other program type collapse it.
        /// </summary>
        public Visibility IsLocalHost
        {
            get
            {
                return Global.ProgramType != PType.Local ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Always lets the user navigate away; no state is saved here.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            // The first navigation loads groups and fields before Search, because Search reads the
            // selected group and field those loads set.
            if (!isInit)
            {
                isInit = true;
                Init();
                InitContactsColumn();
                Search();
            }
        }
    }
}
