namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CallNumber.xaml 的交互逻辑
    /// </summary>
    public partial class CallNumber : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public CallNumber()
        {
            InitializeComponent();
        }
    }
}
