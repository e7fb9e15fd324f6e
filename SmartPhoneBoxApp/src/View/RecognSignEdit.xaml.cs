using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// RecognSignEdit.xaml 的交互逻辑：编辑一个识别标记及其条件，model 为 null 时新增
    /// </summary>
    public partial class RecognSignEdit : Window
    {
        private RecognSignEditViewModel _viewModel;

        public RecognSignEdit(RecognSignModel model)
        {
            InitializeComponent();
            // The view model comes from the XAML DataContext; Form and Model must be assigned
            // before Init.
            _viewModel = this.DataContext as RecognSignEditViewModel;
            _viewModel.Form = this;
            _viewModel.Model = model;
            _viewModel.Init();
        }

        /// <summary>
        /// Double-clicking a grid row hands off to the view model's Edit.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Edit();
        }
    }
}
