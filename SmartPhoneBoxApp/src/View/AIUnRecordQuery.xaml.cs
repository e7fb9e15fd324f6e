using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// AIUnRecordQuery.xaml 的交互逻辑：AI 未识别内容查询
    /// </summary>
    public partial class AIUnRecordQuery : Window
    {
        public AIUnRecordQuery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the search once on load so the grid is filled on open. The cast has no null check,
        /// so the XAML must supply an AIUnRecordQueryViewModel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as AIUnRecordQueryViewModel).CommandSearch.Execute(null);
        }

        /// <summary>
        /// Double-click is handed to the same view model; it fails if DataContext is another type.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as AIUnRecordQueryViewModel).ShowUnRecordMsgDial();
        }
    }
}
