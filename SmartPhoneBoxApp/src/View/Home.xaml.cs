namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// Home.xaml 的交互逻辑
    /// </summary>
    public partial class Home : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public Home()
        {
            InitializeComponent();
        }
    }
}
