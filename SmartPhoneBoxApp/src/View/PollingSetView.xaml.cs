using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// PollingSetView.xaml 的交互逻辑：设备轮询设置
    /// </summary>
    public partial class PollingSetView : Window
    {
        public PollingSetView()
        {
            InitializeComponent();
            // The view model comes from the DataContext set in XAML, so it exists only after
            // InitializeComponent.
            PollingSetViewModel viewModel = this.DataContext as PollingSetViewModel;
            // 保存后视图模型关闭本窗口
            viewModel._view = this;
            // _view is set before Init, so the view model already holds this window when Init
            // runs.
            viewModel.Init();
        }
    }
}
