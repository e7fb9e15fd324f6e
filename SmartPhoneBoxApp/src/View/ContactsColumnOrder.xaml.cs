/*
 * Code-behind for the contacts column-order dialog. The constructor takes the
 * ContactsColumnOrderViewModel from the DataContext that InitializeComponent sets up and gives it
 * a reference back to this window, and the view model's Init runs on Loaded. A left-button press
 * drags the window, Escape cancels through DialogResult, and the cancel button closes it.
 */
using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ContactsColumnOrder.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsColumnOrder : Window
    {
        private ContactsColumnOrderViewModel _viewModel;
        public ContactsColumnOrder()
        {
            InitializeComponent();
            MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            // If the DataContext is not a ContactsColumnOrderViewModel, the as-cast yields null
            // and the next line throws.
            _viewModel = DataContext as ContactsColumnOrderViewModel;
            _viewModel._view = this;
        }
        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // pressed, and the empty catch ignores that.
                this.DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Setting DialogResult closes the window, and is only valid when the window was
                // opened with ShowDialog.
                DialogResult = false;
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Init();
        }
    }
}
