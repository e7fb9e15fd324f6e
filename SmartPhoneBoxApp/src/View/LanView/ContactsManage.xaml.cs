using SmartPhoneBoxApp.ViewModel.LanViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// ContactsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsManage : UserControl
    {
        public ContactsManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init runs on every Loaded event, not only the first.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ContactsManageViewModel)?.Init();
        }
    }
}
