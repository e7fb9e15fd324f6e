using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// RecognSignSet.xaml 的交互逻辑：识别标记列表
    /// </summary>
    public partial class RecognSignSet : Window
    {
        private RecognSignSetViewModel _viewModel;

        public RecognSignSet()
        {
            InitializeComponent();
            _viewModel = this.DataContext as RecognSignSetViewModel;
            // 打开编辑窗口时视图模型先隐藏本窗口
            _viewModel.Form = this;
            // The list is loaded once when the window is built, after Form is set.
            _viewModel.Search();
        }

        /// <summary>
        /// Double-clicking a row hands off to the view model's Edit.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Edit();
        }
    }
}
