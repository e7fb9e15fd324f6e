using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// HangupParaSet.xaml 的交互逻辑：挂机关键词列表
    /// </summary>
    public partial class HangupParaSet : Window
    {
        public HangupParaSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast has no null check; the XAML must supply a HangupParaSetViewModel.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as HangupParaSetViewModel).Edit();
        }
    }
}
