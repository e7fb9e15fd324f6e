/*
 * Creates the login window, passes it to the LoginViewModel set as its XAML DataContext, then
 * calls that model's Init.
 */
using System.Windows;
using SmartPhoneBoxApp.ViewModel;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// Login.xaml 的交互逻辑：网络版登录，成功时 LoginViewModel 设置 DialogResult = true
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
            var model = this.DataContext as LoginViewModel;
            // Set before Init, so the model already holds this window when Init runs.
            model.LoginFrom = this;
            model.Init();
        }
    }
}
