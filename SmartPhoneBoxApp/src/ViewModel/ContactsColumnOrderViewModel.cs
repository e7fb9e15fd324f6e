using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Orders the contacts list columns. The fixed localized columns come first, then each editable
    /// custom column, and any saved order is placed in front.
    /// </summary>
    public class ContactsColumnOrderViewModel : ViewModelBase
    {
        public ContactsColumnOrder _view;
        private ObservableCollection<ContactsColumnsOrderModel> columnsList;
        private ContactsColumnsOrderModel selectedColumns;

        public ContactsColumnOrderViewModel()
        {
            this.CommandMoveUp = new RelayCommand(MoveUp);
            this.CommandMoveDown = new RelayCommand(MoveDown);
            this.CommandSave = new RelayCommand(Save);
        }

        public ICommand CommandMoveUp { get; set; }
        public ICommand CommandMoveDown { get; set; }
        public ICommand CommandSave { get; set; }


        private void Save()
        {
            try
            {
                string columnsStr = string.Empty;
                List<string> l = new List<string>();
                foreach (ContactsColumnsOrderModel item in this.ColumnsList)
                {
                    l.Add(item.name);
                }

                columnsStr = string.Join(",", l);

                // Deletes before inserting, so the table only ever holds the single row with id 1.
                SQLiteCommon.ExecuteSql("delete from contactscolumnorder");
                // Stores the order as one comma-joined string, with single quotes doubled for the
                // SQL literal.
                SQLiteCommon.ExecuteSql(string.Format("insert into contactscolumnorder(id,columns) values(1,'{0}')", columnsStr.Replace("'", "''")));

                // Updates the in-memory order, so the new order applies without reading it back.
                GlobalDBList.ContactsColumnsOrder = l;

                // Setting DialogResult closes the dialog with a true result.
                _view.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void MoveUp()
        {
            try
            {
                if(this.SelectedColumns != null)
                {
                    int index = this.ColumnsList.IndexOf(this.SelectedColumns);
                    // The first column cannot move up.
                    if(index>0)
                    {
                        var temp = this.ColumnsList[index];
                        this.ColumnsList[index] = this.ColumnsList[index - 1];
                        this.ColumnsList[index - 1] = temp;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void MoveDown()
        {
            try
            {
                if (this.SelectedColumns != null)
                {
                    int index = this.ColumnsList.IndexOf(this.SelectedColumns);
                    // The last column cannot move down.
                    if (index < this.ColumnsList.Count - 1)
                    {
                        var temp = this.ColumnsList[index];
                        this.ColumnsList[index] = this.ColumnsList[index + 1];
                        this.ColumnsList[index + 1] = temp;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void Init()
        {
            // Builds the list off the UI thread and replaces ColumnsList as a whole, which raises
            // the change notice.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string sql = string.Empty;

                    List<string> l = new List<string>();

                    l.Add(CommonExcute.GetStringByName("zuijinlianxishijian"));
                    l.Add(CommonExcute.GetStringByName("bodazhuangtai"));
                    l.Add(CommonExcute.GetStringByName("jietongzhuangtai"));
                    l.Add(CommonExcute.GetStringByName("fenzu"));

                    // The user column exists only in LAN mode.
                    if (Global.ProgramType == PType.LAN)
                    {
                        l.Add(CommonExcute.GetStringByName("yonghu"));
                    }

                    l.Add(CommonExcute.GetStringByName("xinming"));
                    l.Add(CommonExcute.GetStringByName("dianhua"));
                    l.Add(CommonExcute.GetStringByName("beizhu"));
                    l.Add(CommonExcute.GetStringByName("daorushijian"));
                    l.Add(CommonExcute.GetStringByName("heimingdan"));

                    // SQLite keeps isedit as the text 'true', while the LAN database keeps a
                    // boolean.
                    sql = "select * from contactscolumn where isedit = 'true'";
                    if (Global.ProgramType == PType.LAN)
                    {
                        sql = "select * from contactscolumn where isedit = true";
                    }

                    foreach (DataRow dr1 in (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(sql).Rows : Global.LanDBCommon.GetDataTable(sql).Rows)
                    {
                        l.Add(dr1["name"].ToString());
                    }

                    List<ContactsColumnsOrderModel> newList = new List<ContactsColumnsOrderModel>();

                    foreach (string item in l)
                    {
                        newList.Add(new ContactsColumnsOrderModel
                        {
                            name = item
                        });
                    }

                    // Walks the saved order backwards, moving each name to the front. Saved names
                    // end up first in saved order, and the others keep their default order. Saved
                    // names that no longer exist are skipped. For example, default [A,B,C,D] with
                    // saved [C,A] gives [C,A,B,D].
                    for (int i= GlobalDBList.ContactsColumnsOrder.Count-1;i>=0;i--)
                    {
                        var temp = newList.FirstOrDefault(t => t.name == GlobalDBList.ContactsColumnsOrder[i]);

                        if (temp != null)
                        {
                            newList.Remove(temp);

                            newList.Insert(0, temp);
                        }
                    }

                    ColumnsList = new ObservableCollection<ContactsColumnsOrderModel>(newList);

                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        public ObservableCollection<ContactsColumnsOrderModel> ColumnsList
        {
            get { return columnsList; }
            set
            {
                columnsList = value;
                this.RaisePropertyChanged("ColumnsList");
            }
        }

        public ContactsColumnsOrderModel SelectedColumns
        {
            get { return selectedColumns; }
            set
            {
                selectedColumns = value;
                this.RaisePropertyChanged("SelectedColumns");
            }
        }
    }
}
