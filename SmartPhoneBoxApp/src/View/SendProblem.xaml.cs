using SmartPhoneBoxApp.ViewModel;
using System;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SendProblem.xaml 的交互逻辑：问题反馈（描述、联系方式、附件）
    /// </summary>
    public partial class SendProblem : Window
    {
        private SendProblemViewModel _viewModel;

        public SendProblem()
        {
            InitializeComponent();
            _viewModel = this.DataContext as SendProblemViewModel;
            // 发送成功后视图模型关闭本窗口
            _viewModel.Form = this;
            // Lets the window drop its link from the view model once it is closed.
            this.Closed += Window_Closed;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // 视图模型是共用的，关闭后不再引用本窗口
            if (_viewModel.Form == this)
            {
                _viewModel.Form = null;
            }
        }
    }
}
