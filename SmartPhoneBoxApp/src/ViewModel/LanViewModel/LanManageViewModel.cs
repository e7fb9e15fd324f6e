/*
 * Acts as the navigator of the LAN management area: each of six commands creates a new page and
 * makes it the only child of the PageControls grid. PageControls is a public field set from
 * outside, and it must be assigned before any command runs, or the resulting exception is only
 * logged. Each command builds a fresh page instance, so the state of the page shown before is
 * discarded.
 */
using GalaSoft.MvvmLight;
using SmartPhoneBoxApp.Common;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    /// <summary>
    /// 局域网管理
    /// </summary>
    public class LanManageViewModel : ViewModelBase
    {
        /// <summary>
        /// Host grid for the active page, assigned by the owning view; this class only clears and
        /// fills its Children.
        /// </summary>
        public Grid PageControls;

        /// <summary>
        /// Binds each command to its page-opening method; none has a can-execute check, so all are
        /// always enabled.
        /// </summary>
        public LanManageViewModel()
        {
            CommandOpenUserManege = new GalaSoft.MvvmLight.Command.RelayCommand(OpenUserMange);
            CommandOpenPrivilegeManagement = new GalaSoft.MvvmLight.Command.RelayCommand(OpenPrivilegeManagement);
            CommandOpenDataPrivilegeManage = new GalaSoft.MvvmLight.Command.RelayCommand(OpenDataPrivilegeManage);
            CommandOpenDataImport = new GalaSoft.MvvmLight.Command.RelayCommand(OpenDataImport);
            CommandOpenContactsManage = new GalaSoft.MvvmLight.Command.RelayCommand(OpenContactsManage);
            CommandOpenCallNumberManage = new GalaSoft.MvvmLight.Command.RelayCommand(OpenCallNumberManage);
        }

        public ICommand CommandOpenUserManege { set; get; }
        public ICommand CommandOpenPrivilegeManagement { set; get; }
        public ICommand CommandOpenDataPrivilegeManage { set; get; }
        public ICommand CommandOpenDataImport { set; get; }
        public ICommand CommandOpenContactsManage { set; get; }
        public ICommand CommandOpenCallNumberManage { set; get; }

        private void OpenCallNumberManage()
        {
            try
            {
                var page = new View.LanView.CallNumberManage();
                // Clearing before adding keeps exactly one page in the grid.
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void OpenContactsManage()
        {
            try
            {
                // Same swap as the other commands, here for the contacts page.
                var page = new View.LanView.ContactsManage();
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void OpenDataImport()
        {
            try
            {
                // The data import page replaces whatever page was shown.
                var page = new View.LanView.DataImport();
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void OpenDataPrivilegeManage()
        {
            try
            {
                // Its view model's Init is not called from here.
                var page = new View.LanView.DataPrivilegeManage();
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void OpenPrivilegeManagement()
        {
            try
            {
                // Swaps in the privilege management page.
                var page = new View.LanView.PrivilegeManagement();
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void OpenUserMange()
        {
            try
            {
                // Swaps in the user management page; any error is logged and the current page
                // stays if creation fails.
                var page = new View.LanView.UserManage();
                PageControls.Children.Clear();
                PageControls.Children.Add(page);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
    }
}
