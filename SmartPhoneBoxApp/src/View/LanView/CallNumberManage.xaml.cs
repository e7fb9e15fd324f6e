using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// CallNumberManage.xaml 的交互逻辑
    /// </summary>
    public partial class CallNumberManage : UserControl
    {
        public CallNumberManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Searches on every Loaded event, so each time the control is shown again the list
        /// refreshes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as CallNumberManageViewModel)?.Search();
        }
    }
}
