/*
 * Code-behind for a window that shows a paged grid through a view model taken from its
 * DataContext; it initializes that model, lets the window be dragged or maximized, applies a typed
 * page size, and opens editing on double-click.
 */
using SmartPhoneBoxApp.Common;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// HmdManage.xaml 的交互逻辑
    /// </summary>
    public partial class HmdManage : System.Windows.Window
    {
        SmartPhoneBoxApp.ViewModel.HmdManageViewModel _viewModel;

        public HmdManage()
        {
            InitializeComponent();
            this.Owner = (System.Windows.Window)App.main;
            // The XAML loaded by InitializeComponent must set this DataContext, or the cast gives
            // null and Init fails.
            _viewModel = this.DataContext as SmartPhoneBoxApp.ViewModel.HmdManageViewModel;

            _viewModel.Init();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is already released, so errors here are
            // swallowed.
            try
            {
                if (e.ClickCount == 2)
                    this.WindowState = WindowState == System.Windows.WindowState.Normal ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
                this.DragMove();
            }
            catch
            {
            }
        }

        private void TxtPageSize_KeyDown(object sender, KeyEventArgs e)
        {
            // The new page size takes effect only on Enter, and only when the text passes the
            // numeric check.
            if (e.Key == Key.Return && CommonExcute.StringIsNumber(txtPageSize.Text))
            {
                _viewModel.PageSize = System.Convert.ToInt32(txtPageSize.Text);
                _viewModel.Search();
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Edit();
        }
    }
}
