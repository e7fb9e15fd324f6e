using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// DataPrivilegeManage.xaml 的交互逻辑
    /// </summary>
    public partial class DataPrivilegeManage : UserControl
    {
        private DataPrivilegeManageViewModel _viewModel;

        public DataPrivilegeManage()
        {
            InitializeComponent();
            // Captured once after the XAML loads; a later DataContext change is not picked up.
            _viewModel = DataContext as DataPrivilegeManageViewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional calls make both handlers no-ops without the expected view
            // model.
            _viewModel?.Init();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel?.Edit();
        }
    }
}
