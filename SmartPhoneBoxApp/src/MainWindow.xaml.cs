/*
 * Hosts the main shell window. The constructor links the window to its MainViewModel and sets up a
 * tray icon. Event handlers keep the dial keyboard placed, reconnect devices and send a close
 * request either to the tray or to a full exit. Reconnecting runs on a background task and
 * coordinates through static Global flags such as IsOpenDeviceing, IsBusy and IsUpdateing. Hidden
 * Ctrl+E key chords toggle feature settings held in Global.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows;
using SmartPhoneBoxApp.ViewModel;
using System.Windows.Input;
using System.Windows.Media;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.Common;
using WpfUIKit.Controls;
using WebSocketSharp;

namespace SmartPhoneBoxApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ModernWidow
    {
        /// <summary>
        /// Taken from the DataContext and given a back-reference to this window; the handlers below
        /// reach the view model through it.
        /// </summary>
        public MainViewModel mainModel;
        /// <summary>
        /// One-shot request read by ModernWidow_Activated: when true, the next activation minimizes
        /// to the tray and resets the flag to false.
        /// </summary>
        public bool ishide = false;
        public System.Windows.Forms.NotifyIcon notifyIcon;
        public MainWindow()
        {
            InitializeComponent();
            // The as cast yields null if the XAML DataContext is not a MainViewModel, and the next
            // line then throws.
            this.mainModel = this.DataContext as MainViewModel;
            this.mainModel.mainWindow = this;
            // InitialTray reads Global.ConfigInfo without a null check, so the configuration must
            // be loaded before this window is built.
            this.InitialTray();
            if(Global.ProgramType == PType.LAN&& Global.IsAdmin)
            {
                Height = 730;
            }else
            {
                Height = 730;
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // down, so the exception is swallowed rather than crashing the window on a late
                // click.
                this.DragMove();
            }
            catch
            {

            }
        }


        private void ModernWidow_LocationChanged(object sender, EventArgs e)
        {
            // mainModel is still null while InitializeComponent runs, so the null-conditional
            // skips location and size events raised before the constructor assigns it.
            mainModel?.LoadDialKeyBoardFormLocation();
        }

        private void ModernWidow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            mainModel?.LoadDialKeyBoardFormLocation();
        }

        private void ModernWidow_Loaded(object sender, RoutedEventArgs e)
        {
            var gb = new Global();
        }

        private void Viewbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on a thread-pool task because the reconnect below can sleep for up to three
            // seconds and would otherwise block the UI thread.
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    // Stops a second reconnect from starting while a device open is still in
                    // progress; in that case an error dialog is shown instead.
                    if (!Global.IsOpenDeviceing)
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongxinlianjie");
                        if (Global.IsDeviceConnected)
                        {
                            CommonExcute.WriteLog("ReConnected Click");
                            // Names are gathered first and closed in a second loop. MT7688 entries
                            // are left out because that device is handled through the WsMT7688
                            // WebSocket below.
                            List<string> list = new List<string>();
                            foreach (DeviceInfo deviceInfo in Global.DeviceList)
                            {
                                if (deviceInfo.deviceType != DeviceType.MT7688)
                                {
                                    list.Add(deviceInfo.deviceName);
                                }
                            }
                            foreach (string item in list)
                            {
                                CommonExcute.WriteLog(string.Format("Send CloseDevice_Multi({0})", item));
                                SmartPhoneBoxSDK.CloseDevice_Multi(item);
                                CommonExcute.WriteLog(string.Format("Return CloseDevice_Multi void", new object[0]));
                                // After its CloseDevice_Multi call, each device is looked up by
                                // name and flagged IsAPICloseConnect; a name no longer in the list
                                // is skipped.
                                DeviceInfo deviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == item);
                                if (deviceInfo != null)
                                {
                                    deviceInfo.IsAPICloseConnect = true;
                                }
                            }
                            // The WebSocket is closed only when it is open. OpenDevice is then
                            // called here and again after the waits below.
                            if (Global.WsMT7688 != null && Global.WsMT7688.ReadyState == WebSocketState.Open)
                            {
                                Global.WsMT7688.Close();
                                Global.OpenDevice();
                            }

                        }
                        // Each check is repeated, so the wait is 0 to 3 seconds. For example, if
                        // DeviceList empties during the first sleep, the other two sleeps are
                        // skipped and OpenDevice runs after 1 second.
                        if (Global.DeviceList?.Count > 0)
                            Thread.Sleep(1000);
                        if (Global.DeviceList?.Count > 0)
                            Thread.Sleep(1000);
                        if (Global.DeviceList?.Count > 0)
                            Thread.Sleep(1000);
                        Global.OpenDevice();
                    }
                    else
                    {
                        // This branch runs on the background task, so the dialog is sent to the UI
                        // thread through the dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shebeizhengzailianjieqingshaohouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Clears IsBusy on every path, including when OpenDevice throws or the
                    // reconnect is refused.
                    Global.IsBusy = false;
                }
            }));
        }

        private void ModernWidow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Global.IsUpdateing)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Only an explicit false hides the window to the tray. A null ConfigInfo or a
                    // null setting makes the comparison false, and the app exits.
                    if (Global.ConfigInfo?.IsCloseEnable == false)
                    {
                        e.Cancel = true;
                        this.WindowState = WindowState.Minimized;
                        // Shows the balloon text set in InitialTray with a 1000 ms timeout. With
                        // the taskbar button hidden, the tray icon is the only way back.
                        this.notifyIcon.ShowBalloonTip(1000);
                        this.ShowInTaskbar = false;
                    }
                    else
                    {
                        CommonExcute.ExitSystem("MainWindows.Closing");
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects the tenth navigation item. If the list has fewer than ten entries, the
                // indexer throws and the error is only logged.
                var index = 9;
                this.mainModel.CurrentSelectNevigateItem = this.mainModel.NevigateItems[index];
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void ModernWidow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Each chord is Left Ctrl, E and a letter held together. The first matching branch
            // wins, and each branch toggles one Global setting.
            if (Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.U)
                 )
            {
                Global.ManualUpdateEnable = !Global.ManualUpdateEnable;
            }
            else if(Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.L)
                 )
            {
                // This toggle flips between Hidden and Visible, so a Collapsed value becomes
                // Hidden on the first press. The toggles below switch between Collapsed and
                // Visible, so a Hidden value there becomes Collapsed.
                if(Global.IsShowLogTypeEnable == System.Windows.Visibility.Hidden)
                {
                    Global.IsShowLogTypeEnable = System.Windows.Visibility.Visible;
                }
                else
                {
                    Global.IsShowLogTypeEnable = System.Windows.Visibility.Hidden;
                }
            }else if(Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.S)
                 )
            {
                if(Global.AiActionSetEnable == System.Windows.Visibility.Collapsed)
                {
                    Global.AiActionSetEnable = System.Windows.Visibility.Visible;
                }else
                {
                    Global.AiActionSetEnable = System.Windows.Visibility.Collapsed;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.A)
                 )
            {
                if (Global.AutoUpdateEnable == System.Windows.Visibility.Collapsed)
                {
                    Global.AutoUpdateEnable = System.Windows.Visibility.Visible;
                }
                else
                {
                    Global.AutoUpdateEnable = System.Windows.Visibility.Collapsed;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.K)
                 )
            {
                Global.SwitchEnable = Global.SwitchEnable == System.Windows.Visibility.Collapsed ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.X)
                 )
            {
                Global.AutoRepairEnable = Global.AutoRepairEnable == System.Windows.Visibility.Collapsed ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl)
                 && Keyboard.IsKeyDown(Key.E)
                 && Keyboard.IsKeyDown(Key.P)
                 )
            {
                Global.SimPinEnable = Global.SimPinEnable == System.Windows.Visibility.Collapsed ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        private void ModernWidow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape dismisses the busy indicator, except during an update, when IsBusy is left as
            // it is.
            if (e.Key == Key.Escape)
            {
                if (!Global.IsUpdateing)
                {
                    Global.IsBusy = false;
                }
            }
        }

        private void ModernWidow_StateChanged(object sender, EventArgs e)
        {

        }

        public void InitialTray()
        {
            if (notifyIcon == null)
            {
                this.notifyIcon = new NotifyIcon();
            }
            // IsWebsocketVersion is nullable. GetValueOrDefault treats null as false, which
            // selects the dianhuaguanlixitong string for the balloon, the tooltip and the menu.
            this.notifyIcon.BalloonTipText = $"{(Global.ConfigInfo.IsWebsocketVersion.GetValueOrDefault()? CommonExcute.GetStringByName("dianhuazhushou"): CommonExcute.GetStringByName("dianhuaguanlixitong"))}{CommonExcute.GetStringByName("zhengzaihoutaiyunxing")}";
            this.notifyIcon.Text = Global.ConfigInfo.IsWebsocketVersion.GetValueOrDefault()? CommonExcute.GetStringByName("dianhuazhushou"): CommonExcute.GetStringByName("dianhuaguanlixitong");
            this.notifyIcon.Visible = true;
            // The icon path is relative, so it is resolved against the process working directory,
            // and the constructor throws if the file is not found there.
            this.notifyIcon.Icon = new System.Drawing.Icon("CallCenterMin.ico");
            // Attached to MouseClick, so a single click with either button restores the window.
            this.notifyIcon.MouseClick += notifyIcon_MouseDoubleClick;
            MenuItem menuItem = new MenuItem($"{CommonExcute.GetStringByName("dakai")}{(Global.ConfigInfo.IsWebsocketVersion.GetValueOrDefault() ? CommonExcute.GetStringByName("dianhuazhushou") : CommonExcute.GetStringByName("dianhuaguanlixitong"))}");
            menuItem.Click += (s, a) => {
                this.notifyIcon_MouseDoubleClick(null, null);
            };
            MenuItem exitMenuItem = new MenuItem(CommonExcute.GetStringByName("tuichu"));
            exitMenuItem.Click += (s, a) => {
                this.notifyIcon.Visible = false;
                CommonExcute.ExitSystem("MainWindows.InitialTray");
            };
            MenuItem[] childen = new MenuItem[] { menuItem, exitMenuItem };
            this.notifyIcon.ContextMenu = new ContextMenu(childen);
        }


        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a minimized window is restored; clicking while the window is already shown does
            // nothing, not even activating it.
            if (this.WindowState == WindowState.Minimized)
            {
                this.ShowInTaskbar = true;
                this.WindowState = WindowState.Normal;
                this.Activate();
            }
        }

        private void ModernWidow_Activated(object sender, EventArgs e)
        {
            if (this.ishide)
            {
                this.WindowState = WindowState.Minimized;
                this.ShowInTaskbar = false;
                this.ishide = false;
            }
        }
    }
}
