namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SMSManage.xaml 的交互逻辑
    /// </summary>
    public partial class SMSManage : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Only builds the XAML layout; there is no other code-behind.
        /// </summary>
        public SMSManage()
        {
            InitializeComponent();
        }
    }
}
