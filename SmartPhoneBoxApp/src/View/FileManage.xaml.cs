using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// FileManage.xaml 的交互逻辑
    /// </summary>
    public partial class FileManage : Window
    {
        /// <summary>
        /// Constructor only loads the XAML; this window adds no code-behind logic.
        /// </summary>
        public FileManage()
        {
            InitializeComponent();
        }
    }
}
