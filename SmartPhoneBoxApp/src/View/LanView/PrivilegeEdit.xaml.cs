using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// PrivilegeEdit.xaml 的交互逻辑
    /// </summary>
    public partial class PrivilegeEdit : Window
    {
        /// <param name="userID">用户ID，-2 为权限模板</param>
        public PrivilegeEdit(int userID)
        {
            // DataContext comes from the XAML, so Init must follow InitializeComponent. The window
            // is passed with the user ID.
            InitializeComponent();
            (DataContext as PrivilegeEditViewModel)?.Init(userID, this);
        }
    }
}
