/*
 * Keeps a list of call-remark templates stored in the SQLite table callremarktemplate and exposes
 * it to a WPF view through bindable properties and relay commands. Each change (add, edit, delete
 * one, delete all or bulk import) writes straight to the table with SQL, and on success calls
 * Init. Init re-reads every row and swaps in a new TempLateList. Edit and single delete act on
 * SelectedTempLate, while import reads a text, CSV or Excel file on a background task and reports
 * through IsBusy, BusyContent and Global.IndicateProgressValue. Exceptions are passed to
 * CommonExcute.WriteException instead of propagating.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class CallRemarkTempLateViewModel : ViewModelBase
    {
        bool isBusy;
        /// <summary>
        /// 正忙
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            // The import task sets this from a worker thread, setting it true at the start and
            // false in its finally block.
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        string busyContent;
        /// <summary>
        /// 正忙内容
        /// </summary>
        public string BusyContent
        {
            get { return busyContent; }
            set
            {
                busyContent = value;
                RaisePropertyChanged("BusyContent");
            }
        }

        /// <summary>
        /// 当前选择的模板
        /// </summary>
        CallRemarkTempLateState selectedTempLate;
        /// <summary>
        /// 当前选择的模板
        /// </summary>
        public CallRemarkTempLateState SelectedTempLate
        {
            get { return selectedTempLate; }
            set
            {
                selectedTempLate = value;
                RaisePropertyChanged("SelectedTempLate");
            }
        }

        ObservableCollection<CallRemarkTempLateState> tempLateList;
        /// <summary>
        /// 模板队列
        /// </summary>
        public ObservableCollection<CallRemarkTempLateState> TempLateList
        {
            get { return tempLateList; }
            set
            {
                tempLateList = value;
                RaisePropertyChanged("TempLateList");
            }
        }

        /// <summary>
        /// Each command is bound in the constructor to a RelayCommand with no can-execute check, so
        /// all five can always run.
        /// </summary>
        public ICommand CommandAdd { get; set; }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandDeleteSelected { get; set; }
        public ICommand CommandDeleteAll { get; set; }
        public ICommand CommandImport { get; set; }

        /// <summary>
        /// Asks for the new text in a modal GlobalEdit dialog that starts empty, inserts it as one
        /// row, and reloads the list if a row was written.
        /// </summary>
        private void Add()
        {
            try
            {
                GlobalEdit edit = new GlobalEdit(CommonExcute.GetStringByName("tianjia"), CommonExcute.GetStringByName("houxuanci"), "");
                edit.Owner = Application.Current.MainWindow;
                var rlt = edit.ShowDialog();
                // A dialog result of false or null means the user cancelled, and nothing is
                // written.
                if (rlt.GetValueOrDefault())
                {
                    // Each single quote is doubled so the text stays inside the SQL string
                    // literal, e.g. it's becomes it''s.
                    var cnt = SQLiteCommon.ExecuteSql(string.Format("insert into callremarktemplate(value) values('{0}')", edit.content.Replace("'", "''")));
                    // ExecuteSql's return value is compared to zero, so 0 is treated as a failed
                    // save and shown as an error dialog instead of a reload.
                    if (cnt > 0)
                    {
                        Init();
                    }
                    else
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"),
                            CommonExcute.GetStringByName("cuowu"),
                            MessageBoxButton.OK, MessageType.Error, null, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Opens the same dialog prefilled with the selected template's text and updates that row
        /// by id. If nothing is selected, reading SelectedTempLate.value throws, and the catch only
        /// logs it.
        /// </summary>
        public void Edit()
        {
            try
            {
                GlobalEdit edit = new GlobalEdit(CommonExcute.GetStringByName("tianjia"), CommonExcute.GetStringByName("houxuanci"), SelectedTempLate.value);
                edit.Owner = Application.Current.MainWindow;
                var rlt = edit.ShowDialog();
                if (rlt.GetValueOrDefault())
                {
                    // The id is placed in the SQL unquoted because it is an int taken from the
                    // table by Init.
                    var cnt = SQLiteCommon.ExecuteSql(string.Format("update callremarktemplate set value = '{0}' where id = {1}", edit.content.Replace("'", "''"), SelectedTempLate.id));
                    if (cnt > 0)
                    {
                        Init();
                    }
                    else
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"),
                            CommonExcute.GetStringByName("cuowu"),
                            MessageBoxButton.OK, MessageType.Error, null, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Asks for confirmation and names the selected value in brackets, then deletes the
        /// matching row by id. A count of zero, such as when the row is already gone, shows the
        /// delete-failed message.
        /// </summary>
        private void DeleteSelected()
        {
            try
            {
                var result = WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifoushanchu") + CommonExcute.GetStringByName("houxuanci") + $"[{SelectedTempLate.value}]",
                    CommonExcute.GetStringByName("tishi"),
                    MessageBoxButton.YesNo, MessageType.Question, null, 0);
                if (result == MessageBoxResult.Yes)
                {
                    var cnt = SQLiteCommon.ExecuteSql(string.Format("delete from callremarktemplate where id = {0}", SelectedTempLate.id));
                    if (cnt > 0)
                    {
                        Init();
                    }
                    else
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shanchushibai"),
                            CommonExcute.GetStringByName("cuowu"),
                            MessageBoxButton.OK, MessageType.Error, null, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// The prompt only appears when the list has at least one entry, so an empty or not yet
        /// loaded list makes this a no-op.
        /// </summary>
        private void DeleteAll()
        {
            try
            {
                if (TempLateList != null && TempLateList.Count > 0)
                {
                    var result = WpfUIKit.Controls.DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("shifoushanchu")}{CommonExcute.GetStringByName("suoyou")}{CommonExcute.GetStringByName("houxuanci")}",
                        CommonExcute.GetStringByName("tishi"),
                        MessageBoxButton.YesNo, MessageType.Question, null, 0);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The statement has no where clause, so it removes every row, and its
                        // count is the number of rows deleted.
                        var cnt = SQLiteCommon.ExecuteSql(string.Format("delete from callremarktemplate " ));
                        if (cnt > 0)
                        {
                            Init();
                        }
                        else
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shanchushibai"),
                                CommonExcute.GetStringByName("cuowu"),
                                MessageBoxButton.OK, MessageType.Error, null, 0);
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
        /// The file choice is made on the UI thread. Reading and inserting then run in a Task, so
        /// the outer catch only sees errors from the dialog itself.
        /// </summary>
        private void Import()
        {
            try
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = $"{CommonExcute.GetStringByName("callnumberfilter")}|*.csv;*.txt;*.xls;*.xlsx";
                dialog.Title = $"{CommonExcute.GetStringByName("xuanzewenjian")}";
                // Each tuple pairs a position in the source file with the cleaned text, and only
                // Item2 is written to the table.
                var ret = new List<Tuple<int, string>>();
                if (dialog.ShowDialog() == true)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            IsBusy = true;
                            BusyContent = CommonExcute.GetStringByName("zhengzaidaoru");
                            // Takes the extension from the last dot to the end, e.g. notes.CSV
                            // gives .CSV, which lowercases to .csv. A name with no dot makes
                            // Substring throw, and the inner catch logs it.
                            var fileType = dialog.SafeFileName.Substring(dialog.SafeFileName.LastIndexOf("."), dialog.SafeFileName.Length - dialog.SafeFileName.LastIndexOf("."));
                            if (fileType.ToLower() == ".csv" || fileType.ToLower() == ".txt")
                            {
                                using (var reader = new StreamReader(dialog.OpenFile()))
                                {
                                    // idx counts only the lines that are kept, so skipped blank
                                    // lines do not leave gaps in the numbering.
                                    int idx = 1;
                                    while (!reader.EndOfStream)
                                    {
                                        var line = reader.ReadLine();
                                        if (string.IsNullOrWhiteSpace(line))
                                        {
                                            continue;
                                        }
                                        // Every space is stripped, not just leading and trailing
                                        // ones, so a b becomes ab.
                                        line = line.Replace(" ", "");
                                        ret.Add(new Tuple<int, string>(idx++, line));
                                    }
                                }
                            }
                            else
                            {
                                // Any extension other than .csv or .txt goes through the Excel
                                // reader, including .xls and .xlsx.
                                var dt = CommonExcute.ExcelToDataTable(dialog.FileName);
                                if (dt != null)
                                {
                                    var columns = new List<string>();
                                    foreach (DataColumn col in dt.Columns)
                                    {
                                        columns.Add(col.ColumnName);
                                    }
                                    // The column name is compared with the localized text for
                                    // houxuanci, so a header written in the active UI language
                                    // picks the named column.
                                    if (columns.Any(t => t == CommonExcute.GetStringByName("houxuanci")))
                                    {
                                        foreach (DataRow row in dt.Rows)
                                        {
                                            // Only the column carrying the matching header is
                                            // read.
                                            var line = row[CommonExcute.GetStringByName("houxuanci")].ToString();
                                            if (string.IsNullOrWhiteSpace(line))
                                            {
                                                continue;
                                            }
                                            line = line.Replace(" ", "");
                                            // Rows are numbered from 1 here because the header row
                                            // is not data.
                                            ret.Add(new Tuple<int, string>(dt.Rows.IndexOf(row) + 1, line));
                                        }
                                    }
                                    else
                                    {
                                        // With no matching header, the first column's header text
                                        // is treated as the first value, since the reader took the
                                        // sheet's first row as column names.
                                        ret.Add(new Tuple<int, string>(1, dt.Columns[0].ColumnName));
                                        foreach (DataRow row in dt.Rows)
                                        {
                                            var line = row[0].ToString();
                                            if (string.IsNullOrWhiteSpace(line))
                                            {
                                                continue;
                                            }
                                            line = line.Replace(" ", "");
                                            // Data rows start at 2 to follow that header value, so
                                            // row index 0 is recorded as 2.
                                            ret.Add(new Tuple<int, string>(dt.Rows.IndexOf(row) + 2, line));
                                        }
                                    }
                                }
                                else
                                {
                                    // The warning is shown through the dispatcher because this
                                    // code runs on the task's worker thread. The return that
                                    // follows still passes through finally, so IsBusy is reset.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"),
                                            CommonExcute.GetStringByName("tishi"),
                                            MessageBoxButton.OK, MessageType.Warning, null, 0);
                                    });
                                    return;
                                }
                            }

                            
                            if (ret.Count > 0)
                            {
                                foreach (var item in ret)
                                {
                                    // Progress is the item's position over the total, e.g. 4 items
                                    // give 0, 0.25, 0.5 and 0.75, so it never reaches 1 inside the
                                    // loop.
                                    Global.IndicateProgressValue = (double)ret.IndexOf(item) / (double)ret.Count;
                                    // Rows are inserted one statement at a time, and each
                                    // statement's count is ignored, so a row that fails does not
                                    // stop the others.
                                    SQLiteCommon.ExecuteSql(string.Format("insert into callremarktemplate(value) values('{0}')", item.Item2.Replace("'", "''")));
                                }
                                // The list is reloaded once after all inserts, not after each row.
                                Init();

                            }

                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            IsBusy = false;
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
        /// Replaces TempLateList with a new collection built from every row, so bound views rebind
        /// through the property change. SelectedTempLate keeps its old object reference.
        /// </summary>
        public void Init()
        {
            try
            {
                DataTable tb = new DataTable();

                // The DataTable created just above is discarded and replaced by the query result.
                // A null result would throw on tb.Rows, leaving the old list in place.
                tb = SQLiteCommon.GetDataTableBySql(string.Format(@"select * from callremarktemplate"));
                var list = new ObservableCollection<CallRemarkTempLateState>();
                foreach (DataRow r in tb.Rows)
                {
                    CallRemarkTempLateState state = new CallRemarkTempLateState();
                    // id goes through its string form before Convert.ToInt32, so any stored value
                    // that does not parse as an int throws. The catch then logs it, and
                    // TempLateList keeps its previous collection.
                    state.id = Convert.ToInt32(r["id"].ToString());
                    state.value = r["value"].ToString();
                    list.Add(state);
                }
                TempLateList = list;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Only wires the commands and loads nothing, so TempLateList stays null until Init is
        /// called.
        /// </summary>
        public CallRemarkTempLateViewModel()
        {
            CommandAdd = new RelayCommand(Add);
            CommandEdit = new RelayCommand(Edit);
            CommandDeleteSelected = new RelayCommand(DeleteSelected);
            CommandDeleteAll = new RelayCommand(DeleteAll);
            CommandImport = new RelayCommand(Import);
        }
    }
}
