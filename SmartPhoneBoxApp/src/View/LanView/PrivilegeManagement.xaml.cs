using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// PrivilegeManagement.xaml 的交互逻辑
    /// </summary>
    public partial class PrivilegeManagement : UserControl
    {
        private PrivilegeManagementViewModel _viewModel;

        public PrivilegeManagement()
        {
            InitializeComponent();
            // Captured once after the XAML loads.
            _viewModel = DataContext as PrivilegeManagementViewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init precedes Search, and both rerun on every Loaded event.
            _viewModel?.Init();
            _viewModel?.Search();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel?.Edit();
        }
    }
}
