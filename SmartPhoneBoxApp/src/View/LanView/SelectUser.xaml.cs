using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// SelectUser.xaml 的交互逻辑
    /// </summary>
    public partial class SelectUser : Window
    {
        /// <summary>
        /// 选中的用户ID，逗号分隔；ShowDialog() 返回 true 后由调用方读取
        /// </summary>
        public string SelectedUser { get; set; }

        /// <param name="checkUser">已选用户ID，逗号分隔</param>
        /// <param name="notID">不包含的用户ID，-1 不排除</param>
        /// <param name="isFP">是否基础权限过滤</param>
        /// <param name="isShowPublic">是否显示公海池</param>
        public SelectUser(string checkUser, int notID, bool isFP, bool isShowPublic)
        {
            InitializeComponent();
            SelectUserViewModel viewModel = DataContext as SelectUserViewModel;
            if (viewModel != null)
            {
                viewModel._view = this;
                // Blank input gives an empty list; otherwise the IDs are split on commas without
                // trimming. Example: "3,7" gives ["3","7"].
                viewModel.CheckUserList = string.IsNullOrWhiteSpace(checkUser) ? new List<string>() : checkUser.Split(',').ToList();
                viewModel.notID = notID;
                viewModel.isFP = isFP;
                viewModel.isShowPublic = isShowPublic;
                // GroupAdminUnEnable is true exactly when Global.IsGroupAdmin is false.
                viewModel.GroupAdminUnEnable = !Global.IsGroupAdmin;
                // 清掉上次打开留下的列表，避免其勾选状态并入本次选择
                viewModel.SelectUserList = null;
                viewModel.UserName = string.Empty;
                // The group list loads last, after every filter above is set.
                viewModel.InitGroupList();
            }
        }
    }
}
