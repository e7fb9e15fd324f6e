using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ContactsColumnEdit.xaml 的交互逻辑：联系人自定义列的增删改
    /// </summary>
    public partial class ContactsColumnEdit : Window
    {
        private ContactsColumnEditViewModel _viewModel;

        public ContactsColumnEdit()
        {
            InitializeComponent();
            _viewModel = this.DataContext as ContactsColumnEditViewModel;
            // The view model needs this window before Init runs.
            _viewModel._view = this;
            _viewModel.Init();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // _viewModel is only set in the constructor; a missing view model makes this throw.
            _viewModel.Edit();
        }
    }
}
