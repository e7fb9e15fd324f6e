/*
 * Drives a privilege management screen: it lists users filtered by group and name, opens a
 * per-user privilege editor, and copies one set of privilege flags onto every checked user. The
 * constructor binds the commands and loads the group list. Init must be called separately to set
 * the visibility and group-admin flags. Search rebuilds UserList from the database. SelectAll,
 * SelectUnAll and ImportModel then work on the IsCheck flags of the users in that list, so
 * ImportModel has nothing to act on until a search has filled UserList.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using static SmartPhoneBoxApp.Common.Config;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    /// <summary>
    /// Backs the privilege management view; every command body catches and logs its own exceptions,
    /// so a failing database call leaves the current lists unchanged rather than closing the
    /// screen.
    /// </summary>
    public class PrivilegeManagementViewModel : ViewModelBase
    {
        public PrivilegeManagementViewModel()
        {
            CommandSearch = new RelayCommand(() =>
            {
                Search();
            });
            CommandEdit = new RelayCommand(() =>
            {
                Edit();
            });
            CommandEditPrivilegeModel = new RelayCommand(EditPrivilegeModel);
            CommandSelectAll = new RelayCommand(SelectAll);
            CommandSelectUnAll = new RelayCommand(SelectUnAll);
            CommandImportModel = new RelayCommand(ImportModel);

            // Loading groups here means the group selector is filled before the view first binds;
            // the user list stays null until Search runs.
            InitGroupList();
        }

        #region 字段
        /// <summary>
        /// Holds the real groups plus the two synthetic entries that InitGroupList puts in front of
        /// them.
        /// </summary>
        private ObservableCollection<UserGroup> groupList;//分组列表
        private UserGroup selectedGroup;//被选择分组
        string userName = string.Empty;
        private User selectedUser;//被选中用户
        private ObservableCollection<User> userList;//用户列表
        /// <summary>
        /// Set by Init from DiyConfigInfo.diyprivilege, so it is default until Init runs.
        /// </summary>
        private Visibility privilegeModelEnable;
        private bool groupAdminUnEnable;
        #endregion

        #region 命令
        public ICommand CommandSearch { get; set; }
        public ICommand CommandEdit { get; set; }

        public ICommand CommandEditPrivilegeModel { get; set; }
        public ICommand CommandSelectAll { get; set; }
        public ICommand CommandSelectUnAll { get; set; }
        public ICommand CommandImportModel { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 查询分组数据
        /// </summary>
        private void InitGroupList()
        {
            try
            {
                // Remembers the current selection by id so that it survives the list being
                // rebuilt; -1 also matches the synthetic entry added below.
                int selectedID = -1;
                if (SelectedGroup != null)
                {
                    selectedID = SelectedGroup.id;
                }
                var list = Global.LanDBCommon.GetList<UserGroup>("", "");
                // Both synthetic entries go in at index 0, so the later insert comes first: the
                // final order is id -1, id 0, then the database groups.
                list.Insert(0, new UserGroup { id = 0, name = CommonExcute.GetStringByName("weifenzu") });
                list.Insert(0, new UserGroup { id = -1, name = CommonExcute.GetStringByName("suoyou") });
                GroupList = new ObservableCollection<UserGroup>(list);
                // If the previously selected group has since been deleted, no entry matches its
                // id, and the fallback below picks index 0, which is the id -1 entry.
                SelectedGroup = GroupList.FirstOrDefault(t => t.id == selectedID);
                if (SelectedGroup == null)
                {
                    SelectedGroup = GroupList[0];
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            try
            {
                // The template-editing control is hidden whenever diyprivilege is true and shown
                // otherwise.
                PrivilegeModelEnable = DiyConfigInfo.diyprivilege ? Visibility.Collapsed : Visibility.Visible;
                GroupAdminUnEnable = !Global.IsGroupAdmin;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        private void ImportModel()
        {
            try
            {
                // If Search has never run, UserList is null and Where throws; the catch below logs
                // the exception.
                var selectUserList = UserList.Where(t => t.IsCheck).ToList();
                // The && short-circuits, so the confirmation box appears only when at least one
                // user is checked; with none checked, nothing is shown at all.
                if (selectUserList.Count > 0 && MessageBox.Show(CommonExcute.GetStringByName("shifouyinyongmubanquanxian"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // Loads every privilege row and keeps only those belonging to checked users,
                    // matched on Privilege.UserID equal to User.ID.
                    var privilegeList = Global.LanDBCommon.GetList<Privilege>("", "").Where(t => selectUserList.Any(p => p.ID == t.UserID)).ToList();
                    foreach (var item in selectUserList)
                    {
                        var privilege = privilegeList.FirstOrDefault(t => t.UserID == item.ID);
                        // A checked user with no privilege row is skipped, not created, yet the
                        // completion message below is still shown.
                        if (privilege != null)
                        {
                            privilege.IsDeleteSMS = PrivilegeModel.IsDeleteSMS;
                            privilege.IsDeleteCallLog = PrivilegeModel.IsDeleteCallLog;
                            privilege.IsDeleteContacts = PrivilegeModel.IsDeleteContacts;
                            privilege.IsImportContacts = PrivilegeModel.IsImportContacts;
                            privilege.IsLookAllContacts = PrivilegeModel.IsLookAllContacts;
                            privilege.IsChangeContactsColumn = PrivilegeModel.IsChangeContactsColumn;
                            privilege.IsSendSMS = PrivilegeModel.IsSendSMS;
                            privilege.IsAddGroup = PrivilegeModel.IsAddGroup;
                            privilege.IsEditGroup = PrivilegeModel.IsEditGroup;
                            privilege.IsDeleteGroup = PrivilegeModel.IsDeleteGroup;
                            privilege.IsEditContacts = PrivilegeModel.IsEditContacts;
                            privilege.IsLookAllSMS = PrivilegeModel.IsLookAllSMS;
                            privilege.IsLookAllCallLog = PrivilegeModel.IsLookAllCallLog;
                            privilege.IsAdmin = PrivilegeModel.IsAdmin;
                            privilege.IsLookHideNumber = PrivilegeModel.IsLookHideNumber;
                            privilege.IsPlayRecord = PrivilegeModel.IsPlayRecord;
                            privilege.IsExportRecord = PrivilegeModel.IsExportRecord;
                            privilege.IsExportCall = PrivilegeModel.IsExportCall;
                            privilege.IsAddCallNumber = PrivilegeModel.IsAddCallNumber;
                            privilege.IsDeleteCallNumber = PrivilegeModel.IsDeleteCallNumber;
                            privilege.IsCallInRecord = PrivilegeModel.IsCallInRecord;
                            privilege.IsCallOutRecord = PrivilegeModel.IsCallOutRecord;
                            privilege.IsHandRecord = PrivilegeModel.IsHandRecord;
                            privilege.IsReadSMS = PrivilegeModel.IsReadSMS;
                            privilege.IsContactsReturn = PrivilegeModel.IsContactsReturn;
                            privilege.IsContactsAutoReturn = PrivilegeModel.IsContactsAutoReturn;
                            // Each user is written with its own Update call, so an exception
                            // part-way through leaves the earlier users already changed.
                            Global.LanDBCommon.Update(privilege, "");
                        }
                    }
                    MessageBox.Show(CommonExcute.GetStringByName("wancheng"));
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        private void SelectAll()
        {
            try
            {
                foreach (var item in UserList)
                {
                    item.IsCheck = true;
                }
                // The users are the same objects, now flagged; wrapping them in a new collection
                // raises a UserList change so bound views read the new IsCheck values again.
                UserList = new ObservableCollection<User>(UserList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        private void SelectUnAll()
        {
            try
            {
                foreach (var item in UserList)
                {
                    item.IsCheck = false;
                }
                // Rebuilt for the same reason as in SelectAll, so the cleared checks show up in
                // the view.
                UserList = new ObservableCollection<User>(UserList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 分组列表
        /// </summary>
        public ObservableCollection<UserGroup> GroupList
        {
            get { return groupList; }
            set
            {
                groupList = value;
                RaisePropertyChanged("GroupList");
            }
        }

        /// <summary>
        /// 被选择分组
        /// </summary>
        public UserGroup SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }

        /// <summary>
        /// 用户名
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

        /// <summary>
        /// 被选中用户
        /// </summary>
        public User SelectedUser
        {
            get { return selectedUser; }
            set
            {
                selectedUser = value;
                RaisePropertyChanged("SelectedUser");
            }
        }
        /// <summary>
        /// 用户列表
        /// </summary>
        public ObservableCollection<User> UserList
        {
            get { return userList; }
            set
            {
                userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Bound to the visibility of the template controls; see Init for how it is set.
        /// </summary>
        public Visibility PrivilegeModelEnable
        {
            get { return privilegeModelEnable; }
            set
            {
                privilegeModelEnable = value;
                RaisePropertyChanged("PrivilegeModelEnable");
            }
        }

        private void EditPrivilegeModel()
        {
            try
            {
                // Opens the same editor that Edit uses, but passes -2 where Edit passes a user ID.
                // ShowDialog blocks until the editor closes, with the main window as its owner.
                PrivilegeEdit view = new PrivilegeEdit(-2);
                view.Owner = Application.Current.MainWindow;
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        #endregion

        /// <summary>
        /// 编辑用户权限
        /// </summary>
        public void Edit()
        {
            try
            {
                // With no user selected the command does nothing. The list is not reloaded after
                // the dialog closes.
                if (SelectedUser != null)
                {
                    PrivilegeEdit view = new PrivilegeEdit(SelectedUser.ID);
                    view.Owner = Application.Current.MainWindow;
                    view.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one logs only the exception message.
                CommonExcute.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 查询操作
        /// </summary>
        public void Search()
        {
            try
            {
                var userList = new List<User>();
                // A group admin sees only the users of their own group, and never themselves.
                // Everyone else gets every user row.
                if (Global.IsGroupAdmin)
                {
                    userList = Global.LanDBCommon.GetListBySQL<User>($"select * from user where groupid = {Global.LoginUser.GroupID} and id <> {Global.LoginUser.ID}", "");
                }
                else
                {
                    userList = Global.LanDBCommon.GetList<User>("", "");
                }
                if (!string.IsNullOrWhiteSpace(UserName))
                {
                    // The match is a case-insensitive substring test: "li" matches both "Li" and
                    // "Bailin".
                    userList = userList.Where(t => t.UserName.ToLower().Contains(UserName.ToLower())).ToList();
                }

                // The id -1 entry means no group filter. The id 0 entry keeps only users whose
                // GroupID is 0.
                if (SelectedGroup != null && SelectedGroup.id != -1)
                {
                    userList = userList.Where(t => t.GroupID == SelectedGroup.id).ToList();
                }
                var group = Global.LanDBCommon.GetList<UserGroup>("", "");
                foreach (var item in userList)
                {
                    // A user whose GroupID has no matching group row, for example 7 after group 7
                    // was deleted, gets the same label as the id 0 entry.
                    item.GroupName = group.FirstOrDefault(t => t.id == item.GroupID)?.name;
                    if (string.IsNullOrWhiteSpace(item.GroupName))
                    {
                        item.GroupName = CommonExcute.GetStringByName("weifenzu");
                    }
                }
                var userCollection = new ObservableCollection<User>(userList);
                UserList = userCollection;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 组管理员不能修改
        /// </summary>
        public bool GroupAdminUnEnable
        {
            // Set by Init to the inverse of Global.IsGroupAdmin, so a group admin gets false here.
            get { return groupAdminUnEnable; }
            set
            {
                groupAdminUnEnable = value;
                RaisePropertyChanged("GroupAdminUnEnable");
            }
        }
    }
}
