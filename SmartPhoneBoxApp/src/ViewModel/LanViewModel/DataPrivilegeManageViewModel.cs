/*
 * Builds the rows shown in the data privilege manage view, where each row lists the users whose
 * data one user may see, and lets the operator change that list. Init loads every user, inserts a
 * DataPrivilege record for each user that lacks one, then calls Search. Search reads the records,
 * drops users whose Privilege marks them as admin, turns the comma-separated member IDs into user
 * names, applies the name filter and publishes the result. Edit opens the SelectUser dialog for
 * the selected row, saves the chosen members and calls Search again. Each method writes any
 * exception's message to the log and does not rethrow it.
 */
using GalaSoft.MvvmLight;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    /// <summary>
    /// 权限管理
    /// </summary>
    public class DataPrivilegeManageViewModel : ViewModelBase
    {
        /// <summary>
        /// All users, loaded only by Init; Search resolves names from this list, so Init has to run
        /// before Search or Edit.
        /// </summary>
        private List<User> userList;
        private SelectUser selectUserForm;
        private string userName;
        /// <summary>
        /// Row chosen in the view; Edit does nothing while it is null.
        /// </summary>
        private DataPrivilegeState selectedDataPrivilege;
        private ObservableCollection<DataPrivilegeState> dataPrivilegeList;

        public DataPrivilegeManageViewModel()
        {
            CommandEdit = new GalaSoft.MvvmLight.Command.RelayCommand(Edit);
            CommandSearch = new GalaSoft.MvvmLight.Command.RelayCommand(Search);
        }

        public ICommand CommandEdit { set; get; }
        public ICommand CommandSearch { set; get; }

        private void Search()
        {
            try
            {
                List<DataPrivilege> DataPrivilegeS = new List<DataPrivilege>();
                // A group admin sees only records of other users in the same group, never their
                // own; any other login sees every record.
                if (Global.IsGroupAdmin)
                {
                    DataPrivilegeS = Global.LanDBCommon.GetListBySQL<DataPrivilege>(string.Format("SELECT d.* FROM DataPrivilege d LEFT JOIN USER u ON u.id = d.userid where u.groupid = {0} and u.id <> {1}", Global.LoginUser.GroupID, Global.LoginUser.ID), "");
                }
                else
                {
                    DataPrivilegeS = Global.LanDBCommon.GetList<DataPrivilege>("", "");
                }
                List<Privilege> privilegeList = Global.LanDBCommon.GetList<Privilege>("", "");
                ObservableCollection<DataPrivilegeState> dataPrivilegeList = new ObservableCollection<DataPrivilegeState>();

                foreach (var DataPrivilege in DataPrivilegeS)
                {
                    // Uses the first Privilege row for the user; a user with no Privilege row is
                    // still listed, and only IsAdmin == true removes the row.
                    var privilage = privilegeList.FirstOrDefault(t => t.UserID == DataPrivilege.UserID);
                    if(privilage?.IsAdmin != true)
                    {
                        DataPrivilegeState DataPrivilegeState = new DataPrivilegeState();
                        DataPrivilegeState.ID = DataPrivilege.ID;
                        DataPrivilegeState.UserID = DataPrivilege.UserID;
                        DataPrivilegeState.UserName = userList.FirstOrDefault(t => t.ID == DataPrivilege.UserID)?.UserName;
                        // Member stores user IDs separated by commas; "3,7" becomes the names of
                        // users 3 and 7 joined by a comma, and an ID with no matching user adds
                        // null, which string.Join writes as an empty entry.
                        if (!string.IsNullOrWhiteSpace(DataPrivilege.Member))
                        {
                            List<string> m = new List<string>();
                            string[] member = DataPrivilege.Member.Split(',');
                            for (int i = 0; i < member.Length; i++)
                            {
                                string userid = member[i];
                                string name = userList.FirstOrDefault(t => t.ID == Convert.ToInt32(userid))?.UserName;
                                m.Add(name);
                            }
                            DataPrivilegeState.ValueMeber = string.Join(",", m);
                        }
                        // The raw ID string is kept beside the names so Edit can hand it to the
                        // SelectUser dialog.
                        DataPrivilegeState.Member = DataPrivilege.Member;
                        dataPrivilegeList.Add(DataPrivilegeState);
                    }
                }

                // Case-insensitive substring match on the user name, applied after all rows are
                // built, so an empty search box shows every row.
                if (!string.IsNullOrWhiteSpace(UserName))
                {
                    dataPrivilegeList = new ObservableCollection<DataPrivilegeState>(dataPrivilegeList.Where(t => t.UserName.ToLower().Contains(UserName.ToLower())));
                }
                // Going through the property raises change notification, so the bound list swaps
                // to the new collection.
                DataPrivilegeList = dataPrivilegeList;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        public void Edit()
        {
            try
            {
                if (SelectedDataPrivilege != null)
                {
                    selectUserForm = new SelectUser(SelectedDataPrivilege.Member, SelectedDataPrivilege.UserID, false, false);
                    selectUserForm.Owner = System.Windows.Application.Current.MainWindow;
                    // ShowDialog returns a nullable bool; only an explicit true saves the
                    // selection.
                    if (selectUserForm.ShowDialog().GetValueOrDefault())
                    {
                        string member = selectUserForm.SelectedUser;
                        // Reloads the stored record by ID so the update is made on a database
                        // entity, not on the view row.
                        var dataPrivilege = Global.LanDBCommon.GetList<DataPrivilege>("", "").FirstOrDefault(t => t.ID == SelectedDataPrivilege.ID);
                        dataPrivilege.Member = member;
                        Global.LanDBCommon.Update(dataPrivilege, "");
                        // Rebuilds the rows so the member names shown match the saved IDs.
                        Search();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        public void Init()
        {
            try
            {
                userList = Global.LanDBCommon.GetList<User>("", "");
                List<DataPrivilege> DataPrivilegeS = Global.LanDBCommon.GetList<DataPrivilege>("", "");
                // Count check before scanning: with 10 users and 8 records, the loop inserts a
                // record for each of the 2 users that have none.
                if (userList.Count!= DataPrivilegeS.Count)
                {
                    foreach (var item in userList)
                    {
                        if (!DataPrivilegeS.Any(t => t.UserID == item.ID))
                        {
                            // The new record carries only UserID, so Search shows it with no
                            // member names until it is edited.
                            DataPrivilege DataPrivilege = new DataPrivilege();
                            DataPrivilege.UserID = item.ID;
                            Global.LanDBCommon.Insert(DataPrivilege, "", false);
                        }
                    }
                }
                Search();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        #region 属性
        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }

        public DataPrivilegeState SelectedDataPrivilege
        {
            get { return selectedDataPrivilege; }
            set { selectedDataPrivilege = value; RaisePropertyChanged("SelectedDataPrivilege"); }
        }

        public ObservableCollection<DataPrivilegeState> DataPrivilegeList
        {
            get { return dataPrivilegeList; }
            set { dataPrivilegeList = value; RaisePropertyChanged("DataPrivilegeList"); }
        }
        #endregion
    }
}
