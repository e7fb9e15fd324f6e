namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ReportCount.xaml 的交互逻辑
    /// </summary>
    public partial class ReportCount : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Only builds the XAML layout; there is no other code-behind.
        /// </summary>
        public ReportCount()
        {
            InitializeComponent();
        }
    }
}
