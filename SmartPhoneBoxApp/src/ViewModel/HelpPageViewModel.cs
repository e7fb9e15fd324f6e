using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 帮助: opens the problem report window (the view shows Global.SoftwareVersion).
    /// </summary>
    public class HelpPageViewModel : ViewModelBase
    {
        public HelpPageViewModel()
        {
            CommandSendProblem = new RelayCommand(SendProblem);
        }

        public ICommand CommandSendProblem { get; set; }

        /// <summary>
        /// 问题反馈
        /// </summary>
        private void SendProblem()
        {
            try
            {
                // The problem report window opens modal over the main window. Any exception from
                // creating or showing it is logged instead of reaching the command.
                new SendProblem() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
