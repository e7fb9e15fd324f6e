using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// UserManage.xaml 的交互逻辑
    /// </summary>
    public partial class UserManage : UserControl
    {
        private UserManageViewModel _viewModel;

        public UserManage()
        {
            InitializeComponent();
            _viewModel = DataContext as UserManageViewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs before Search on every load. Both are skipped if DataContext is not a
            // UserManageViewModel.
            _viewModel?.Init();
            _viewModel?.Search();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel?.UserEdit();
        }
    }
}
