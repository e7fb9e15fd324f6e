using System;
using System.Linq;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// EasyAIWordView.xaml 的交互逻辑：编辑肯定词/否定词，每行一个；ShowDialog() 为 true 时由 WordContent 取回逗号分隔的关键词
    /// </summary>
    public partial class EasyAIWordView : Window
    {
        /// <summary>
        /// 逗号分隔的关键词（语音识别按逗号拆分）
        /// </summary>
        public string WordContent;

        /// <param name="type">0 肯定词，1 否定词</param>
        public EasyAIWordView(string title, string words, int type)
        {
            InitializeComponent();
            this.Title = title;
            // Null gives an empty box. Each comma becomes a line, so "a,b" shows as two lines.
            txtWords.Text = (words ?? string.Empty).Replace(",", Environment.NewLine);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Splits on line breaks and ASCII or full-width commas, trims, and drops blanks.
            // Example: "a，b\n\n c" gives "a,b,c".
            WordContent = string.Join(",", txtWords.Text.Split(new[] { '\r', '\n', ',', '，' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim()).Where(t => t.Length > 0));
            DialogResult = true;
        }
    }
}
