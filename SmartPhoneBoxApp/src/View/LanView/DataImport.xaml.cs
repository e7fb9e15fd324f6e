using System.Windows.Controls;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// DataImport.xaml 的交互逻辑
    /// </summary>
    public partial class DataImport : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML; this page adds no code-behind logic.
        /// </summary>
        public DataImport()
        {
            InitializeComponent();
        }
    }
}
