/*
 * Manages the hang-up parameters, each a state plus keyword content, stored in the SQLite table
 * recognhanguppara and shared through Config.HangupParaList. Init reloads every row into a new
 * list. Add, edit, delete, clear and Excel import each write to the table and then call Init to
 * refresh. Export writes the in-memory list to an .xls file using the same two localized column
 * headers that Import looks for, so an exported file can be imported back. The constructor loads
 * the list on a background task, and OnNavigatedTo reloads it only while a device is connected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class HangupParaSetViewModel : ViewModelBase, INavigate
    {
        public HangupParaSetViewModel()
        {
            EditCommand = new RelayCommand(() =>
            {
                Edit();
            });
            DeleteCommand = new RelayCommand(() =>
            {
                Delete();
            });
            AddCommand = new RelayCommand(() =>
            {
                Add();
            });
            CommandClean = new RelayCommand(Clean);
            CommandImport = new RelayCommand(Import);
            CommandExport = new RelayCommand(Export);

            // The first load runs on a thread-pool task, so HangupParaList is null until it
            // completes; Export allows for this with a null-conditional check.
            Task.Factory.StartNew(() =>
            {
                Init();
            });
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public ICommand EditCommand { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// 添加
        /// </summary>
        public ICommand AddCommand { get; set; }
        /// <summary>
        /// 清空
        /// </summary>
        public ICommand CommandClean { get; set; }
        /// <summary>
        /// 导入
        /// </summary>
        public ICommand CommandImport { get; set; }
        /// <summary>
        /// 导出
        /// </summary>
        public ICommand CommandExport { get; set; }


        private void Clean()
        {
            try
            {
                // The prompt appears only when rows exist. Yes deletes every row in the table, and
                // Init then loads the empty list.
                if (HangupParaList.Count > 0)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifouqingkong"),
                                                CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        SQLiteCommon.ExecuteSql($"delete from recognhanguppara");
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
        /// 导入：Excel 的 状态、关键字 两列（与导出相同），两列都有内容的行逐条新增
        /// </summary>
        private void Import()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                // Both .xls and .xlsx files can be picked, although Export writes only .xls.
                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls;*.xlsx";
                if (fileDialog.ShowDialog() == true)
                {
                    // Columns are matched by their localized header text, so an imported sheet
                    // needs headers that match the current language's strings, which are the same
                    // ones Export writes.
                    string state = CommonExcute.GetStringByName("zhuangtai");
                    string content = CommonExcute.GetStringByName("guanjianzi");
                    var dt = CommonExcute.ExcelToDataTable(fileDialog.FileName);
                    // A null table stops the import with an error message.
                    if (dt == null)
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        return;
                    }
                    // Both columns must exist; otherwise the missing header names are shown and
                    // nothing is inserted.
                    if (!dt.Columns.Contains(state) || !dt.Columns.Contains(content))
                    {
                        DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("daorushibai")}\r\n{CommonExcute.GetStringByName("meiyouzhaodao")}[{state}][{content}]{CommonExcute.GetStringByName("lie")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        return;
                    }
                    // Rows with a blank state or blank keyword are skipped. Existing rows are
                    // kept, so an import adds to the table rather than replacing it.
                    foreach (DataRow row in dt.Rows.Cast<DataRow>().Where(t => !string.IsNullOrWhiteSpace(t[state].ToString()) && !string.IsNullOrWhiteSpace(t[content].ToString())))
                    {
                        // Cell text is passed as SQLite parameters, so quotes and line breaks are
                        // stored as written.
                        SQLiteCommon.ExecuteSql("insert into recognhanguppara(content,state) values(@content,@state)", new SQLiteParameter("@content", row[content].ToString()), new SQLiteParameter("@state", row[state].ToString()));
                    }
                    // Reloads once, after all rows are inserted.
                    Init();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 导出：状态、关键字 两列
        /// </summary>
        private void Export()
        {
            try
            {
                // The null-conditional makes a list that is not yet loaded count as empty, so
                // nothing is exported.
                if (HangupParaList?.Count > 0)
                {
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                    fileDialog.DefaultExt = "xls";
                    if (fileDialog.ShowDialog() == true)
                    {
                        DataTable dt = new DataTable();
                        dt.Columns.Add(CommonExcute.GetStringByName("zhuangtai"));
                        dt.Columns.Add(CommonExcute.GetStringByName("guanjianzi"));
                        // Each row is state then content, matching the header order above.
                        HangupParaList.ForEach(t => dt.Rows.Add(t.state, t.content));
                        CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                        // The message appears only after the write returns; if it throws, the
                        // catch logs the error and no message is shown.
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private HangupPara selectedHangupPara;
        public HangupPara SelectedHangupPara
        {
            get
            {
                return selectedHangupPara;
            }
            set
            {
                selectedHangupPara = value;
                RaisePropertyChanged("SelectedHangupPara");
            }
        }

        /// <summary>
        /// A plain List does not notify about its items, so changes show in the view only when Init
        /// assigns a new list through this setter.
        /// </summary>
        private List<HangupPara> hangupParaList;
        public List<HangupPara> HangupParaList
        {
            get
            {
                return hangupParaList;
            }
            set
            {
                hangupParaList = value;
                RaisePropertyChanged("HangupParaList");
            }
        }

        private void Init()
        {
            try
            {
                List<HangupPara> list = new List<HangupPara>();
                // Reads the id, state and content columns by name; id goes through
                // Convert.ToInt32.
                var dt = SQLiteCommon.GetDataTableBySql($"select * from recognhanguppara");
                foreach (DataRow item in dt.Rows)
                {
                    HangupPara hangupPara = new HangupPara();
                    hangupPara.id = Convert.ToInt32(item["id"]);
                    hangupPara.state = item["state"].ToString();
                    hangupPara.content = item["content"].ToString();
                    list.Add(hangupPara);
                }
                HangupParaList = list;
                // Config.HangupParaList receives this same list instance, not a copy.
                Config.HangupParaList = HangupParaList;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void Edit()
        {
            try
            {
                // Opens the edit dialog on the selected row in Modify mode, owned by the main
                // window; only a true result triggers a reload.
                HangupParaEdit hangupParaEdit = new HangupParaEdit(SelectedHangupPara, EditType.Modify);
                hangupParaEdit.Owner = Application.Current.MainWindow;
                if (hangupParaEdit.ShowDialog().GetValueOrDefault())
                {
                    Init();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Delete()
        {
            try
            {
                // The prompt includes the selected row's keyword content so the user can confirm
                // which row goes.
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("shifoushanchu") + CommonExcute.GetStringByName("guanjianzi") + $"[{SelectedHangupPara.content}]",
                                             CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The row is removed from the in-memory list first. The database delete by id
                    // follows, and Init reloads only when a row was actually deleted.
                    HangupParaList.Remove(SelectedHangupPara);
                    var sql = $"delete from recognhanguppara where id = {SelectedHangupPara.id}";
                    if (SQLiteCommon.ExecuteSql(sql) > 0)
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

        private void Add()
        {
            try
            {
                // A new empty HangupPara in Add mode makes the dialog insert instead of update.
                HangupParaEdit hangupParaEdit = new HangupParaEdit(new HangupPara(), EditType.Add);
                hangupParaEdit.Owner = Application.Current.MainWindow;
                if (hangupParaEdit.ShowDialog().GetValueOrDefault())
                {
                    Init();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            // While no device is connected, the list keeps whatever it last loaded.
            if (Global.IsDeviceConnected)
            {
                Init();
            }
        }
    }
}
