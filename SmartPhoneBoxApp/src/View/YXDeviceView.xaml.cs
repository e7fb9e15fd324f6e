namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// YXDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class YXDeviceView : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Only builds the XAML layout; there is no other code-behind.
        /// </summary>
        public YXDeviceView()
        {
            InitializeComponent();
        }
    }
}
