using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SpeechRecognActionEdit.xaml 的交互逻辑：编辑一条语音识别动作，model 为 null 时新增
    /// </summary>
    public partial class SpeechRecognActionEdit : Window
    {
        public SpeechRecognActionEdit(SpeechRegcognAction model)
        {
            InitializeComponent();
            // The view model comes from the XAML DataContext; Model and Form are set before Init.
            SpeechRecognActionEditViewModel viewModel = this.DataContext as SpeechRecognActionEditViewModel;
            viewModel.Model = model;
            viewModel.Form = this;
            viewModel.Init();
        }
    }
}
