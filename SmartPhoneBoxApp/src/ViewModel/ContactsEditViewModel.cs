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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Adds or edits one contact: group, name, phone, remark, plus one text box per editable custom
    /// column. The phone is required and must not be used by another contact.
    /// </summary>
    public class ContactsEditViewModel : ViewModelBase
    {
        public EditType type;
        public int id;
        public ContactsEdit contactsEditForm;
        private ObservableCollection<ContactsGroup> contactsGroupList;
        private ContactsGroup selectedContacsGroup;
        private ObservableCollection<TextBox> textBoxList;
        private ObservableCollection<object> textBlockList;
        private string remark;
        private string phone;
        private string name;

        public ContactsEditViewModel()
        {
            this.CommandSave = new RelayCommand(() =>
            {
                Save();
            });
        }

        public ICommand CommandSave { get; set; }

        /// <summary>
        /// Runs in the background with the busy indicator on. The dialog closes only when the row
        /// has been written.
        /// </summary>
        private void Save()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaibaocun");

                    string sql = string.Empty;

                    // An empty or blank phone shows a message and saves nothing.
                    if (!String.IsNullOrWhiteSpace(this.Phone))
                    {
                        List<string> keyList = new List<string>()
                        {
                            "groupid",
                            "name",
                            "phone",
                            "remark"
                        };

                        // Values are paired with keyList by index, with single quotes doubled for
                        // the SQL literals.
                        List<string> valueList = new List<string>()
                        {
                            this.SelectedContacsGroup.id.ToString(),
                            (this.Name ?? string.Empty).Replace("'", "''"),
                            this.Phone.Replace("'", "''"),
                            this.Remark.Replace("'", "''")
                        };

                        // The text boxes are UI objects, so they are read on the dispatcher
                        // thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (TextBox item in this.TextBoxList)
                            {
                                keyList.Add(item.Name);
                                valueList.Add(item.Text.Replace("'", "''"));
                            }

                            if (Global.ProgramType == PType.LAN)
                            {
                                // In LAN mode the userid key has no value yet. Insert appends the
                                // login id at the same index, and edit removes the key again, so
                                // keys and values stay paired.
                                keyList.Add("userid");
                            }
                        });

                        #region 新建联系人
                        if (type == EditType.Add)
                        {
                            // The phone must be unused by any existing contact.
                            sql = string.Format("select count(*) from contactsinfo where phone = '{0}'", this.Phone.Replace("'", "''"));
                            if ((Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql).Rows[0] : Global.LanDBCommon.GetDataTable(sql).Rows[0])[0].ToString() == "0")
                            {
                                // Quotes only the values collected so far; the user id and flag
                                // added next go in as bare numbers.
                                for (int i = 0; i < valueList.Count; i++)
                                {
                                    valueList[i] = "'" + valueList[i] + "'";
                                }

                                if(Global.ProgramType == PType.LAN)
                                {
                                    valueList.Add(Global.LoginUser.ID.ToString());
                                    keyList.Add("smartphoneisowncreate");
                                    valueList.Add("1");
                                }

                                keyList.Add("importdatetime");
                                valueList.Add("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'");

                                sql = string.Format("insert into contactsinfo({0}) values({1})", string.Join(",", keyList), string.Join(",", valueList));
                                
                                // Every mode other than Local writes to the LAN database.
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }

                                // DialogResult is set on the UI thread, which closes the dialog
                                // with a true result.
                                Application.Current.Dispatcher.Invoke(() => {
                                    this.contactsEditForm.DialogResult = true;
                                });
                            }
                            else
                            {
                                #region 提示
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi9"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Info);
                                });
                                #endregion
                            }
                        }
                        #endregion

                        #region 修改联系人
                        else if (type == EditType.Edit)
                        {
                            // Excludes the contact's own row, so keeping the same phone is
                            // allowed.
                            sql = string.Format("select count(*) from contactsinfo where phone = '{0}' and id <> {1}", this.Phone.Replace("'", "''"), this.id);
                            if ((Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql).Rows[0] : Global.LanDBCommon.GetDataTable(sql).Rows[0])[0].ToString() == "0")
                            {
                                string setStr = string.Empty;

                                if(Global.ProgramType == PType.LAN)
                                {
                                    keyList.Remove("userid");
                                }

                                for (int i = 0;i< keyList.Count;i++)
                                {
                                    // Every value is written as a quoted literal, the group id
                                    // included.
                                    setStr += string.Format("{0} = '{1}',", keyList[i], valueList[i]);
                                }
                                setStr = setStr.TrimEnd(',');

                                sql = string.Format("update contactsinfo set {0} where id = {1}", setStr, this.id);

                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }

                                Application.Current.Dispatcher.Invoke(() => {
                                    this.contactsEditForm.DialogResult = true;
                                });
                            }
                            else
                            {
                                #region 提示
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi9"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Info);
                                });
                                #endregion
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi8"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Info);
                        });
                    }

                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // The busy indicator is cleared on success, on a duplicate phone, on an empty
                    // phone and on failure.
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Runs on the calling thread. It reloads the groups and the custom field boxes, and in
        /// Edit mode fills them from the stored row.
        /// </summary>
        public void Init()
        {
            try
            {
                Clear();

                contactsGroupList = new ObservableCollection<ContactsGroup>();
                string str = "select * from contactsgroup";
                DataTable dt = (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(str) : Global.LanDBCommon.GetDataTable(str);

                foreach (DataRow item in dt.Rows)
                {
                    // Groups with a negative id are left out, and "all" is shown under its
                    // localized name.
                    if (Convert.ToInt32(item["id"]) >= 0)
                    {
                        if (item["name"].ToString() == "all")
                        {
                            item["name"] = CommonExcute.GetStringByName("suoyou");
                        }

                        contactsGroupList.Add(new ContactsGroup
                        {
                            id = Convert.ToInt32(item["id"]),
                            name = item["name"].ToString()
                        });
                    }
                }
                // The field was filled directly, so the change notice is raised by hand.
                this.RaisePropertyChanged("ContactsGroupList");

                Thickness tk = new Thickness(0, 7.5, 0, 7.5);
                Thickness tk1 = new Thickness(10, 2.5, 0, 2.5);

                str = "select * from contactscolumn where isedit = 'true'";
                if (Global.ProgramType == PType.LAN)
                {
                    str = "select * from contactscolumn where isedit = true";
                }

                dt = (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(str) : Global.LanDBCommon.GetDataTable(str);

                ObservableCollection<TextBox> t = new ObservableCollection<TextBox>();
                ObservableCollection<object> t1 = new ObservableCollection<object>();

                // Labels and text boxes are added in pairs, so the two lists match by index.
                foreach (DataRow item in dt.Rows)
                {
                    // The built-in column names are shown localized; the text box below takes the
                    // same name.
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
                        item["name"] = CommonExcute.GetStringByName("beizhu");
                    }

                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = item["name"].ToString();
                    textBlock.Margin = tk;
                    textBlock.HorizontalAlignment = HorizontalAlignment.Right;
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    t1.Add(textBlock);

                    TextBox textBox = new TextBox();
                    textBox.Padding = new Thickness(0, 3, 0, 0);
                    textBox.Width = 300;
                    textBox.Height = 25;
                    textBox.Name = item["name"].ToString();
                    textBox.Margin = tk1;
                    textBox.HorizontalAlignment = HorizontalAlignment.Left;
                    textBox.VerticalAlignment = VerticalAlignment.Center;
                    t.Add(textBox);
                }

                this.TextBlockList = t1;
                this.TextBoxList = t;

                if (this.type == EditType.Add)
                {
                    this.SelectedContacsGroup = this.ContactsGroupList[0];
                }
                else if (this.type == EditType.Edit)
                {
                    str = string.Format("select * from contactsinfo where id = {0}", this.id);
                    dt = (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(str) : Global.LanDBCommon.GetDataTable(str);

                    // Falls back to the first group when the contact's group is not in the list,
                    // for example one with a negative id.
                    this.SelectedContacsGroup = this.ContactsGroupList.FirstOrDefault(t2 => t2.id.ToString() == dt.Rows[0]["groupid"].ToString()) ?? this.ContactsGroupList.FirstOrDefault();

                    str = string.Format("select * from contactsinfo where id = {0}", this.id);
                    DataRow dr = (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(str).Rows[0] : Global.LanDBCommon.GetDataTable(str).Rows[0];
                    this.Name = dr["name"].ToString();
                    this.Phone = dr["phone"].ToString();
                    this.Remark = dr["remark"].ToString();

                    foreach (TextBox item in this.TextBoxList)
                    {
                        // Each box is filled from the column named by its Name.
                        item.Text = dr[item.Name].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Resets the fixed fields, so an Add after an Edit starts empty.
        /// </summary>
        private void Clear()
        {
            try
            {
                this.Name = "";
                this.Phone = "";
                this.Remark = "";
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public ObservableCollection<ContactsGroup> ContactsGroupList
        {
            get { return contactsGroupList; }
            set
            {
                contactsGroupList = value;
                this.RaisePropertyChanged("ContactsGroupList");
            }
        }

        public ContactsGroup SelectedContacsGroup
        {
            get { return selectedContacsGroup; }
            set
            {
                selectedContacsGroup = value;
                this.RaisePropertyChanged("SelectedContacsGroup");
            }
        }

        public ObservableCollection<TextBox> TextBoxList
        {
            get { return textBoxList; }
            set
            {
                textBoxList = value;
                this.RaisePropertyChanged("TextBoxList");
            }
        }

        public ObservableCollection<object> TextBlockList
        {
            get { return textBlockList; }
            set
            {
                textBlockList = value;
                this.RaisePropertyChanged("TextBlockList");
            }
        }

        public string Remark
        {
            get { return remark; }
            set
            {
                remark = value;
                this.RaisePropertyChanged("Remark");
            }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }
    }
}
