using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// RecordChangeString.xaml 的交互逻辑：显示录音转出的文字（或未识别的内容）
    /// </summary>
    public partial class RecordChangeString : Window
    {
        /// <param name="content">要显示的文字</param>
        /// <param name="title">标题，空时用默认标题</param>
        public RecordChangeString(string content, string title)
        {
            InitializeComponent();
            txtContent.Text = content;
            // A null or empty title keeps the title set in the XAML.
            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }
        }
    }
}
