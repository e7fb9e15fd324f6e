using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// UserGroupManage.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupManage : Window
    {
        private UserGroupManageViewModel _viewModel;

        public UserGroupManage()
        {
            InitializeComponent();
            _viewModel = DataContext as UserGroupManageViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the list when the window opens; this is a no-op without the expected view
            // model.
            _viewModel?.Search();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click edits through the view model if one is present.
            _viewModel?.Edit();
        }
    }
}
