/*
 * Code-behind for a borderless window that loads its list through the view model as soon as it is
 * built and hands all data work to that view model. Escape or the button closes it, dragging
 * anywhere moves it, double-clicking a border toggles maximize, and double-clicking a grid row
 * starts an edit.
 */
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SpeechRecognActionSet.xaml 的交互逻辑
    /// </summary>
    public partial class SpeechRecognActionSet : Window
    {
        private SpeechRecognActionSetViewModel _viewModel;

        public SpeechRecognActionSet()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            // The view model is the DataContext that InitializeComponent creates from the XAML. If
            // it were not this type, the as-cast gives null and the Search call below throws.
            _viewModel = this.DataContext as SpeechRecognActionSetViewModel;

            _viewModel.Search();
        }

        /// <summary>
        /// 按键处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer down, so the empty catch
                // swallows that and any other failure.
                this.DragMove();
            }
            catch { }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Edit();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a double-click toggles. A window in any state other than Normal, minimized
                // included, goes back to Normal.
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal)
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = WindowState.Normal;
                    }
                }
            }
            catch { }
        }
    }
}
