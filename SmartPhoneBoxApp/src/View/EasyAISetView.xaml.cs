using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// EasyAISetView.xaml 的交互逻辑：简易AI话术设置
    /// </summary>
    public partial class EasyAISetView : Window
    {
        public EasyAISetView()
        {
            InitializeComponent();
            // DataContext comes from the XAML, so it is read after InitializeComponent.
            EasyAISetViewModel viewModel = this.DataContext as EasyAISetViewModel;
            // 保存成功后视图模型以 DialogResult 关闭本窗口
            viewModel._view = this;
            // Init runs after _view is set.
            viewModel.Init();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // 关闭时停止试听
            CommonExcute.StopAudio();
        }
    }
}
