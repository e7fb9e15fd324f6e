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
    /// Edit dialog for one LAN user. An id of -1 means a new user.
    /// </summary>
    public class UserEditViewModel:ViewModelBase
    {
        public UserEditViewModel()
        {
            CommandSave = new RelayCommand(() => { Save(); });
        }

        private int ID;
        public void Init(int id, UserEdit userEdit)
        {
            try
            {
                // This is true when the logged-in user is not a group admin, the inverse of what
                // the name suggests.
                this.GroupAdminUnEnable = Global.IsGroupAdmin ? false : true;
                this.ID = id;
                this.userEdit = userEdit;
                List<UserGroup> userGroups = Global.LanDBCommon.GetList<UserGroup>("");
                // A placeholder group with id 0 is put first, so users without a group (GroupID 0)
                // still match an entry.
                userGroups.Insert(0, new UserGroup()
                {
                    id = 0,
                    name = CommonExcute.GetStringByName("weifenzu")
                });
                this.GroupList = new ObservableCollection<UserGroup>(userGroups);
                if (id != -1)
                {
                    User user = Global.LanDBCommon.GetList<User>().FirstOrDefault(t => t.ID == id);
                    if (user != null)
                    {
                        UserName = user.UserName;
                        // Both hold the stored value. Save compares them to tell whether the
                        // password was changed.
                        Password = user.Password;
                        EPassword = user.Password;
                        IsEnable = user.IsEnable;
                        Remark = user.Remark;
                        IsGroupAdmin = user.IsGroupAdmin;
                        SelectedGroup = GroupList.FirstOrDefault(t => t.id == user.GroupID);
                    }
                }
                else
                {
                    this.UserName = string.Empty;
                    this.Password = string.Empty;
                    this.EPassword = string.Empty;
                    this.IsEnable = true;
                    this.Remark = string.Empty;
                    this.IsGroupAdmin = false;
                    SelectedGroup = GroupList.FirstOrDefault(t => t.id == 0);
                }
                // A group admin always edits within their own group, which overrides the stored or
                // default group. If no group matches, the id 0 placeholder is used.
                if (Global.IsGroupAdmin)
                {
                    SelectedGroup = GroupList.FirstOrDefault(t => t.id == Global.LoginUser.GroupID);
                }
                if (SelectedGroup == null)
                {
                    SelectedGroup = GroupList.FirstOrDefault(t => t.id == 0);
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }

        public UserEdit userEdit { get; set; }
        #region
        //保存
        public ICommand CommandSave { get; set; }
        private bool SaveCheck()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password))
                {
                    MessageBox.Show(CommonExcute.GetStringByName("ltishi1"));
                    return false;
                }
                // The user's own record is excluded, so saving an unchanged name passes.
                if (Global.LanDBCommon.GetList<User>().Any(t => t.ID != this.ID && t.UserName == this.UserName))
                {
                    MessageBox.Show(CommonExcute.GetStringByName("ltishi2"));
                    return false;
                }
                return true;
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
                return false;
            }
        }
        private void Save()
        {
            try
            {
                if (SaveCheck())
                {
                    User user = new User();
                    user.ID = this.ID;
                    user.UserName = UserName;
                    // An untouched password keeps its stored value, and a changed one is stored as
                    // its MD5 hash. A new user has an empty EPassword and SaveCheck rejects an
                    // empty Password, so a new password is always hashed.
                    user.Password = EPassword == Password ? Password : CommonExcute.MD5Encry(Password);
                    user.IsEnable = IsEnable;
                    user.Remark = Remark;
                    user.GroupID = SelectedGroup != null ? SelectedGroup.id : 0;
                    user.IsGroupAdmin = IsGroupAdmin;
                    if (user.ID != -1)
                    {
                        Global.LanDBCommon.Update<User>(user);
                    }
                    else
                    {
                        Global.LanDBCommon.Insert<User>(user);
                        // This must run after Insert because it reads the users back from the
                        // database. The new User object still has ID -1, and only the stored row
                        // carries the real ID.
                        CreateTable();
                    }
                    // The window closes only after a successful save. On failure it stays open.
                    userEdit.Close();
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        /// <summary>
        /// Gives each user lacking one a default Privilege and DataPrivilege row. Users that
        /// already have them are left alone, so repeated calls add nothing.
        /// </summary>
        private void CreateTable()
        {
            try
            {
                List<User> lstUsers = Global.LanDBCommon.GetList<User>();
                List<Privilege> lstPrivileges = Global.LanDBCommon.GetList<Privilege>();
                List<DataPrivilege> lstDataPrivileges = Global.LanDBCommon.GetList<DataPrivilege>();
                foreach (User item in lstUsers)
                {
                    //权限
                    if (!lstPrivileges.Any(t =>t.UserID == item.ID))
                    {
                        Privilege privilege = new Privilege();
                        privilege.UserID = item.ID;
                        Global.LanDBCommon.Insert<Privilege>(privilege);
                    }
                    //数据权限
                    if (!lstDataPrivileges.Any(t => t.UserID == item.ID))
                    {
                        DataPrivilege dataPrivilege = new DataPrivilege();
                        dataPrivilege.UserID = item.ID;
                        Global.LanDBCommon.Insert<DataPrivilege>(dataPrivilege);
                    }

                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        #endregion

        #region
        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }
        private string password;
        public string Password
        {
            get { return password; }
            set { password = value; RaisePropertyChanged("Password"); }
        }
        private string ePassword;
        public string EPassword
        {
            get { return ePassword; }
            set { ePassword = value; RaisePropertyChanged("EPassword"); }
        }
        private bool isEnable;
        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; RaisePropertyChanged("IsEnable"); }
        }
        private string remark;
        public string Remark
        {
            get { return remark; }
            set { remark = value; RaisePropertyChanged("Remark"); }
        }
        private ObservableCollection<UserGroup> groupList;
        public ObservableCollection<UserGroup> GroupList
        {
            get { return groupList; }
            set { groupList = value; RaisePropertyChanged("GroupList"); }
        }
        private UserGroup selectedGroup;
        public UserGroup SelectedGroup
        {
            get { return selectedGroup; }
            set { selectedGroup = value; RaisePropertyChanged("SelectedGroup"); }
        }
        private bool isGroupAdmin;
        public bool IsGroupAdmin
        {
            get { return isGroupAdmin; }
            set { isGroupAdmin = value;RaisePropertyChanged("IsGroupAdmin"); }
        }
        private bool groupAdminUnEnable;
        public bool GroupAdminUnEnable
        {
            get { return groupAdminUnEnable; }
            set { groupAdminUnEnable = value; RaisePropertyChanged("GroupAdminUnEnable"); }
        }
        #endregion
    }
}
