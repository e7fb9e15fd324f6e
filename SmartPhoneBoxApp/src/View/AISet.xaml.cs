namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// AISet.xaml 的交互逻辑
    /// </summary>
    public partial class AISet : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public AISet()
        {
            InitializeComponent();
        }
    }
}
