/*
 * Settings page that, while it is being built, hides its switch text and button when the lanconfig
 * table marks the program as LAN-only, and opens hyperlink targets as external processes.
 */
using SmartPhoneBoxApp.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SystemSet.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSet : Infrastructure.NavigateUserControl
    {
        public SystemSet()
        {
            InitializeComponent();

            string sql = "select islanonly from lanconfig";
            // Only the first cell of the first row is read, so lanconfig must hold at least one
            // row or this constructor throws. Any value other than "1" leaves both controls
            // visible.
            if (SQLiteCommon.GetDataTableBySql(sql).Rows[0][0].ToString() == "1")
            {
                tbSwitch.Visibility = Visibility.Collapsed;
                btSwitch.Visibility = Visibility.Collapsed;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The hyperlink's NavigateUri is started as a process, and any failure is logged
                // through WriteException instead of being raised.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri));
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
