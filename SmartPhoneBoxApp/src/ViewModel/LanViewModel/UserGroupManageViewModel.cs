using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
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
    /// Lists the user groups and adds, renames and deletes them. Every change is followed by
    /// Search, which re-reads all groups, so GroupList always holds fresh instances from the
    /// database.
    /// </summary>
    public class UserGroupManageViewModel:ViewModelBase
    {
        public UserGroupManageViewModel()
        {
            CommandAdd = new RelayCommand(Add);
            CommandEdit = new RelayCommand(Edit);
            CommandDelete = new RelayCommand(Delete);
            CommandDeleteSelected = new RelayCommand(DeleteSelected);
        }
        #region
        //新增
        public ICommand CommandAdd { get; set; }
        //修改
        public ICommand CommandEdit { get; set; }
        //删除
        public ICommand CommandDelete { get; set; }
        //删除选中
        public ICommand CommandDeleteSelected { get; set; }
        private void DeleteSelected()
        {
            try
            {
                // Only rows whose IsChcek flag is true are taken. With none checked, nothing
                // happens and no prompt is shown.
                List<UserGroup> selectedItems = this.GroupList.Where(t => t.IsChcek == true).ToList();
                if (selectedItems.Count > 0)
                {
                    MessageBoxResult result = MessageBox.Show(CommonExcute.GetStringByName("quedingshanchufenzuma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        // Groups are deleted one call at a time. If one delete throws, the earlier
                        // ones stay deleted, Search is skipped and the list keeps showing the
                        // removed rows until the next refresh.
                        foreach (UserGroup item in selectedItems)
                        {
                            Global.LanDBCommon.Delete(item);
                        }
                        Search();
                    }
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        private void Add()
        {
            try
            {
                // Null means a new group with no starting name. Edit passes the current name
                // instead.
                UserGroupEdit editForm = new UserGroupEdit(null);
                editForm.Owner = Application.Current.MainWindow;
                if (editForm.ShowDialog() == true)
                {
                    // A name already in the loaded list is dropped silently after the dialog
                    // closes. The match is exact and case-sensitive, and it relies on Search
                    // having filled GroupList.
                    if (!this.GroupList.Any(t => t.name == editForm.groupName))
                    {
                        UserGroup group = new UserGroup();
                        group.name = editForm.groupName;
                        Global.LanDBCommon.Insert<UserGroup>(group);
                        Search();
                    }
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        public void Edit()
        {
            try
            {
                if (SelectedGroup != null)
                {
                    UserGroupEdit editForm = new UserGroupEdit(SelectedGroup.name);
                    editForm.Owner = Application.Current.MainWindow;
                    if (editForm.ShowDialog() == true)
                    {
                        // The group being edited is in GroupList too, so saving its unchanged name
                        // matches itself and nothing is written.
                        if (!this.GroupList.Any(t => t.name == editForm.groupName))
                        {
                            // The name is written to the selected instance only after the
                            // duplicate check passes, so a cancelled or rejected edit leaves it
                            // untouched.
                            SelectedGroup.name = editForm.groupName;
                            Global.LanDBCommon.Update(SelectedGroup);
                            // Search replaces every instance, so SelectedGroup afterwards refers
                            // to an object that is no longer in GroupList.
                            Search();
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        private void Delete()
        {
            try
            {
                if (SelectedGroup != null)
                {
                    MessageBoxResult result = MessageBox.Show(CommonExcute.GetStringByName("quedingshanchufenzuma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        Global.LanDBCommon.Delete(SelectedGroup);
                        Search();
                    }
                }
            }
            catch (Exception EX)
            {
                CommonExcute.WriteException(EX);
            }
        }
        //查询
        public void Search()
        {
            try
            {
                // The whole collection is replaced rather than refilled. The setter's change
                // notification is what makes bound views pick up the new list.
                GroupList = new ObservableCollection<UserGroup>(Global.LanDBCommon.GetList<UserGroup>());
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
            set { groupList = value; RaisePropertyChanged("GroupList"); }
        }
        private UserGroup selectedGroup;
        public UserGroup SelectedGroup
        {
            get { return selectedGroup; }
            set { selectedGroup = value; RaisePropertyChanged("SelectedGroup"); }
        }
        #endregion
    }
}
