namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Win32;
    using SmartPhoneBoxApp.Common;
    using SmartPhoneBoxApp.View.LanView;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using WpfUIKit.Controls;

    /// <summary>
    /// 数据导入
    /// </summary>
    public class DataImportViewModel : ViewModelBase
    {
        public DataImportViewModel()
        {
            CommandCreateContactsTemplate = new RelayCommand(()=> { CreateContactsTemplate(); });
            CommandContactsImport = new RelayCommand(()=> { ContactsImport(); });

            CommandCreateCallNumberTemplate = new RelayCommand(()=> { CreateCallNumberTemplate(); });
            CommandCallNumberImport = new RelayCommand(()=> { CallNumberImport(); });

        }

        /// <summary>
        /// 生成通讯录导入模板
        /// </summary>
        public System.Windows.Input.ICommand CommandCreateContactsTemplate { get; set; }

        /// <summary>
        /// 通讯录导入
        /// </summary>
        public System.Windows.Input.ICommand CommandContactsImport { get; set; }

        /// <summary>
        /// 生成呼叫列表导入模板
        /// </summary>
        public System.Windows.Input.ICommand CommandCreateCallNumberTemplate { get; set; }

        /// <summary>
        /// 呼叫列表导入
        /// </summary>
        public System.Windows.Input.ICommand CommandCallNumberImport { get; set; }

        /// <summary>
        /// 生成呼叫列表导入模板
        /// </summary>
        private void CreateCallNumberTemplate()
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "excel file|*.xls";
                dialog.Title = CommonExcute.GetStringByName("zidonghujiaohaomamuban");
                dialog.FileName = CommonExcute.GetStringByName("zidonghujiaohaomamuban");
                if (dialog.ShowDialog() == true)
                {
                    string filePath = dialog.FileName;

                    // The only template column is the localized phone header. The import requires
                    // exactly this header and otherwise reports that the column is missing.
                    DataTable dt = new DataTable()
                    {
                        Columns = { { CommonExcute.GetStringByName("dianhua"), typeof(string) } }
                    };

                    CommonExcute.DataTableToExcel(dt, filePath);

                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Default);
                }
            }
            catch(Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 呼叫列表导入
        /// </summary>
        private void CallNumberImport()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "excel file|*.xls;*.xlsx";
                if(openFileDialog.ShowDialog() == true)
                {
                    // The read and the inserts run on a worker thread. Every window or message box
                    // is opened through the dispatcher, because WPF windows must be created on the
                    // UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");
                            DataTable dt = CommonExcute.ExcelToDataTable(openFileDialog.FileName);
                            // An empty sheet or a failed read ends the import silently.
                            if(dt != null && dt.Rows.Count > 0)
                            {
                                if (dt.Columns.Contains(CommonExcute.GetStringByName("dianhua")))
                                {
                                    List<string> phoneList = new List<string>();
                                    foreach(DataRow item in dt.Rows)
                                    {
                                        // Blank and whitespace-only phone cells are skipped.
                                        // Repeated numbers are kept.
                                        if(!string.IsNullOrWhiteSpace(item[CommonExcute.GetStringByName("dianhua")].ToString()))
                                        {
                                            phoneList.Add(item[CommonExcute.GetStringByName("dianhua")].ToString());
                                        }
                                    }

                                    if(phoneList.Count > 0)
                                    {
                                        List<List<string>> commandTextList = new List<List<string>>();

                                        List<string> valueString = new List<string>();
                                        string fieldString = string.Empty;

                                        // Both counters start at 1: rowCount counts the rows in
                                        // the current batch, and importCount drives the "n/total"
                                        // progress text.
                                        int rowCount = 1;
                                        int importCount = 1;

                                        int totalCount = phoneList.Count;

                                        bool? isSelectUser = false;
                                        SelectUser selectUserForm = null;
                                        // Invoke blocks the worker until the dialog closes, so
                                        // isSelectUser and selectUserForm are set before they are
                                        // read.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            selectUserForm = new View.LanView.SelectUser("", -1, true, false);
                                            selectUserForm.Owner = Application.Current.MainWindow;
                                            isSelectUser = selectUserForm.ShowDialog();
                                        }));

                                        // If the selection dialog is cancelled, nothing is written
                                        // and no message is shown. The finally block still clears
                                        // the busy flag.
                                        if(isSelectUser == true)
                                        {
                                            string selectedUser = selectUserForm.SelectedUser;
                                            //调用，选择分机
                                            List<string> userIDList = selectedUser.Split(',').ToList();
                                            int userIDCount = userIDList.Count;

                                            int userIDIndex = 0;
                                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                                            fieldString = string.Format($"(userid,number,iscall,datetime)");
                                            foreach (string number in phoneList)
                                            {
                                                // importCount is never incremented in this loop, so
                                                // the text and the progress value stay at the first
                                                // row.
                                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaidaoru")} ({importCount}/{totalCount})";
                                                Global.IndicateProgressValue = (double)importCount / (double)totalCount;
                                                // User ids are handed out round robin. With "3,7"
                                                // selected, three numbers go to 3, 7, 3.
                                                if(userIDIndex >= userIDCount)
                                                {
                                                    userIDIndex = 0;
                                                }
                                                // Batches hold at most Config.MaxImportCount rows
                                                // each, so one INSERT never carries the whole file.
                                                // With a limit of 500 and 1200 numbers the
                                                // statements carry 500, 500 and 200 rows; the last
                                                // partial batch is flushed after the loop.
                                                if(rowCount > Config.MaxImportCount)
                                                {
                                                    commandTextList.Add(new List<string>(valueString));
                                                    valueString = new List<string>();
                                                    rowCount = 1;
                                                }
                                                // When no user is selected, Split gives one empty
                                                // entry, so the index stays 0 and -1 is written as
                                                // userid. Single quotes are doubled so the number
                                                // stays one SQL string literal. The value order must
                                                // match fieldString.
                                                valueString.Add(string.Format($"({(string.IsNullOrWhiteSpace(selectedUser) ? "-1" : userIDList[userIDIndex])},'{number.Replace("'", "''")}','{"0"}','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}')"));

                                                rowCount += 1;
                                                userIDIndex += 1;
                                            }

                                            if(valueString.Count > 0)
                                            {
                                                commandTextList.Add(valueString);
                                            }

                                            foreach (List<string> items in commandTextList)
                                            {
                                                // The backslash doubling applies to the whole
                                                // statement, after quotes have already been doubled
                                                // in each value.
                                                string commandText = $"insert into callnumber {fieldString} values {string.Join(",",items)}".Replace("\\", "\\\\");
                                                Global.LanDBCommon.ExecuteSql(commandText);
                                            }
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                // The count reported is every non-blank number read
                                                // from the sheet, shown after all batches have run.
                                                MessageBox.Show($"{CommonExcute.GetStringByName("chenggong")} : " + phoneList.Count.ToString());
                                            }));
                                        }
                                    }
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show($"{CommonExcute.GetStringByName("lie")} {CommonExcute.GetStringByName("dianhua")} {CommonExcute.GetStringByName("bucunzai")}");
                                    }));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBox.Show(ex.Message);
                            }));
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            // The busy flag is cleared in finally, so the indicator also goes away
                            // after an error, an empty sheet or a missing column.
                            Global.IsBusy = false;
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 生成通讯录导入模板
        /// </summary>
        private void CreateContactsTemplate()
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "excel file|*.xls";
                dialog.Title = CommonExcute.GetStringByName("lianxirenmuban");
                dialog.FileName = CommonExcute.GetStringByName("lianxirenmuban");
                if (dialog.ShowDialog() == true)
                {
                    string filePath = dialog.FileName;

                    // "where 1 = 0" returns no rows, only the column layout of contactsinfo.
                    string sql = "select * from contactsinfo where 1 = 0";

                    DataTable dt = Global.LanDBCommon.GetDataTable(sql);

                    // Columns the import fills on its own (id, userid, groupid, and the two
                    // removed below) are left out of the template.
                    dt.Columns.Remove("id");
                    dt.Columns.Remove("userid");
                    dt.Columns.Remove("groupid");
                    foreach(DataColumn column in dt.Columns)
                    {
                        // The headers are renamed to the same localized names that ContactsImport
                        // maps back to name, phone and remark.
                        if(column.ColumnName == "name")
                        {
                            column.ColumnName = CommonExcute.GetStringByName("xinming");
                        }
                        else if(column.ColumnName == "phone")
                        {
                            column.ColumnName = CommonExcute.GetStringByName("dianhua");
                        }
                        else if(column.ColumnName == "remark")
                        {
                            column.ColumnName = CommonExcute.GetStringByName("beizhu");
                        }
                    }
                    dt.Columns.Remove("smartphoneisowncreate");
                    dt.Columns.Remove("importdatetime");

                    CommonExcute.DataTableToExcel(dt, filePath);

                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Default);
                }
            }
            catch(Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// 通讯录导入
        /// </summary>
        private void ContactsImport()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "excel file|*.xls;*.xlsx";
                if(openFileDialog.ShowDialog() == true)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");

                            DataTable dt = CommonExcute.ExcelToDataTable(openFileDialog.FileName);

                            if(dt != null && dt.Rows.Count > 0)
                            {
                                //检验、筛选重复的列
                                List<DataRow> repeatDataRowLIst = new List<DataRow>();
                                // Duplicates are checked on the raw cell text, before the phone
                                // number is normalized. Rows A, B, A give 2 groups against 3 rows,
                                // so the branch runs.
                                if(dt.Columns.Contains(CommonExcute.GetStringByName("dianhua")) && dt.Select().GroupBy(t => t[CommonExcute.GetStringByName("dianhua")].ToString()).Count() != dt.Rows.Count)
                                {
                                    string multiNumber = string.Empty;
                                    foreach(var items in dt.Select().GroupBy(t => t[CommonExcute.GetStringByName("dianhua")].ToString()))
                                    {
                                        if(items.Count() > 1)
                                        {
                                            // Each duplicated number is listed once, even when it
                                            // appears several times. The trailing comma is trimmed
                                            // after the loop.
                                            multiNumber = multiNumber + (items.FirstOrDefault()[CommonExcute.GetStringByName("dianhua")].ToString() + ",");

                                            foreach(DataRow item in items)
                                            {
                                                repeatDataRowLIst.Add(item);
                                            }
                                        }
                                    }
                                    multiNumber = multiNumber.TrimEnd(',');
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show($"{CommonExcute.GetStringByName("tishi13")} " + multiNumber);
                                    }));
                                }
                                //导出多行
                                if(repeatDataRowLIst.Count > 0)
                                {
                                    // The duplicate table is built before the rows are removed
                                    // from dt.
                                    DataTable multiDT = CommonExcute.ListDataRowToDataTable(repeatDataRowLIst);

                                    foreach(DataRow row in repeatDataRowLIst)
                                    {
                                        dt.Rows.Remove(row);
                                    }

                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                                        saveFileDialog.Title = CommonExcute.GetStringByName("tishi49");
                                        saveFileDialog.FileName = CommonExcute.GetStringByName("chongfushuju");
                                        saveFileDialog.Filter = CommonExcute.GetStringByName("excelwenjian")+"|*.xls";
                                        saveFileDialog.DefaultExt = "xls";
                                        // Cancelling the save only skips the export. The duplicate
                                        // rows stay removed and the import goes on.
                                        if(saveFileDialog.ShowDialog() == true)
                                        {
                                            CommonExcute.DataTableToExcel(multiDT, saveFileDialog.FileName);
                                        }
                                    }));
                                }

                                if (dt.Columns.Contains(CommonExcute.GetStringByName("dianhua")))
                                {
                                    bool? isSelectUser = false;
                                    SelectUser selectUserForm = null;
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        selectUserForm = new View.LanView.SelectUser("", -1, true, false);
                                        selectUserForm.Owner = Application.Current.MainWindow;
                                        isSelectUser = selectUserForm.ShowDialog();
                                    }));

                                    if(isSelectUser == true)
                                    {
                                        string selectedUser = selectUserForm.SelectedUser;
                                        //调用，选择分机
                                        List<string> userIDList = selectedUser.Split(',').ToList();
                                        int userIDCount = userIDList.Count;

                                        int userIDIndex = 0;
                                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                                        int importCount = 0;
                                        int errorCount = 0;
                                        int existsCount = 0;

                                        List<string> phoneList = new List<string>();
                                        List<string> dbColumns = new List<string>();
                                        List<string> columns = new List<string>();

                                        // The existing phones are read once before the loop. Rows
                                        // inserted during this import are not added to this list.
                                        foreach(DataRow row in Global.LanDBCommon.GetDataTable("select phone from contactsinfo").Rows)
                                        {
                                            phoneList.Add(row[0].ToString());
                                        }

                                        //字段处理
                                        foreach (DataColumn column in Global.LanDBCommon.GetDataTable("select * from contactsinfo where 1 = 0").Columns)
                                        {
                                            dbColumns.Add(column.ColumnName);
                                        }
                                        // Spreadsheet headers are mapped back to table columns. A
                                        // column is kept only if it is name, remark, or a real
                                        // contactsinfo column. The phone column is left out
                                        // because it is always written explicitly.
                                        foreach (DataColumn column in dt.Columns)
                                        {
                                            string columnName = column.ColumnName;

                                            if(columnName == CommonExcute.GetStringByName("xinming"))
                                            {
                                                columnName = "name";
                                            }
                                            else if(columnName == CommonExcute.GetStringByName("beizhu"))
                                            {
                                                columnName = "remark";
                                            }

                                            if (column.ColumnName != CommonExcute.GetStringByName("dianhua"))
                                            {
                                                if (columnName == "name" || columnName == "remark" || dbColumns.Any(t=>t == columnName))
                                                {
                                                    columns.Add(columnName);
                                                }
                                            }
                                        }

                                        List<List<string>> commandTextList = new List<List<string>>();

                                        List<string> valueString = new List<string>();
                                        string commandText = string.Empty;

                                        int rowCount = 1;
                                        int importCount2 = 1;

                                        int totalCount = dt.Rows.Count;
                                        foreach(DataRow row in dt.Rows)
                                        {
                                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaidaoru")} ({importCount2}/{totalCount})";
                                            Global.IndicateProgressValue = (double)importCount2 / (double)totalCount;

                                            // The phone cell is overwritten with the result of
                                            // GetNumberByString before the existence check, so
                                            // both the check and the INSERT use that value.
                                            row[CommonExcute.GetStringByName("dianhua")] = CommonExcute.GetNumberByString(row[CommonExcute.GetStringByName("dianhua")].ToString());
                                            string itemphone = row[CommonExcute.GetStringByName("dianhua").ToString()].ToString();
                                            // The existing-number check comes before the empty
                                            // check, so an empty phone that is already stored
                                            // counts as existing, not as failed.
                                            if(!phoneList.Any(t=>t == itemphone))
                                            {
                                                List<string> itemValue = new List<string>();
                                                //拼接脚本
                                                foreach (var item in columns)
                                                {
                                                    // The table column name is turned back into the
                                                    // spreadsheet header so the cell can be read from
                                                    // the row.
                                                    string rowColumnName = item;
                                                    if (rowColumnName == "name")
                                                    {
                                                        rowColumnName = CommonExcute.GetStringByName("xinming");
                                                    }
                                                    else if (rowColumnName == "remark")
                                                    {
                                                        rowColumnName = CommonExcute.GetStringByName("beizhu");
                                                    }

                                                    if (row[rowColumnName] == null)
                                                    {
                                                        itemValue.Add($"''");
                                                    }
                                                    else
                                                    {
                                                        itemValue.Add($"'{row[rowColumnName].ToString().Replace("'", "''")}'");
                                                    }                                                    
                                                }

                                                // Rows with an empty phone are counted as failed.
                                                // The continue also skips the progress counter
                                                // increment at the end of the loop.
                                                if(string.IsNullOrWhiteSpace(itemphone))
                                                {
                                                    errorCount += 1;
                                                    continue;
                                                }
                                                else
                                                {
                                                    if(userIDIndex >= userIDCount)
                                                    {
                                                        userIDIndex = 0;
                                                    }
                                                    // Same batching as the call list: a batch is flushed
                                                    // once it holds Config.MaxImportCount rows, and
                                                    // rowCount goes back to 1.
                                                    if(rowCount > Config.MaxImportCount)
                                                    {
                                                        commandTextList.Add(new List<string>(valueString));
                                                        valueString = new List<string>();
                                                        rowCount = 1;
                                                    }
                                                    else if(rowCount == 1)
                                                    {
                                                        // The field list is built only from the first
                                                        // imported row and reused for every batch, because
                                                        // the columns are the same for all rows. If no row
                                                        // is imported it stays empty, but then no batch
                                                        // exists and no INSERT runs.
                                                        commandText = string.Format($"(smartphoneisowncreate,phone,userid,importdatetime{((columns.Count > 0 ? ("," + string.Join(",", columns)) : ""))})");
                                                    }
                                                    // The value order must match the field list above:
                                                    // flag 0, phone, user id, import time, then the
                                                    // extra columns in the order of the columns list.
                                                    valueString.Add(string.Format($"(0,'{itemphone.Replace("'", "''")}','{(string.IsNullOrWhiteSpace(selectedUser) ? "-1" : userIDList[userIDIndex])}','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'{((itemValue.Count > 0 ? ("," + string.Join(",", itemValue)) : ""))})"));

                                                    rowCount += 1;
                                                    importCount += 1;
                                                    userIDIndex += 1;
                                                }
                                            }
                                            else
                                            {
                                                existsCount += 1;
                                            }

                                            importCount2 += 1;
                                        }

                                        if(valueString.Count > 0)
                                        {
                                            commandTextList.Add(valueString);
                                        }

                                        foreach(List<string> item in commandTextList)
                                        {
                                            // Backslashes are doubled across the finished
                                            // statement, the same as the call list insert.
                                            string insertText = $"insert into contactsinfo {commandText} values {string.Join(",",item)}".Replace("\\","\\\\");
                                            // Every insert statement is written to the log before
                                            // it runs.
                                            CommonExcute.WriteLog(insertText);
                                            Global.LanDBCommon.ExecuteSql(insertText);
                                        }
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            // The three counts are independent: imported rows,
                                            // rows with an empty phone, and rows whose phone is
                                            // already stored.
                                            string showMessage = $"{CommonExcute.GetStringByName("chenggong")}:{importCount}\r\n{CommonExcute.GetStringByName("shibai")}:{errorCount}\r\n{CommonExcute.GetStringByName("yicunzai")}:{existsCount}";
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                MessageBox.Show(showMessage);
                                            }));
                                        }));
                                    }
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show($"{CommonExcute.GetStringByName("lie")} {CommonExcute.GetStringByName("dianhua")} {CommonExcute.GetStringByName("bucunzai")}");
                                    }));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors inside the worker are only logged here. The call list import
                            // also shows them in a message box.
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            // The busy flag is cleared here on every path out of the worker.
                            Global.IsBusy = false;
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
    }
}
