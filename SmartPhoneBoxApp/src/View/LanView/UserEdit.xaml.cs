using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// UserEdit.xaml 的交互逻辑
    /// </summary>
    public partial class UserEdit : Window
    {
        private UserEditViewModel _viewModel;

        /// <param name="id">用户ID，-1 为新增</param>
        public UserEdit(int id)
        {
            InitializeComponent();
            _viewModel = DataContext as UserEditViewModel;
            if (_viewModel != null)
            {
                // Init must run first so Password holds the loaded value, or null for a new user.
                _viewModel.Init(id, this);
                // PasswordBox 不能绑定，密码在此交给视图模型
                txtPassword.Password = _viewModel.Password ?? string.Empty;
            }
        }

        private void TxtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Copies every change back, so the view model always holds the box's current
                // password.
                _viewModel.Password = txtPassword.Password;
            }
        }
    }
}
