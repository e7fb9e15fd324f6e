using SmartPhoneBoxApp.ViewModel;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// Contacts.xaml 的交互逻辑
    /// </summary>
    public partial class Contacts : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; the grid is filled by the view model.
        /// </summary>
        public Contacts()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when DataContext is not a ContactsViewModel.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ContactsViewModel)?.EditContacts();
        }
    }
}
