/*
 * Edits one recognsign record and its detail entries, each with a name, min and max, keeping the
 * entries in memory until Save. Add and Edit open a RecognSignDetailEdit dialog and refuse a name
 * already used by another entry; DeleteSelected and Clean remove entries after the user confirms.
 * Every list change assigns a new List to RecognSignDetailList, so the property's change
 * notification makes the view refresh. Save requires a non-empty name that no other record uses
 * and at least one entry; it then updates or inserts the record and re-inserts all its details
 * under its id. Init must run first to load Name, ID and the list from Model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class RecognSignEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Record being edited; null means a new record. Init, SaveCheck and Save all branch on it.
        /// </summary>
        public RecognSignModel Model;
        public RecognSignEdit Form;
        public RecognSignEditViewModel()
        {
            CommandSave = new RelayCommand(() => Save());
            CommandEdit = new RelayCommand(() => Edit());
            CommandDeleteSelected = new RelayCommand(() => DeleteSelected());
            CommandClean = new RelayCommand(() => Clean());
            CommandAdd = new RelayCommand(() => Add());
        }
        public ICommand CommandSave { get; set; }
        public ICommand CommandEdit { get; set; }

        public ICommand CommandDeleteSelected { get; set; }
        public ICommand CommandClean { get; set; }
        public ICommand CommandAdd { get; set; }
        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal, e.g. O'Neil becomes O''Neil.
        /// Null stays null, and string.Format renders null as empty text.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        private void Add()
        {
            try
            {
                // A null model opens the detail dialog with blank fields.
                RecognSignDetailEdit form = new RecognSignDetailEdit(null);
                form.Owner = System.Windows.Application.Current.MainWindow;
                if (form.ShowDialog() == true)
                {
                    RecognSignDetailModel newModel = new RecognSignDetailModel();
                    newModel.name = form._viewModel.Name;
                    newModel.min = form._viewModel.Min;
                    newModel.max = form._viewModel.Max;
                    // Names are compared exactly; a duplicate shows an error and the entry is
                    // discarded.
                    if (!RecognSignDetailList.Any(t => t.name == newModel.name))
                    {
                        RecognSignDetailList.Add(newModel);
                        // A new List instance is assigned so the setter raises
                        // RecognSignDetailList and the view refreshes.
                        RecognSignDetailList = new List<RecognSignDetailModel>(RecognSignDetailList);
                    }
                    else
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("chongfu"), CommonExcute.GetStringByName("cuowu"),
                           System.Windows.MessageBoxButton.OK, MessageType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void Clean()
        {
            try
            {
                // Clears only the in-memory list. The database keeps its rows until Save, and
                // SaveCheck rejects an empty list, so a cleared list cannot be saved as it is.
                var result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchusuoyouxingma")
                   , CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, MessageType.Question);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    RecognSignDetailList = new List<RecognSignDetailModel>();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void DeleteSelected()
        {
            try
            {

                // With nothing selected, the command does nothing.
                if (SelectedRecognSignDetail != null)
                {
                    var result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma")
                       , CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, MessageType.Question);
                    if (result == System.Windows.MessageBoxResult.OK)
                    {
                        // Removes by reference, so the exact selected object leaves the list.
                        RecognSignDetailList.Remove(SelectedRecognSignDetail);
                        RecognSignDetailList = new List<RecognSignDetailModel>(RecognSignDetailList);
                    }
                }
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
                if (SelectedRecognSignDetail != null)
                {
                    RecognSignDetailEdit form = new RecognSignDetailEdit(SelectedRecognSignDetail);
                    form.Owner = System.Windows.Application.Current.MainWindow;
                    if (form.ShowDialog() == true)
                    {
                        // A name is accepted if it is unchanged, or if no entry has it. With
                        // entries A and B, renaming A to B is refused, while keeping A with a new
                        // min is accepted.
                        if (SelectedRecognSignDetail.name == form._viewModel.Name
                            || !RecognSignDetailList.Any(t => t.name == form._viewModel.Name))
                        {
                            // Updates the selected object in place; that same object is the one
                            // held in the list.
                            SelectedRecognSignDetail.name = form._viewModel.Name;
                            SelectedRecognSignDetail.min = form._viewModel.Min;
                            SelectedRecognSignDetail.max = form._viewModel.Max;
                            RecognSignDetailList = new List<RecognSignDetailModel>(RecognSignDetailList);
                        }
                        else
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("chongfu"), CommonExcute.GetStringByName("cuowu")
                                , System.Windows.MessageBoxButton.OK, MessageType.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void Save()
        {
            try
            {
                if (SaveCheck())
                {
                    string sql = string.Empty;
                    // For an existing record, its old details are deleted here and all current
                    // entries are inserted again below.
                    if(Model!=null)
                    {
                        sql = string.Format("delete from recognsigndetails where signid = {0}", Model.id);
                        SQLiteCommon.ExecuteSql(sql);
                        sql = string.Format("update recognsign set name = '{0}' where id = {1}", Escape(Name), Model.id);
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        sql = string.Format("insert into recognsign(name) values('{0}')", Escape(Name));
                        SQLiteCommon.ExecuteSql(sql);
                        // Reads the new row back by name to get its id. This finds the new row
                        // because SaveCheck has already refused any name that exists in the table.
                        sql = string.Format("select * from recognsign where name = '{0}'", Escape(Name));
                        ID = Convert.ToInt32(SQLiteCommon.GetDataTableBySql(sql).Rows[0]["id"]);
                    }
                    // Runs for both branches, using ID from Init for an existing record or from
                    // the read-back above for a new one.
                    foreach (var item in RecognSignDetailList)
                    {
                        sql = string.Format("insert into recognsigndetails(signid,name,min,max) values({0},'{1}','{2}','{3}')", ID, Escape(item.name), Escape(item.min), Escape(item.max));
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    // Closes the dialog with a true result once every write has run.
                    Form.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private bool SaveCheck()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("kehufenleibunengweikong"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                // At least one detail entry is required.
                if(RecognSignDetailList==null|| RecognSignDetailList.Count==0)
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("biaojitiaojianbunengweikong"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                string sql = string.Empty;
                if(Model!=null)
                {
                    // When editing, the record's own id is excluded so that keeping the same name
                    // still passes.
                    sql = string.Format("select * from recognsign where name = '{0}' and id <> {1}", Escape(Name), ID);
                }
                else
                {
                    sql = string.Format("select * from recognsign where name = '{0}'", Escape(Name));
                }
                DataTable dataTable = SQLiteCommon.GetDataTableBySql(sql);
                if(dataTable!=null&&dataTable.Rows.Count>0)
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("yicunzai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// For an existing record this reloads Global's detail cache and copies in the entries
        /// whose signid matches Model.id. The new List holds the same entry objects as the cache,
        /// so in-place changes from Edit are visible through both. A new record leaves ID at its
        /// current value, normally 0, until Save sets it.
        /// </summary>
        public void Init()
        {
            if(Model!=null)
            {
                Global.InitRecognSignDetail();
                RecognSignDetailList = new List<RecognSignDetailModel>(Global.RecognSignDetailList.Where(t => t.signid == Model.id).ToList());
                Name = Model.name;
                ID = Model.id;
            }
            else
            {
                Name = string.Empty;
                RecognSignDetailList = new List<RecognSignDetailModel>();
            }
        }
        private int id;
        public int ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }
        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        private RecognSignDetailModel selectedRecognSignDetail;

        /// <summary>
        /// Entry that Edit and DeleteSelected act on; null makes both do nothing.
        /// </summary>
        public RecognSignDetailModel SelectedRecognSignDetail
        {
            get
            {
                return selectedRecognSignDetail;
            }

            set
            {
                selectedRecognSignDetail = value;
                RaisePropertyChanged("SelectedRecognSignDetail");
            }
        }
        /// <summary>
        /// Plain List, which raises no change events for items added or removed, so every change is
        /// made visible by assigning a new List through this property.
        /// </summary>
        private List<RecognSignDetailModel> recognSignDetailList;
        public List<RecognSignDetailModel> RecognSignDetailList
        {
            get
            {
                return recognSignDetailList;
            }

            set
            {
                recognSignDetailList = value;
                RaisePropertyChanged("RecognSignDetailList");
            }
        }
    }
}
