/*
 * Dialog-style window for task reminders that keeps a phone number in its view model and lets the
 * user edit rows, page through results and move or maximize the window. Escape and the button set
 * DialogResult to false, so the window has to be opened with ShowDialog, because setting
 * DialogResult on a window not shown as a dialog throws.
 */
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// TaskRemind.xaml 的交互逻辑
    /// </summary>
    public partial class TaskRemind : Window
    {
        private TaskRemindViewModel _viewModel;
        public TaskRemind()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            _viewModel = this.DataContext as TaskRemindViewModel;

            // An empty DiyPhone makes Window_Loaded skip the automatic Add.
            _viewModel.DiyPhone = string.Empty;
        }

        public TaskRemind(string diyPhone)
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            _viewModel = this.DataContext as TaskRemindViewModel;

            // The number is stored now but only used in Window_Loaded, so Add runs after the
            // window has loaded, not during construction.
            _viewModel.DiyPhone = diyPhone;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Null, empty or whitespace-only numbers open no add step.
            if (!string.IsNullOrWhiteSpace(_viewModel.DiyPhone))
            {
                _viewModel.Add(_viewModel.DiyPhone);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Edit();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }

        private void txtPageSize_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string size = txtPageSize.Text;
                // Text that StringIsNumber rejects is ignored, leaving PageSize and the results
                // unchanged. For example, entering "50" sets PageSize to 50 and searches again.
                if (CommonExcute.StringIsNumber(size))
                {
                    _viewModel.PageSize = Convert.ToInt32(size);
                    _viewModel.Search();
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 2)
                {
                    // A window in any state other than Normal, minimized included, returns to
                    // Normal.
                    this.WindowState = this.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                }
            }
            catch { }
        }
    }
}
