using CommonServiceLocator;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SIMCBBindingView.xaml 的交互逻辑：SIM 卡箱与设备绑定；ShowDialog() 为 true 时调用方从 _viewModel 读两个选择
    /// </summary>
    public partial class SIMCBBindingView : Window
    {
        public SIMCBBindingViewModel _viewModel;

        /// <param name="simCBName">预选的 SIM 卡箱名，空为不选</param>
        /// <param name="deviceName">预选的设备名，空为不选</param>
        public SIMCBBindingView(string simCBName, string deviceName)
        {
            InitializeComponent();
            _viewModel = ServiceLocator.Current.GetInstance<SIMCBBindingViewModel>();
            _viewModel._view = this;
            _viewModel.Init(simCBName, deviceName);
            this.DataContext = _viewModel;
        }
    }
}
