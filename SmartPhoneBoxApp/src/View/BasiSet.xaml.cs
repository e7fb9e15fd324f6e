namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// BasiSet.xaml 的交互逻辑
    /// </summary>
    public partial class BasiSet : Infrastructure.NavigateUserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public BasiSet()
        {
            InitializeComponent();
        }
    }
}
