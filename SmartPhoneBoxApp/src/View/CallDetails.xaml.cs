using SmartPhoneBoxApp.ViewModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CallDetails.xaml 的交互逻辑：号码详情（联系人资料与通话记录）
    /// </summary>
    public partial class CallDetails : Window
    {
        /// <param name="phone">号码</param>
        /// <param name="isCalling">是否为正在通话的号码（可编辑本次通话备注）</param>
        public CallDetails(string phone, bool isCalling)
        {
            InitializeComponent();
            // DataContext comes from the XAML, so it exists only after InitializeComponent.
            CallDetailsViewModel viewModel = this.DataContext as CallDetailsViewModel;
            viewModel.callDetailsForm = this;
            viewModel.isCalling = isCalling;
            viewModel.ValuePhone = phone;
            viewModel.Phone = phone;
            // Init runs last so it sees the window, the calling flag and the phone set above.
            viewModel.Init();
        }
    }
}
