using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 程序升级: type 0 offers the previous release (smartphoneboxapp_last), type 1 the newest
    /// (smartphoneboxapp), as DeviceManageViewModel's update checks choose. The downloaded package
    /// is started and the program exits.
    /// </summary>
    public class UpdatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// This must be set before InitUpdateInfoModel runs. 0 selects the previous release; any
        /// other value selects the newest.
        /// </summary>
        public int type;
        private UpdateInfo updateInfoModel;
        private bool isBusy = false;

        public UpdatePageViewModel()
        {
            // The button always uses the default download method, 0.
            CommandUpdate = new RelayCommand(() => StartUpdate(0));
        }

        public ICommand CommandUpdate { get; set; }

        public UpdateInfo UpdateInfoModel
        {
            get { return updateInfoModel; }
            set
            {
                updateInfoModel = value;
                RaisePropertyChanged("UpdateInfoModel");
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// 获取升级信息
        /// </summary>
        public void InitUpdateInfoModel()
        {
            try
            {
                string productName = type == 0 ? "smartphoneboxapp_last" : "smartphoneboxapp";
                // The stored name is compared lower-cased. When no row matches the result is null,
                // and StartUpdate then does nothing.
                UpdateInfoModel = App.entityCommon.GetList<UpdateInfo>().FirstOrDefault(t => t.ProductName.ToLower() == productName);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 开始升级
        /// </summary>
        /// <param name="downloadType">0：默认方式 1：阿里云OSS (ServerExcute.StartUpdate)</param>
        public void StartUpdate(int downloadType)
        {
            // IsBusy stops a second click from starting a parallel download.
            if (UpdateInfoModel == null || IsBusy) return;
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Global.IsUpdateing stays set for the whole download and is reset in finally
                    // on every path.
                    Global.IsUpdateing = true;
                    // ServerExcute.StartUpdate fills this in through ref. An empty MD5 in the
                    // release row skips the check, and the hash comparison ignores hex case.
                    string fileName = string.Empty;
                    // A package whose MD5 differs from the release row is not started.
                    if (ServerExcute.StartUpdate(downloadType, UpdateInfoModel, ref fileName)
                        && (string.IsNullOrWhiteSpace(UpdateInfoModel.MD5) || CommonExcute.GetMD5HashByFile(fileName).ToLower() == UpdateInfoModel.MD5.ToLower()))
                    {
                        CommonExcute.WriteLog($"升级文件下载完成 [{fileName}]");
                        // The package is started before ExitSystem, so it runs after this program
                        // has exited.
                        System.Diagnostics.Process.Start(fileName);
                        CommonExcute.ExitSystem("UpdatePageViewModel.StartUpdate");
                        return;
                    }
                    // This point is reached when the download fails or the MD5 does not match. The
                    // message goes through the dispatcher because this code runs on a worker
                    // thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiazaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    });
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsUpdateing = false;
                    IsBusy = false;
                }
            });
        }
    }
}
