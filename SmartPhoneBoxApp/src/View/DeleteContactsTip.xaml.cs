using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// DeleteContactsTip.xaml 的交互逻辑：删除联系人确认，isDeleteContacts 表示同时清除相关通话记录
    /// </summary>
    public partial class DeleteContactsTip : Window
    {
        /// <summary>
        /// 是否同时清除相关通话记录
        /// </summary>
        public bool isDeleteContacts;

        /// <summary>
        /// The caller reads isDeleteContacts only when ShowDialog returns true.
        /// </summary>
        public DeleteContactsTip()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate box counts as false.
            isDeleteContacts = chkDeleteCallLog.IsChecked == true;
            DialogResult = true;
        }
    }
}
