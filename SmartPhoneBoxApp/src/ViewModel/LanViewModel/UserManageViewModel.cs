using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    /// <summary>
    /// Lists users filtered by name and group, and opens the group manager. GroupList carries two
    /// entries that are not stored groups: id -1 and id 0.
    /// </summary>
    public class UserManageViewModel:ViewModelBase
    {
        public UserManageViewModel()
        {
            CommandSearch = new RelayCommand(() => { Search(); });
            CommandUserAdd = new RelayCommand(() => { UserAdd(); });
            CommandUserEdit = new RelayCommand(() => { UserEdit(); });
            CommandUserDelete = new RelayCommand(() => { UserDelete(); });
            CommandUserGroup = new RelayCommand(UserGroup);
            // The group filter is filled before any Search, so SelectedGroup already points at the
            // id -1 entry and the first Search is unfiltered by group.
            InitGroupList();
        }

        #region
        //添加
        public ICommand CommandUserAdd { get; set; }
        //编辑
        public ICommand CommandUserEdit { get; set; }
        //删除
        public ICommand CommandUserDelete { get; set; }
        //查询
        public ICommand CommandSearch { get; set; }
        //用户分组管理
        public ICommand CommandUserGroup { get; set; }
        private void UserGroup()
        {
            try
            {
                UserGroupManage editForm = new UserGroupManage();
                editForm.Owner = Application.Current.MainWindow;
                editForm.ShowDialog();
                // Runs whatever the dialog result is, because groups may have been added, renamed
                // or removed inside it.
                InitGroupList();
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        #endregion
        #region
        private ObservableCollection<UserGroup> groupList;
        public ObservableCollection<UserGroup> GroupList
        {
            get { return groupList; }
            set { groupList = value;RaisePropertyChanged("GroupList"); }
        }
        private UserGroup selectedGroup;
        public UserGroup SelectedGroup
        {
            get { return selectedGroup; }
            set { selectedGroup = value;RaisePropertyChanged("SelectedGroup"); }
        }
         private string userName=string.Empty;
        public string UserName
        {
            get { return userName; }
            set { userName = value;RaisePropertyChanged("UserName"); }
        }

         private User selectedUser;
        public User SelectedUser
        {
            get { return selectedUser; }
            set { selectedUser = value;RaisePropertyChanged("SelectedUser"); }
        }
        private ObservableCollection<User> userList;
        public ObservableCollection<User> UserList
        {
            get { return userList; }
            set { userList = value;RaisePropertyChanged("UserList"); }
        }
        private bool groupAdminUnEnable;
        public bool GroupAdminUnEnable
        {
            get { return groupAdminUnEnable; }
            set { groupAdminUnEnable = value; RaisePropertyChanged("GroupAdminUnEnable"); }
        }
        #endregion

        private void UserAdd()
        {
            try
            {
                // -1 is passed in place of a user id here, while edits pass SelectedUser.ID. The
                // list is reloaded however the dialog closes.
                UserEdit userEdit = new UserEdit(-1);
                userEdit.Owner = Application.Current.MainWindow;
                userEdit.ShowDialog();
                Search();
            }
            catch (Exception)
            {
            }
        }
        public void UserEdit()
        {
            try
            {
                if (SelectedUser != null)
                {
                    UserEdit userEdit = new UserEdit(SelectedUser.ID);
                    userEdit.Owner = Application.Current.MainWindow;
                    userEdit.ShowDialog();
                    Search();
                }
            }
            catch (Exception)
            {
            }
        }
        private void UserDelete()
        {
            try
            {
                if (SelectedUser != null)
                {
                    MessageBoxResult result=MessageBox.Show(string.Format("{0} [{1}]?",CommonExcute.GetStringByName("shanchu"),SelectedUser.UserName),CommonExcute.GetStringByName("tishi"),MessageBoxButton.YesNo,MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Three separate calls: the user row, then its privilege rows, then its
                        // dataprivilege rows. If a later call throws, the earlier deletions remain
                        // and only the log records it.
                        Global.LanDBCommon.Delete<User>(SelectedUser);
                        // SelectedUser still holds its ID after the row is deleted, so the
                        // follow-up deletes can use it.
                        Global.LanDBCommon.ExecuteSql(string.Format("delete from privilege where userid = {0}", SelectedUser.ID));
                        Global.LanDBCommon.ExecuteSql(string.Format("delete from dataprivilege where userid = {0}", SelectedUser.ID));
                        Search();
                    }
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }

        public void Init()
        {
            try 
            {
                // Inverted flag for binding: true when the login is not a group admin.
                GroupAdminUnEnable = Global.IsGroupAdmin ? false : true;
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        public void Search()
        {
            try
            {
                List<User> users = new List<User>();
                if (Global.IsGroupAdmin)
                {
                    // A group admin sees only users of their own group, and never their own
                    // account. Everyone else starts from all users.
                    users = Global.LanDBCommon.GetListBySQL<User>(string.Format("select * from user where groupid = {0} and id <> {1}", Global.LoginUser.GroupID, Global.LoginUser.ID));
                }
                else
                {
                    users = Global.LanDBCommon.GetList<User>();
                }
                if (!string.IsNullOrWhiteSpace(UserName))
                {
                    // Case-insensitive substring match. For example, "Li" matches "ALICE". A blank
                    // filter keeps every user.
                    users = users.Where(t => t.UserName.ToLower().Contains(UserName.ToLower())).ToList();
                }
                // Id -1 is the entry InitGroupList puts first, and it means no group filter. Id 0
                // keeps only users whose GroupID is 0.
                if (SelectedGroup != null && SelectedGroup.id != -1)
                {
                    users = users.Where(t => t.GroupID == SelectedGroup.id).ToList();
                }
                List<UserGroup> lstGroup = Global.LanDBCommon.GetList<UserGroup>("");
                foreach (User item in users)
                {
                    // A GroupID with no matching group, or a group with a blank name, gets the
                    // same label as the id 0 entry. Such users still do not pass an id 0 filter
                    // unless their GroupID is 0.
                    item.GroupName = lstGroup.FirstOrDefault(t => t.id == item.GroupID)?.name;
                    if (string.IsNullOrWhiteSpace(item.GroupName))
                    {
                        item.GroupName = CommonExcute.GetStringByName("weifenzu");
                    }
                }
                UserList = new ObservableCollection<User>(users);
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
           
        }
        /// <summary>
        /// Builds the filter list. Both inserts go to index 0, so the final order is [id -1, id 0,
        /// stored groups...]. With stored groups A and B, that gives [-1, 0, A, B].
        /// </summary>
        private void InitGroupList()
        {
            try
            {
                // The selection is remembered by id because the list is rebuilt with new
                // instances.
                int selectedID = -1;
                if(SelectedGroup!=null)
                {
                    selectedID = SelectedGroup.id;
                }
                List<UserGroup> userGroups= Global.LanDBCommon.GetList<UserGroup>("");
                userGroups.Insert(0, new UserGroup()
                {
                    id = 0,
                    name = CommonExcute.GetStringByName("weifenzu")
                });
                userGroups.Insert(0, new UserGroup()
                {
                    id = -1,
                    name = CommonExcute.GetStringByName("suoyou")
                });
                GroupList =new ObservableCollection<UserGroup> (userGroups);
                SelectedGroup = GroupList.FirstOrDefault(t => t.id == selectedID);
                if (SelectedGroup == null)
                {
                    // If the old selection was deleted, or nothing was selected, the filter falls
                    // back to index 0, the id -1 entry, which clears the group filter.
                    SelectedGroup = GroupList[0];
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
    }
}
