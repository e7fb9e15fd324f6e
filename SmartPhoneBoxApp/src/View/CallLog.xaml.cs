namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CallLog.xaml 的交互逻辑
    /// </summary>
    public partial class CallLog : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public CallLog()
        {
            InitializeComponent();
        }
    }
}
