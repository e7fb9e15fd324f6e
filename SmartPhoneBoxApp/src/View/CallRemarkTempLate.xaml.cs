using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CallRemarkTempLate.xaml 的交互逻辑：通话备注候选词（callremarktemplate）
    /// </summary>
    public partial class CallRemarkTempLate : Window
    {
        public CallRemarkTempLate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init on load fills the list. The cast assumes the XAML sets a
        /// CallRemarkTempLateViewModel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallRemarkTempLateViewModel).Init();
        }

        /// <summary>
        /// Double-click edits through the view model, with no null check on DataContext.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as CallRemarkTempLateViewModel).Edit();
        }
    }
}
