using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// RecognSignDetailEdit.xaml 的交互逻辑：编辑一个标记条件；ShowDialog() 为 true 时调用方从 _viewModel 读 Name/Min/Max
    /// </summary>
    public partial class RecognSignDetailEdit : Window
    {
        /// <summary>
        /// Public so the caller can read the edited values after the dialog closes.
        /// </summary>
        public RecognSignDetailEditViewModel _viewModel;

        public RecognSignDetailEdit(RecognSignDetailModel model)
        {
            InitializeComponent();
            // The view model is created by the XAML, so it is read after InitializeComponent, and
            // Form and Model are set before Init.
            _viewModel = this.DataContext as RecognSignDetailEditViewModel;
            _viewModel.Form = this;
            _viewModel.Model = model;
            _viewModel.Init();
        }
    }
}
