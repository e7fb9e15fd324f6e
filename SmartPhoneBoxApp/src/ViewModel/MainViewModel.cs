using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.Model;
using SmartPhoneBoxApp.Infrastructure;
using static SmartPhoneBoxApp.Common.CommonExcute;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Holds the navigation menu and swaps CurrentView when the selected menu item changes.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public MainWindow mainWindow;
        List<NevigateItem> nevigateItems;

        public ICommand SetCmd { set; get; }

        public List<NevigateItem> NevigateItems
        {
            set
            {
                nevigateItems = value;
                RaisePropertyChanged("NevigateItems");
            }
            get
            {
                return nevigateItems;
            }
        }

        /// <summary>
        /// Looked up by each item's Caption in UpdateCurrentView. A caption with no entry makes
        /// CurrentView null.
        /// </summary>
        public Dictionary<NevigateType, Control> _ViewContianer;

        Control currentView;

        public Control CurrentView
        {
            set
            {
                currentView = value;
                RaisePropertyChanged("CurrentView");
            }
            get
            {
                return currentView;
            }
        }

        public MainViewModel()
        {
            try
            {
                SetCmd = new RelayCommand(()=>
                {
                    // Throws if the menu is empty.
                    CurrentSelectNevigateItem = NevigateItems[0];
                });

                CommonExcute.LoadMenu(null, this);

                // Selecting the first item here shows its view at startup. An empty menu leaves
                // nothing selected.
                if(NevigateItems?.Count>0)
                {
                    CurrentSelectNevigateItem = NevigateItems[0];
                }

                //初始化USB事件
                UsbNotificationHellper.RegisterUsbNotification();

                CommandDialKeyBoard = new RelayCommand(() =>
                {
                    DialKeyBoard();
                });

                CommandSwitchUser = new RelayCommand(SwitchUser);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        public ICommand CommandDialKeyBoard { set; get; }
        public ICommand CommandSwitchUser { set; get; }

        /// <summary>
        /// Starts a new instance from the working directory, then exits this one. The login window
        /// then appears again in the new process.
        /// </summary>
        void SwitchUser()
        {
            try
            {
                System.Diagnostics.Process.Start(Environment.CurrentDirectory + @"\SmartPhoneBoxApp.exe");
                ExitSystem("MainViewModel.SwitchUser");
            }
            catch(Exception ex)
            {
                WriteException(ex);
            }
        }

        void DialKeyBoard()
        {
            try
            {
                if (Global.DialKeyBoardIsShow)
                {
                    Global.DialKeyBoardForm.Hide();
                    Global.DialKeyBoardIsShow = false;
                }
                else
                {
                    Global.DialKeyBoardForm.Show();
                    Global.DialKeyBoardIsShow = true;
                    LoadDialKeyBoardFormLocation();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 加载拨号键盘界面的浮动位置
        /// </summary>
        public void LoadDialKeyBoardFormLocation()
        {
            try
            {
                // Anchors the keyboard window inside the main window's bottom-left corner, 40
                // above the bottom and 10 in from the left. For example, Top 100, Height 800 and
                // keyboard Height 300 give a keyboard Top of 560.
                var top = mainWindow.Top + mainWindow.Height;
                var left = mainWindow.Left;
                Global.DialKeyBoardForm.Top = top - Global.DialKeyBoardForm.Height - 40;
                Global.DialKeyBoardForm.Left = left+ 10;
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        object currentSelectNevigateItem;

        public object CurrentSelectNevigateItem
        {
            set
            {
                // The previous item is kept so UpdateCurrentView can restore it when the current
                // view refuses to be left.
                var olditem = currentSelectNevigateItem;
                currentSelectNevigateItem = value;
                RaisePropertyChanged("CurrentSelectNevigateItem");

                //NevigateItem:当选中菜单不为分割线的时候更新界面
                UpdateCurrentView(olditem as NevigateItem, value as NevigateItem);

				// Separator entries are not NevigateItem, so they never update App.SelectedPage.
				if (value is NevigateItem)
                {
					App.SelectedPage = NevigateItems.IndexOf(value as NevigateItem);
				}
            }
            get
            {
                return currentSelectNevigateItem;
            }
        }

        void UpdateCurrentView(NevigateItem from, NevigateItem to)
        {
            try
            {
                if (to != null)
                {
                    Control newView = _ViewContianer.ContainsKey(to.Caption) ? _ViewContianer[to.Caption] : null;

                    //如果当前视图不允许离开，则恢复原来的菜单选中项
                    if (CurrentView != null && CurrentView != newView && CurrentView.DataContext != null && CurrentView.DataContext is INavigate && !(CurrentView.DataContext as INavigate).OnNavigatedFrom())
                    {
                        CurrentSelectNevigateItem = from;
                        return;
                    }

                    // OnNavigatedTo fires only when the view actually changes, so reselecting the
                    // same item does not call it again.
                    if (CurrentView != newView)
                    {
                        CurrentView = newView;
                        if (newView != null && newView.DataContext != null && newView.DataContext is INavigate)
                        {
                            (newView.DataContext as INavigate).OnNavigatedTo();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
    }
}
