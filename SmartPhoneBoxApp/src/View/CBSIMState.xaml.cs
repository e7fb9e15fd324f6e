namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CBSIMState.xaml 的交互逻辑
    /// </summary>
    public partial class CBSIMState : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public CBSIMState()
        {
            InitializeComponent();
        }
    }
}
