namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// AutoRepair.xaml 的交互逻辑
    /// </summary>
    public partial class AutoRepair : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public AutoRepair()
        {
            InitializeComponent();
        }
    }
}
