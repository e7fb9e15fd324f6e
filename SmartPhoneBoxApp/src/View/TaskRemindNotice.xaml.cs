using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// TaskRemindNotice.xaml 的交互逻辑：任务提醒到时弹出的通知
    /// </summary>
    public partial class TaskRemindNotice : Window
    {
        public TaskRemindNotice(TaskRemindModel model)
        {
            InitializeComponent();
            // The view model comes from the XAML DataContext; _view and model are set before Init.
            TaskRemindNoticeViewModel viewModel = this.DataContext as TaskRemindNoticeViewModel;
            viewModel._view = this;
            viewModel.model = model;
            viewModel.Init();
        }
    }
}
