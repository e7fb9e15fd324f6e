using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 系统设置: the config copy and save of BasiSet, the program language, and the switch between
    /// the single and the LAN version (the view hides it when lanconfig.islanonly is 1).
    /// </summary>
    public class SystemSetViewModel : BasiSetViewModel
    {
        public SystemSetViewModel()
        {
            CommandSwitch = new RelayCommand(Switch);
        }

        public ICommand CommandSwitch { get; set; }

        public List<LanguageType> LanguageList { get; } = Enum.GetValues(typeof(LanguageType)).Cast<LanguageType>().ToList();

        /// <summary>
        /// Global.Language swaps the language dictionary and reloads the menu.
        /// </summary>
        public LanguageType Language
        {
            get { return Global.Language; }
            set
            {
                Global.Language = value;
                RaisePropertyChanged("Language");
            }
        }

        /// <summary>
        /// 切换单机版/局域网版: lanconfig.type (0 单机, 1 局域网) is read at start, so the program
        /// restarts, as LoginViewModel.ChangeLocal does.
        /// </summary>
        private void Switch()
        {
            try
            {
                SQLiteCommon.ExecuteSql(Global.ProgramType == PType.LAN ? "update lanconfig set type = '0'" : "update lanconfig set type = '1'");
                System.Diagnostics.Process.Start(Environment.CurrentDirectory + @"\SmartPhoneBoxApp.exe");
                CommonExcute.ExitSystem("SystemSetViewModel.Switch");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
