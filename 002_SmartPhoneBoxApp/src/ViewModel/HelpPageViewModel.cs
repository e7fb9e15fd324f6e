using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 帮助: shows the program version and opens the problem report window.
    /// </summary>
    public class HelpPageViewModel : ViewModelBase
    {
        public HelpPageViewModel()
        {
            CommandSendProblem = new RelayCommand(SendProblem);
        }

        public ICommand CommandSendProblem { get; set; }

        public string SoftwareVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// 问题反馈
        /// </summary>
        private void SendProblem()
        {
            try
            {
                new SendProblem() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
