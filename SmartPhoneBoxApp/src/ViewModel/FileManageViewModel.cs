/*
 * Lists, uploads, exports and deletes audio files on a connected device through WsCommonExcute
 * calls, and shows play files and record files as two bindable lists. Search fetches both lists as
 * comma-separated names on a background task, then replaces PlayFileList and RecordFileList as
 * whole collections. Each successful upload or delete calls Search again to refresh. Longer
 * operations run on thread-pool tasks and set Global.IsBusy with a status message, while file
 * dialogs and message boxes are marshalled onto the UI dispatcher. Deletes and the record export
 * act on SelectedPlayFile or SelectedRecordFile and do nothing while that selection is null.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class FileManageViewModel : ViewModelBase
    {
        public FileManageViewModel()
        {
            CommandSearch = new RelayCommand(Search);
            CommandPlayUpload = new RelayCommand(PlayUpload);
            CommandPlayDelete = new RelayCommand(PlayDelete);
            CommandRecordDownload = new RelayCommand(RecordDownload);
            CommandRecordDelete = new RelayCommand(RecordDelete);
            // Search only starts a task and returns, so both lists are still null when the
            // constructor finishes and fill in later.
            Search();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand CommandSearch { get; set; }
        /// <summary>
        /// 播放文件上传
        /// </summary>
        public ICommand CommandPlayUpload { get; set; }
        /// <summary>
        /// 播放文件删除
        /// </summary>
        public ICommand CommandPlayDelete { get; set; }
        /// <summary>
        /// 录制文件导出
        /// </summary>
        public ICommand CommandRecordDownload { get; set; }
        /// <summary>
        /// 录制文件删除
        /// </summary>
        public ICommand CommandRecordDelete { get; set; }

        /// <summary>
        /// 录制文件删除
        /// </summary>
        private void RecordDelete()
        {
            try
            {
                // With no record selected, the command does nothing and shows no message.
                if (SelectedRecordFile != null)
                {
                    // Only an OK result goes on to delete; any other result leaves the file on the
                    // device.
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma"),
                                       CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // The delete call runs on the calling thread. Search refreshes only when
                        // it reports success; on failure the list stays as it was and no message
                        // is shown.
                        if (WsCommonExcute.Ws_DeleteRecordFile(SelectedRecordFile.filename))
                        {
                            Search();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the command never throws into the view.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 录制文件导出
        /// </summary>
        private void RecordDownload()
        {
            try
            {
                // The transfer runs on a thread-pool task so the UI stays responsive. This outer
                // catch sees only failures in starting the task; exceptions inside it reach the
                // inner catch.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (SelectedRecordFile != null)
                        {
                            // The busy flag is raised before the save dialog opens, so the
                            // indicator is already showing while the user picks a path.
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");

                            // These are declared outside the dispatcher lambda so that the dialog
                            // and its result, created on the UI thread, can be read back on this
                            // worker thread.
                            SaveFileDialog sfd = null;
                            bool isShow = false;
                            // Invoke blocks the worker until the dialog closes, because the dialog
                            // has to be created and shown on the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                sfd = new SaveFileDialog();
                                sfd.Filter = CommonExcute.GetStringByName("yinpinwenjian") + "|*.wav";
                                // The suggested local name is the file's name on the device.
                                sfd.FileName = SelectedRecordFile.filename;
                                // GetValueOrDefault turns a null result into false, so a cancelled
                                // dialog skips the download.
                                isShow = sfd.ShowDialog().GetValueOrDefault();
                            });

                            if (isShow)
                            {
                                // Passes the device file name and the chosen local path; the
                                // returned flag decides which of the two messages is shown.
                                if (WsCommonExcute.Ws_RecvRecordAudio(SelectedRecordFile.filename, sfd.FileName))
                                {                                   
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MessageBox.Show(CommonExcute.GetStringByName("xiazaiwancheng"));
                                    });
                                }
                                else
                                {                                   
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MessageBox.Show(CommonExcute.GetStringByName("xiazaishibai"));
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        // Runs on every exit, including no selection, a cancelled dialog or an
                        // exception, so the busy indicator is always cleared.
                        Global.IsBusy = false;
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 播放文件上传
        /// </summary>
        private void PlayUpload()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Uploading needs no selection, so the busy indicator goes up before the
                        // open dialog is shown.
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");

                        OpenFileDialog openFileDialog = null;
                        bool isShow = false;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            openFileDialog = new OpenFileDialog();
                            openFileDialog.Filter = CommonExcute.GetStringByName("yinpinwenjian") + "|*.wav";
                            openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                            isShow = openFileDialog.ShowDialog().GetValueOrDefault();
                        });

                        if (isShow)
                        {
                            // SafeFileName is the bare name and FileName is the full local path.
                            // For example, picking C:\audio\greet.wav sends the name greet.wav and
                            // reads the data from C:\audio\greet.wav.
                            string filename = openFileDialog.SafeFileName;
                            string filepath = openFileDialog.FileName;
                            bool isSuccess = WsCommonExcute.Ws_SendPlayAudio(filename, filepath);
                            // The result is logged whether the upload succeeded or not.
                            CommonExcute.WriteLog($"MT7688 SendPlayAudio [{filepath}] {isSuccess}");
                            if (isSuccess)
                            {
                                // Search starts its own task, so this worker does not wait for the
                                // refresh before its finally clears the busy flag.
                                Search();
                            }                          
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        Global.IsBusy = false;
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 播放文件下载
        /// </summary>
        private void PlayDownload()
        {
            // Unlike the other commands, this one has no outer try around starting the task; any
            // exception inside the task is caught and logged below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (SelectedPlayFile != null)
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");

                        bool isShow = false;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SaveFileDialog sfd = new SaveFileDialog();
                            sfd.Filter = CommonExcute.GetStringByName("yinpinwenjian") + "|*.wav";
                            // The dialog suggests the selected play file's device name as the
                            // default local name.
                            sfd.FileName = SelectedPlayFile.filename;
                            isShow = sfd.ShowDialog().GetValueOrDefault();
                        });
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 播放文文件删除
        /// </summary>
        private void PlayDelete()
        {
            try
            {
                if (SelectedPlayFile != null)
                {
                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma"),
                                                 CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Same flow as the record delete, but it removes the file through the
                        // play-file call.
                        if (WsCommonExcute.Ws_DeletePlayFile(SelectedPlayFile.filename))
                        {
                            Search();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void Search()
        {
            // The whole refresh runs off the UI thread. The play list is fetched first, then the
            // record list.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichazhao");

                    string playFilenames = WsCommonExcute.Ws_GetPlayFile();
                    ObservableCollection<FileManageState> playFileList = new ObservableCollection<FileManageState>();
                    // A null or empty reply gives an empty collection rather than null. For
                    // example, "a.wav,b.wav" gives two entries named a.wav and b.wav.
                    if (!string.IsNullOrEmpty(playFilenames))
                    {
                        string[] arr = playFilenames.Split(',');
                        foreach (string file in arr)
                        {
                            FileManageState fileManageState = new FileManageState();
                            fileManageState.filename = file;
                            playFileList.Add(fileManageState);
                        }
                    }
                    // A new collection is assigned instead of editing the existing one, so the
                    // setter's change notification makes the bound view pick up the whole list.
                    PlayFileList = playFileList;

                    // If fetching the play list throws, the catch skips this step, so the record
                    // list keeps its previous contents.
                    string recordFilenames = WsCommonExcute.Ws_GetRecordFile();
                    ObservableCollection<FileManageState> recordFileList = new ObservableCollection<FileManageState>();
                    if (!string.IsNullOrEmpty(recordFilenames))
                    {
                        string[] arr = recordFilenames.Split(',');
                        foreach (string file in arr)
                        {
                            FileManageState fileManageState = new FileManageState();
                            fileManageState.filename = file;
                            recordFileList.Add(fileManageState);
                        }
                    }
                    RecordFileList = recordFileList;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Replaced as a whole by Search; the setter raises the change notification for the
        /// binding.
        /// </summary>
        private ObservableCollection<FileManageState> playFileList;
        public ObservableCollection<FileManageState> PlayFileList
        {
            get
            {
                return playFileList;
            }
            set
            {
                playFileList = value;
                RaisePropertyChanged("PlayFileList");
            }
        }

        private ObservableCollection<FileManageState> recordFileList;
        public ObservableCollection<FileManageState> RecordFileList
        {
            get
            {
                return recordFileList;
            }
            set
            {
                recordFileList = value;
                RaisePropertyChanged("RecordFileList");
            }
        }

        /// <summary>
        /// The view's selection in the play list. PlayDelete and PlayDownload read it and do
        /// nothing while it is null.
        /// </summary>
        private FileManageState selectedPlayFile;
        public FileManageState SelectedPlayFile
        {
            get
            {
                return selectedPlayFile;
            }
            set
            {
                selectedPlayFile = value;
                RaisePropertyChanged("SelectedPlayFile");
            }
        }

        /// <summary>
        /// The view's selection in the record list. RecordDownload reads it from a worker thread,
        /// both for the dialog's default name and for the transfer.
        /// </summary>
        private FileManageState selectedRecordFile;
        public FileManageState SelectedRecordFile
        {
            get
            {
                return selectedRecordFile;
            }
            set
            {
                selectedRecordFile = value;
                RaisePropertyChanged("SelectedRecordFile");
            }
        }
    }
}
