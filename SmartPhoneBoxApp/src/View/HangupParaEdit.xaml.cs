using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// HangupParaEdit.xaml 的交互逻辑：新增或修改一条挂机关键词
    /// </summary>
    public partial class HangupParaEdit : Window
    {
        public HangupParaEdit(HangupPara model, EditType type)
        {
            InitializeComponent();
            HangupParaEditViewModel viewModel = this.DataContext as HangupParaEditViewModel;
            viewModel.EditForm = this;
            viewModel.Type = type;
            // A null model means a new entry. ID falls back to 0, and state and content to null.
            viewModel.ID = model?.id ?? 0;
            viewModel.State = model?.state;
            viewModel.Content = model?.content;
        }
    }
}
