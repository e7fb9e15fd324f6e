using SmartPhoneBoxApp.ViewModel;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// PeripheralManage.xaml 的交互逻辑
    /// </summary>
    public partial class PeripheralManage : Infrastructure.NavigateUserControl
    {
        public PeripheralManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when DataContext is not a PeripheralManageViewModel.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as PeripheralManageViewModel)?.EditSIMCBBinding();
        }
    }
}
