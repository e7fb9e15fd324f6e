/*
 * Backs a user-picker dialog. The caller fills the public fields (the view, the list of
 * already-checked IDs, the excluded id and the two filter flags) and then calls InitGroupList.
 * Choosing a group in the setter triggers Search, which runs on a background task. It first saves
 * the current checks into CheckUserList and then rebuilds SelectUserList through Init.
 * CheckUserList is the lasting selection: Init uses it to restore checks, and Enter merges the
 * visible checks into it before returning the IDs to the view as one comma-separated string.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    public class SelectUserViewModel : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// Set by the caller; Enter writes the result and the dialog result to it.
        /// </summary>
        public SelectUser _view;//界面
        /// <summary>
        /// Holds user IDs as strings. It must be set before Init or Enter runs, because both read
        /// it without a null check.
        /// </summary>
        public List<string> CheckUserList;//已选择人员列表
        /// <summary>
        /// -1 disables this exclusion; any other value is a user id left out of the list.
        /// </summary>
        public int notID;//不包含某项ID
        /// <summary>
        /// When true, Init adds the Global.UserMember condition for users who are not admins.
        /// </summary>
        public bool isFP;//是否基础权限过滤
        /// <summary>
        /// When true, Init puts an extra row with ID -2 at the top of the list.
        /// </summary>
        public bool isShowPublic;//是否显示公海池

        ObservableCollection<UserGroup> groupList;//分组列表
        UserGroup selectedGroup;//被选择分组
        string userName;//用户名
        ObservableCollection<SelectUserState> selectUserList;
        bool groupAdminUnEnable;
        #endregion

        public SelectUserViewModel()
        {
            CommandSearch = new RelayCommand(Search);
            CommandEnter = new RelayCommand(Enter);
            CommandSelectAll = new RelayCommand(SelectAll);
            CommandSelectUnAll = new RelayCommand(SelectUnAll);
        }

        #region 命令
        public ICommand CommandSearch { get; set; }
        public ICommand CommandEnter { get; set; }
        public ICommand CommandSelectAll { get; set; }
        public ICommand CommandSelectUnAll { get; set; }
        /// <summary>
        /// 全选
        /// </summary>
        void SelectAll()
        {
            try
            {
                // Copies SelectUserList into a new collection of the same items so that assigning
                // it raises SelectUserList and the view reads the changed checks; a null list
                // throws here and is logged.
                var list = new ObservableCollection<SelectUserState>(SelectUserList);
                foreach (var item in list)
                {
                    item.IsCheck = true;
                }
                SelectUserList = list;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        /// <summary>
        /// 全清
        /// </summary>
        void SelectUnAll()
        {
            try
            {
                var list = new ObservableCollection<SelectUserState>(SelectUserList);
                foreach (var item in list)
                {
                    item.IsCheck = false;
                }
                SelectUserList = list;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        /// <summary>
        /// 确定
        /// </summary>
        void Enter()
        {
            try
            {
                // Merges the visible checks first, so ticks made since the last search are not
                // lost.
                ResLoad();
                // For example, IDs "8" and "5" give "8,5"; with nothing checked the string is
                // empty.
                _view.SelectedUser = String.Join(",", CheckUserList);
                _view.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        /// <summary>
        /// 重置加载
        /// </summary>
        void ResLoad()
        {
            try
            {
                if (SelectUserList != null)
                {
                    foreach (var item in SelectUserList)
                    {
                        // Removing before a conditional re-add keeps each ID at most once and lets
                        // unticking drop it. IDs that are not in the current filtered list keep
                        // their earlier state.
                        CheckUserList.Remove(item.ID.ToString());
                        if (item.IsCheck)
                        {
                            CheckUserList.Add(item.ID.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
        void Search()
        {
            // The whole call returns at once. ResLoad runs on the worker, and Init then starts a
            // further task of its own.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ResLoad();
                    Init();
                }
                catch (Exception ex)
                {
                    // Exceptions are logged on the UI thread through the dispatcher, because the
                    // worker thread cannot touch the UI.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CommonExcute.WriteException(ex, null);
                    });
                }
            });
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化(表格)
        /// </summary>
        public void Init()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Every variant is an inner join on privilege that excludes rows with isadmin
                    // set, so a user without a privilege row is never listed.
                    string sql = "SELECT u.id,u.username,u.groupid FROM USER u JOIN privilege p ON u.id = p.userid WHERE p.isadmin = FALSE ";
                    // The four variants differ by two conditions: notID adds an exclusion of that
                    // id, and a group admin is limited to their own group and never sees
                    // themselves.
                    if (notID != -1)
                    {
                        if (Global.IsGroupAdmin)
                        {
                            sql = $"SELECT u.id,u.username,u.groupid FROM USER u JOIN privilege p ON u.id = p.userid WHERE p.isadmin = FALSE and u.id <> {notID} and u.groupid = {Global.LoginUser.GroupID} and u.id <> {Global.LoginUser.ID}";
                        }
                        else
                        {
                            sql = $"SELECT u.id,u.username,u.groupid FROM USER u JOIN privilege p ON u.id = p.userid WHERE p.isadmin = FALSE and u.id <> {notID}";
                        }
                    }
                    else if (Global.IsGroupAdmin)
                    {
                        sql = $"SELECT u.id,u.username,u.groupid FROM USER u JOIN privilege p ON u.id = p.userid WHERE p.isadmin = FALSE and u.groupid = {Global.LoginUser.GroupID} and u.id <> {Global.LoginUser.ID} ";
                    }
                    // Adds the base-permission filter for non-admins. Global.UserMember is
                    // inserted as a raw SQL condition; with no members no user is offered.
                    if (isFP && !Global.IsAdmin)
                    {
                        sql += string.IsNullOrWhiteSpace(Global.UserMember) ? " and FALSE" : $" and ({Global.UserMember})";
                    }
                    var dt = Global.LanDBCommon.GetDataTable(sql);
                    var group = Global.LanDBCommon.GetList<UserGroup>("", "");
                    ObservableCollection<SelectUserState> userList = new ObservableCollection<SelectUserState>();
                    foreach (DataRow item in dt.Rows)
                    {
                        var model = new SelectUserState();
                        // Restores earlier checks by comparing the id as text with the stored
                        // strings.
                        model.IsCheck = CheckUserList.Any(t => t == item["id"].ToString());
                        model.ID = Convert.ToInt32(item["id"]);
                        model.UserName = item["username"].ToString();
                        // An empty or null groupid becomes 0, so such users match the id 0 group
                        // entry.
                        model.GroupID = !string.IsNullOrWhiteSpace(item["groupid"].ToString()) ? Convert.ToInt32(item["groupid"]) : 0;
                        model.GroupName = group.FirstOrDefault(t => t.id == model.GroupID)?.name;
                        if (string.IsNullOrWhiteSpace(model.GroupName))
                        {
                            model.GroupName = CommonExcute.GetStringByName("weifenzu");
                        }
                        userList.Add(model);
                    }
                    // The name filter runs before the extra public row is inserted, so that row is
                    // never removed by name.
                    if (!string.IsNullOrWhiteSpace(UserName))
                    {
                        userList = new ObservableCollection<SelectUserState>(userList.Where(t => t.UserName.ToLower().Contains(UserName.ToLower())));
                    }


                    if (isShowPublic)
                    {
                        var publicModel = new SelectUserState();
                        publicModel.ID = -2;
                        publicModel.UserName = CommonExcute.GetStringByName("gonghaichi");
                        userList.Insert(0, publicModel);
                    }

                    // This group filter runs after the public row is inserted, so when a specific
                    // group is chosen the row stays only if its unset GroupID equals that group's
                    // id.
                    if (SelectedGroup != null && SelectedGroup.id != -1)
                    {
                        userList = new ObservableCollection<SelectUserState>(userList.Where(t => t.GroupID == SelectedGroup.id));
                    }
                    // Assigned from the worker thread, after the name and group filters have both
                    // been applied.
                    SelectUserList = userList;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CommonExcute.WriteException(ex, null);
                    });
                }
            });
        }
        /// <summary>
        /// 查询分组数据
        /// </summary>
        public void InitGroupList()
        {
            try
            {
                // Assigning SelectedGroup below calls Search. If the old id still matches, one
                // search runs. If it does not, FirstOrDefault assigns null, which skips the
                // search, and the fallback to index 0 (the id -1 entry) then runs it.
                int selectedID = -1;
                if (SelectedGroup != null)
                {
                    selectedID = SelectedGroup.id;
                }
                var list = Global.LanDBCommon.GetList<UserGroup>("", "");
                // Inserted in reverse, so the final order is id -1, id 0, then the database
                // groups.
                list.Insert(0, new UserGroup { id = 0, name = CommonExcute.GetStringByName("weifenzu") });
                list.Insert(0, new UserGroup { id = -1, name = CommonExcute.GetStringByName("suoyou") });
                GroupList = new ObservableCollection<UserGroup>(list);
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
                // Every non-null choice reloads the list. Search runs before the change
                // notification is raised, and assigning null clears the selection without a
                // reload.
                if (value != null)
                {
                    Search();
                }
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
                // Changing the name does not reload the list; the filter takes effect on the next
                // Search.
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public ObservableCollection<SelectUserState> SelectUserList
        {
            get { return selectUserList; }
            set
            {
                selectUserList = value;
                RaisePropertyChanged("SelectUserList");
            }
        }
        #endregion

        /// <summary>
        /// 组管理员不能修改
        /// </summary>
        public bool GroupAdminUnEnable
        {
            // Exposed with the same name as in the privilege screen; nothing in this class sets
            // it, so it stays false unless the caller sets it.
            get { return groupAdminUnEnable; }
            set
            {
                groupAdminUnEnable = value;
                RaisePropertyChanged("GroupAdminUnEnable");
            }
        }
    }
}
