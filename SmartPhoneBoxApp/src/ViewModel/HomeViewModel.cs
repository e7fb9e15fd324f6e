using AxWMPLib;
using GalaSoft.MvvmLight.Command;
using ZENVIVEL.Data;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// OnNavigatedTo reloads the call log and the number list on a task each time it is called, and
    /// OnNavigatedFrom never refuses to leave. Most work started by the commands runs on worker
    /// tasks, and anything that shows a window from those tasks goes back through
    /// Application.Current.Dispatcher.
    /// </summary>
    public class HomeViewModel : GalaSoft.MvvmLight.ViewModelBase, INavigate
    {
        /// <summary>
        /// Every command wraps a private method or lambda with no CanExecute predicate, so each one
        /// is always enabled; guards such as a missing selection or a task already running are
        /// checked inside the methods themselves.
        /// </summary>
        public HomeViewModel()
        {
            CommandRemarkEdit = new RelayCommand(() => RemarkEdit(), false);
            CommandStartAutoCall = new RelayCommand(() => StartAutoCall(), false);
            CommandStopAutoCall = new RelayCommand(() => StopAutoCall(), false);
            CommandPlayRecord = new RelayCommand(() => PlayRecord(), false);
            CommandStopPlay = new RelayCommand(() => StopPlay(), false);
            CommandExportRecord = new RelayCommand(() => ExportRecord(), false);
            CommandRecordToString = new RelayCommand(() => RecordToString(), false);
            CommandCopyCCID = new RelayCommand(() => CopyCCID(), false);
            CommandCopyCCIDPhoneNumber = new RelayCommand(CopyCCIDPhoneNumber, false);
            CommandAIAnswer = new RelayCommand(AIAnswer, false);
            // Sets isAutoPolling and then starts polling with no device, so PollingRunThread keeps
            // whatever handIndex the last dial left, clamped to 0 if it is negative.
            CommandStartPolling = new RelayCommand(() => { isAutoPolling = true; StartPolling(); }, false);
            CommandStopPolling = new RelayCommand(StopPolling, false);
            CommandSetPolling = new RelayCommand(SetPolling, false);
            // A manual one-off dial: diyPhone is empty and autoPollEnable false, so the number
            // comes from a callback offer or from the head of Global.CallNumberList.
            CommandStartHandPolling = new RelayCommand(() => StartHandPolling(), false);
            CommandSwitchDevicePolling = new RelayCommand(SwitchDevicePolling, false);
            CommandPlayAllAIAudio = new RelayCommand(PlayAllAIAudio, false);
            CommandCopyNumber = new RelayCommand(CopyNumber, false);
        }

        /// <summary>
        /// 备注编辑命令
        /// </summary>
        public ICommand CommandRemarkEdit { get; set; }

        /// <summary>
        /// Starts a timer-driven task for every eligible device, or only for Global.DeviceInfo,
        /// depending on IsMultiDeviceEnable.
        /// </summary>
        public ICommand CommandStartAutoCall { get; set; }

        /// <summary>
        /// Clears each device's running flag, stops its timer and hangs the device up.
        /// </summary>
        public ICommand CommandStopAutoCall { get; set; }

        /// <summary>
        /// Plays the selected call's recording, downloading it first in LAN mode when it is not on
        /// disk.
        /// </summary>
        public ICommand CommandPlayRecord { get; set; }

        public ICommand CommandStopPlay { get; set; }

        /// <summary>
        /// Copies the selected recording to a path the user picks in a save dialog.
        /// </summary>
        public ICommand CommandExportRecord { get; set; }

        /// <summary>
        /// Shows a saved transcription of the selected recording, or creates and stores a new one
        /// through NlsCoreSDK.
        /// </summary>
        public ICommand CommandRecordToString { get; set; }

        public ICommand CommandCopyCCID { get; set; }

        /// <summary>
        /// Opens the AI dialogue window for the selected call after fetching any missing files.
        /// </summary>
        public ICommand CommandAIAnswer { get; set; }

        public ICommand CommandCopyCCIDPhoneNumber { get; set; }

        /// <summary>
        /// Starts PollingRunThread over the channels that pass the polling filter.
        /// </summary>
        public ICommand CommandStartPolling { get; set; }

        public ICommand CommandStopPolling { get; set; }

        public ICommand CommandSetPolling { get; set; }

        public ICommand CommandStartHandPolling { get; set; }

        /// <summary>
        /// Only raises isSwitchDevice and confirms it; nothing else is changed.
        /// </summary>
        public ICommand CommandSwitchDevicePolling { get; set; }

        /// <summary>
        /// Replays the selected call's whole AI dialogue, segment by segment, on a worker task.
        /// </summary>
        public ICommand CommandPlayAllAIAudio { get; set; }

        public ICommand CommandCopyNumber { get; set; }

        /// <summary>
        /// Position in PollingList of the channel to try next. StartHandPolling and
        /// PollingRunThread share it, and it is wrapped back to 0 whenever it reaches or passes the
        /// end of the list.
        /// </summary>
        private int handIndex;

        /// <summary>
        /// The shared media player taken from CommonExcute.CommWMP in PlayAllAIAudio; it plays the
        /// slices of the full call recording.
        /// </summary>
        private AxWindowsMediaPlayer playModel;

        /// <summary>
        /// Built on the first StartHandPolling call that finds poll groups enabled with four basic
        /// devices, and only assigned while it is null, so it is kept for every later call.
        /// </summary>
        private List<PollGroupModel> pollGroupList;

        /// <summary>
        /// The poll group whose channels may dial. While it is null every channel passes the group
        /// filter; once assigned it stays set in this class, and the filter in StartHandPolling
        /// applies whenever it is non-null.
        /// </summary>
        private PollGroupModel currPollGroupModel;

        /// <summary>
        /// The device picked by the latest StartHandPolling pass; PollingRunThread watches its work
        /// state to know when the call starts and ends.
        /// </summary>
        private DeviceInfo currExcuteDeviceinfo;

        /// <summary>
        /// Any early return in StartHandPolling, such as a running countdown, a busy or unusable
        /// device, no channel with a valid SIM, an empty number list or a failed dial, leaves this
        /// true.
        /// </summary>
        private bool isStopPoll;

        /// <summary>
        /// 取号锁
        /// </summary>
        private object poiuselock = new object();

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value returns null, and the literal then ends up empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Numeric ids such as callNumber.id and SelectedCallLog.id are put into statements
            // unquoted and never pass through here.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 复制号码
        /// </summary>
        private void CopyNumber()
        {
            // Copies the display form of the selected number, which may be a masked one, rather
            // than the raw number. With no selected number nothing happens, and clipboard errors
            // are only logged.
            try
            {
                if (Global.SelectedCallNumber != null)
                {
                    System.Windows.Clipboard.SetDataObject(Global.SelectedCallNumber.displaynumber);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 播放对话录音
        /// </summary>
        private void PlayAllAIAudio()
        {
            // Runs off the UI thread because the replay below sleeps between segments for the
            // whole length of the dialogue.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // With no selected call the task ends at once, and neither the busy flag nor
                    // the player is touched.
                    if (SelectedCallLog != null)
                    {
                        // The dialogue key is the call's number joined to its answer time with no
                        // separator, the same key AIAnswer uses.
                        string sql = string.Format("select * from aianswerinfo where aianswerid = '{0}'", EscapeSql(SelectedCallLog.number + SelectedCallLog.answertime));

                        // Local mode reads SQLite; every other program type reads through
                        // Global.LanDBCommon. The same switch recurs throughout this class for
                        // calllog, callnumber, contacts and AI tables.
                        DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                        // A null table or a query with no rows ends the task without any message.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            List<AIAnswerInfoModel> aiAnswerInfoList = new List<AIAnswerInfoModel>();

                            // Every field is copied as text, so a DBNull value becomes an empty
                            // string.
                            foreach (DataRow dr in dt.Rows)
                            {
                                AIAnswerInfoModel modelData = new AIAnswerInfoModel();
                                modelData.aianswerid = dr["aianswerid"].ToString();
                                modelData.type = dr["type"].ToString();
                                modelData.starttime = dr["starttime"].ToString();
                                modelData.content = dr["content"].ToString();
                                modelData.audiofile = dr["audiofile"].ToString();
                                modelData.startts = dr["startts"].ToString();
                                modelData.endts = dr["endts"].ToString();
                                aiAnswerInfoList.Add(modelData);
                            }

                            // In LAN mode the call recording and every segment clip are fetched by
                            // FTP before replay, and only when no local copy exists. A name the
                            // server doesn't list is skipped quietly.
                            string playFileName = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";

                            // Only LAN mode downloads anything; in Local mode a missing file is
                            // simply not found when the segments play.
                            if (Global.ProgramType == PType.LAN)
                            {
                                var retFtpList = CommonExcute.GetStringByName("zhengzaixiazai");
                                // The full recording is fetched at most once per replay, and only
                                // when absent, into the same RecordPath location that PlayRecord
                                // and ExportRecord read.
                                if (!File.Exists(playFileName))
                                {
                                    var FileList = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                                    //如果存在文件则下载
                                    if (FileList.Any(t => t == SelectedCallLog.recordpath))
                                    {
                                        // The file is downloaded only when the listing contains
                                        // exactly this name.
                                        Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);
                                    }
                                }

                                foreach (var item in aiAnswerInfoList)
                                {
                                    // Segment clips are looked up under the relative folder
                                    // SpeechRecognAction, so they resolve against the process
                                    // working directory.
                                    string playFileNameAudio = $"{"SpeechRecognAction"}\\{item.audiofile}";
                                    if (!File.Exists(playFileNameAudio))
                                    {
                                        // Each missing clip is listed and downloaded separately,
                                        // so a long dialogue makes one FTP listing per missing
                                        // clip.
                                        var FileList = Global.ftpCommon.GetFileList(item.audiofile);
                                        //如果存在文件则下载
                                        if (FileList.Any(t => t == item.audiofile))
                                        {
                                            Global.ftpCommon.DownloadFile(item.audiofile, playFileNameAudio);
                                        }
                                    }
                                }
                            }

                            // The busy flag is cleared before replay, so the UI stays usable while
                            // the segments play.
                            Global.IsBusy = false;

                            // Uses an ordinal string compare on starttime. Times order correctly
                            // only if they share one zero-padded format, e.g. "09:05:00" before
                            // "10:00:00"; "9:05:00" would sort after "10:00:00".
                            aiAnswerInfoList.Sort((x, y) => x.starttime.CompareTo(y.starttime));

                            // Segments run strictly one after another on this task, and nothing
                            // here can cancel the loop, so StopPlay stops only the current sound
                            // and the next segment still starts after its wait.
                            for (int i = 0; i < aiAnswerInfoList.Count; i++)
                            {
                                var currItem = aiAnswerInfoList[i];
                                TimeSpan TimeSpanData = TimeSpan.Zero;
                                int playTime = 0;
                                // isLast matters only to type "1" segments; a last segment of any
                                // other type still plays its slice of the recording.
                                bool isLast = i == (aiAnswerInfoList.Count - 1);
                                string playPath = string.Empty;
                                // Type "1" segments play their own clip, then hold until the next
                                // segment's start time. The last type "1" segment has no next
                                // time, so it isn't played at all.
                                if (currItem.type == "1")
                                {
                                    if (!isLast)
                                    {
                                        var nextItem = aiAnswerInfoList[i + 1];
                                        // A fixed date is prefixed so only the time of day counts.
                                        // For example, 10:00:05 followed by 10:00:12 gives a 7000
                                        // ms hold.
                                        var currTime = Convert.ToDateTime(string.Format("2000-1-1 {0}", currItem.starttime));
                                        //当前节点和下一次节点时间差
                                        TimeSpanData = Convert.ToDateTime(string.Format("2000-1-1 {0}", nextItem.starttime)) - currTime;
                                        // Equal start times give 0, so the clip starts and the
                                        // next segment follows almost at once.
                                        playTime = (int)(TimeSpanData.TotalSeconds * 1000);

                                        playPath = $"{"SpeechRecognAction"}\\{currItem.audiofile}";

                                        bool isPlay = false;
                                        // Playback is started on its own task, and this thread
                                        // spins in 100 ms steps until the task reports it has
                                        // begun. Only then does the hold timer start.
                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                        {
                                            CommonExcute.PlayAudio(playPath, 0);
                                            isPlay = true;
                                        });

                                        while (true)
                                        {
                                            if (isPlay)
                                            {
                                                break;
                                            }

                                            System.Threading.Thread.Sleep(100);
                                        }

                                        // The hold is the gap to the next segment's start, not the
                                        // length of the clip itself.
                                        System.Threading.Thread.Sleep(playTime);
                                    }
                                }
                                else
                                {
                                    // Every other segment type replays a slice of the full call
                                    // recording through the shared media player.
                                    playModel = CommonExcute.CommWMP.wmpPlay;
                                    // The same path as playFileName above, so in LAN mode it is
                                    // the file just downloaded, if that download succeeded.
                                    playPath = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";
                                    // When the recording is missing, the message below appears
                                    // once for each non-type-1 segment, because the loop carries
                                    // on.
                                    if (File.Exists(playPath))
                                    {
                                        bool isPlay = false;
                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                        {
                                            // The URL is set only when it differs, so consecutive
                                            // slices of the same recording don't reload the file.
                                            if (playModel.URL != playPath)
                                            {
                                                playModel.URL = playPath;
                                            }
                                            // startts is in milliseconds, and playback starts one
                                            // second early. For example, startts 5000 seeks to 4
                                            // s. A value containing "-" starts from 0.
                                            playModel.Ctlcontrols.currentPosition = currItem.startts.Contains("-") ? 0 : Convert.ToDouble(currItem.startts) / 1000 - 1;
                                            // Any clip still playing through PlayAudio is stopped
                                            // first, so the two sources don't overlap.
                                            CommonExcute.StopAudio();
                                            // play is called after the seek, so the slice starts
                                            // at the adjusted position rather than wherever the
                                            // player last stopped.
                                            playModel.Ctlcontrols.play();
                                            isPlay = true;
                                        });

                                        while (true)
                                        {
                                            if (isPlay)
                                            {
                                                break;
                                            }

                                            System.Threading.Thread.Sleep(100);
                                        }

                                        // Holds for the slice length in milliseconds, e.g. startts
                                        // 5000 and endts 8200 give 3200 ms. Both values must parse
                                        // as Int32, or the catch below ends the whole replay.
                                        System.Threading.Thread.Sleep(Convert.ToInt32(currItem.endts) - Convert.ToInt32(currItem.startts));
                                    }
                                    else
                                    {
                                        // A missing recording only shows a message. The loop then
                                        // moves on to the next segment.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                                        });
                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 自动显示联系人详细信息
        /// </summary>
        public void AutoShowContactsDetail()
        {
            // Runs on a worker task. The dialog is marshalled back to the dispatcher because it
            // must be owned by the main window.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Does nothing unless the show-contact-on-call option is set. Without edit
                    // rights it only warns.
                    if (Global.ConfigInfo.IsCallShowContacts.GetValueOrDefault())
                    {
                        if (Global.IsEditContacts)
                        {
                            // Opens the first contact row. It relies on ContactsTable having been
                            // filled by InitContacts, and InitContacts always adds at least one
                            // row.
                            DataRow dataRow = null;
                            // When several contacts share the number, only the first row is
                            // opened.
                            if (ContactsTable.Rows.Count > 0)
                            {
                                dataRow = ContactsTable.Rows[0];
                            }
                            if (dataRow != null)
                            {
                                // valuephone holds the unmasked number, so the details window gets
                                // the real number even when the grid shows a hidden one.
                                string phone = dataRow["valuephone"].ToString();
                                // Invoke is synchronous, so this worker task waits until the modal
                                // window closes, and InitContacts below then runs on the UI
                                // thread.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var Result = new CallDetails(phone, true) { Owner = Application.Current.MainWindow }.ShowDialog();
                                    // A true dialog result means the contact was changed, so the
                                    // table is rebuilt for the same number.
                                    if (Result.GetValueOrDefault())
                                    {
                                        InitContacts();
                                    }
                                });
                            }
                        }
                        else
                        {
                            // The warning also goes through the dispatcher, because this code runs
                            // on a worker task.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi38"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 初始化联系人
        /// </summary>
        public void InitContacts()
        {
            // Runs on the caller's thread; when reached through CurrPhoneNumber from a dialling
            // task, the database query runs on that task too.
            try
            {
                // Loads nothing when no number is set or the box is not connected; ContactsTable
                // then keeps its previous contents.
                if (!string.IsNullOrWhiteSpace(CurrPhoneNumber) && Global.MC41Connected)
                {
                    string sql = string.Empty;

                    // Only the main phone column is matched here, whereas GetCallLog also matches
                    // the custom phone columns.
                    sql = string.Format("select * from contactsinfo where phone = '{0}'", EscapeSql(CurrPhoneNumber));

                    DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                    if (dt != null)
                    {
                        //增加系统字段
                        dt.Columns.Add(new DataColumn("valuephone", typeof(string)));
                        foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                        {
                            // Each custom phone column gets a system_ copy holding the unmasked
                            // value, because the visible column may be masked below.
                            dt.Columns.Add(new DataColumn($"system_{item}", typeof(string)));
                        }

                        // Each row is handled the same way: the raw values are copied first, then
                        // the visible ones are masked when required.
                        foreach (DataRow dr in dt.Rows)
                        {
                            //是否是不能看原本的号码
                            bool IsHideOwn = dt.Columns.Contains("smartphoneisowncreate") && dr["smartphoneisowncreate"].ToString().ToLower() == "false" ? true : false;

                            // The raw number is copied before masking, so valuephone always has
                            // the real one.
                            dr["valuephone"] = dr["phone"].ToString();
                            foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                            {
                                // Each name in DiyPhoneColumnsList is read as a column of the
                                // query result, so it has to exist in contactsinfo.
                                dr[$"system_{item}"] = dr[item].ToString();
                                if (IsHideOwn) //隐藏号码处理
                                {
                                    // The unmasked copy was written first, so masking here doesn't
                                    // lose the value.
                                    dr[item] = CommonExcute.GetHideNumber(dr[item].ToString());
                                }
                            }
                            if (IsHideOwn) //隐藏号码处理
                            {
                                dr["phone"] = CommonExcute.GetHideNumber(dr["phone"].ToString());
                            }
                        }

                        //多语言
                        foreach (DataColumn dc in dt.Columns)
                        {
                            // Only name, phone and remark get localized headers; valuephone, the
                            // system_ copies and the custom phone columns keep their database
                            // names.
                            if (dc.ColumnName == "name")
                            {
                                dc.ColumnName = CommonExcute.GetStringByName("xinming");
                            }
                            else if (dc.ColumnName == "phone")
                            {
                                dc.ColumnName = CommonExcute.GetStringByName("dianhua");
                            }
                            else if (dc.ColumnName == "remark")
                            {
                                dc.ColumnName = CommonExcute.GetStringByName("beizhu");
                            }
                        }
                    }

                    // No match still yields one row carrying the current number. The column is
                    // addressed by its localized name, since it was renamed above.
                    if (dt.Rows.Count == 0)
                    {
                        // Columns of the new row other than the two set here stay DBNull.
                        DataRow row = dt.NewRow();
                        row[CommonExcute.GetStringByName("dianhua")] = CurrPhoneNumber;
                        // valuephone is filled too, because AutoShowContactsDetail reads it.
                        row["valuephone"] = CurrPhoneNumber;//补一个系统默认的字段
                        dt.Rows.Add(row);
                    }

                    //调整显示顺序
                    for (int i = GlobalDBList.ContactsColumnsOrder.Count - 1; i >= 0; i--)
                    {
                        // Walking the order list backwards and moving each found column to ordinal
                        // 0 leaves them at the front in list order: for [a, b, c], c moves first,
                        // then b, then a, giving a, b, c. A name with no such column returns null
                        // and is skipped.
                        var currCol = dt.Columns[GlobalDBList.ContactsColumnsOrder[i]];
                        if (currCol != null)
                        {
                            currCol.SetOrdinal(0);
                        }
                    }

                    // The table is published in one assignment, so bindings see it only once it is
                    // fully built.
                    ContactsTable = dt;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 显示轮询等待的时间
        /// </summary>
        private void ShowPollingWaitTime()
        {
            // Nothing waits on this task; it only drives the countdown text that gates manual
            // dials.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Counts PollingTime down once a second. While the text is non-empty,
                    // StartHandPolling refuses to dial.
                    for (int i = PollingTime; i > 0; i--)
                    {
                        // Example: PollingTime 3 shows the wait text with 3, then 2, then 1, one
                        // second apart, and clears it after about three seconds. A PollingTime of
                        // 0 or less clears the text at once.
                        PollingWaitTime = string.Format("{0}  {1}", CommonExcute.GetStringByName("dengdai"), i);
                        System.Threading.Thread.Sleep(1000);
                    }
                    // Clearing the text is what re-enables manual polling.
                    PollingWaitTime = string.Empty;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 开始手动轮询拨打
        /// </summary>
        public void StartHandPolling(string diyPhone = "", bool autoPollEnable = false)
        {
            // Picks a channel starting at handIndex, takes one number and dials it once. The
            // number is an accepted callback from the channel's unanswered list if one is offered,
            // otherwise diyPhone, otherwise the head of Global.CallNumberList. PollingRunThread
            // calls this with autoPollEnable true, and the manual command uses the defaults.
            try
            {
                // Set at entry and cleared only after a successful dial. PollingRunThread reads a
                // value still true as the signal to stop.
                isStopPoll = true;
                // A running countdown means the pause between calls on a channel has not yet
                // passed.
                if (!string.IsNullOrWhiteSpace(PollingWaitTime))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("fengkabaohujiangeshijianweiguoqingshaohouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                    });
                    return;
                }

                // Device checks, the LAN settings lookup and poll groups apply only while the box
                // is connected; otherwise the method goes straight to reading devicecyclic.
                if (Global.MC41Connected)
                {
                    Global.InitAllDeviceList();

                    bool isCan = true;
                    // Every device is checked, and one busy or unusable device blocks the whole
                    // attempt.
                    foreach (var item in Global.DeviceList)
                    {
                        // A device with a non-blank PhoneNumber blocks the attempt with only a log
                        // line and no dialog.
                        if (!string.IsNullOrWhiteSpace(item.PhoneNumber))
                        {
                            string msg = $"[{item.deviceName}] 当前通话 [{item.PhoneNumber}] 禁止手动轮询呼叫";

                            CommonExcute.WriteLog(msg);

                            isCan = false;
                            break;
                        }

                        //不可用检查
                        if (!CommonExcute.CheckDeviceEnable(item, true))
                        {
                            isCan = false;
                            break;
                        }
                    }

                    // A blocked attempt returns with isStopPoll still true, so a running
                    // PollingRunThread ends after this call.
                    if (!isCan)
                    {
                        return;
                    }

                    // In LAN mode the client settings are read up to 5 times, one second apart,
                    // before giving up.
                    if (Global.ProgramType == PType.LAN && Global.LANClientPara == null)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            Global.LANClientPara = Global.LanDBCommon.GetList<ClientPara>("", "").FirstOrDefault();
                            if (Global.LANClientPara != null)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(1000);
                        }
                    }

                    if (Global.ProgramType == PType.LAN && Global.LANClientPara == null)
                    {
                        // This message is shown without Dispatcher.Invoke, unlike the others in
                        // this method.
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi34"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        return;
                    }

                    //轮询组
                    if (Global.LANClientPara != null && Global.LANClientPara.pollgroupenable && Global.BasicDeviceList.Count == 4)
                    {
                        // Groups are set up only when exactly four basic devices exist: devices 0
                        // and 1 form group 0, devices 2 and 3 form group 1. The list is built once
                        // and reused on later calls.
                        if (pollGroupList == null)
                        {
                            pollGroupList = new List<PollGroupModel>();
                            var poll1 = new PollGroupModel();
                            poll1.index = 0;
                            poll1.DeviceInfoList = new List<DeviceInfo>();
                            poll1.DeviceInfoList.Add(Global.BasicDeviceList[0]);
                            poll1.DeviceInfoList.Add(Global.BasicDeviceList[1]);
                            // The year-2000 date marks a group that has not dialled yet. It is
                            // replaced by the real time of the group's first dial.
                            poll1.StartDateTime = new DateTime(2000, 1, 1);
                            pollGroupList.Add(poll1);
                            var poll2 = new PollGroupModel();
                            poll2.index = 1;
                            poll2.DeviceInfoList = new List<DeviceInfo>();
                            poll2.DeviceInfoList.Add(Global.BasicDeviceList[2]);
                            poll2.DeviceInfoList.Add(Global.BasicDeviceList[3]);
                            poll2.StartDateTime = new DateTime(2000, 1, 1);
                            pollGroupList.Add(poll2);
                            // Group 0 is the active group first.
                            currPollGroupModel = pollGroupList[0];
                        }

                        // Groups switch only after they have started. Switching happens when the
                        // configured minutes have passed or the dial count reaches pollgroupcount.
                        if (currPollGroupModel.StartDateTime != new DateTime(2000, 1, 1))//初始化时间过滤掉
                        {
                            // Example: with pollgrouptime 30 and pollgroupcount 10, a group whose
                            // first dial was at 09:00 is left at the first attempt after 09:30, or
                            // after its 10th successful dial, whichever comes first.
                            bool isToNext = false;
                            //如果设定时间等于设置时间 切换分组
                            if ((DateTime.Now - currPollGroupModel.StartDateTime).TotalMinutes >= Global.LANClientPara.pollgrouptime)
                            {
                                isToNext = true;
                            }
                            //如果拨打次数等于设置的次数
                            if (currPollGroupModel.DialCount >= Global.LANClientPara.pollgroupcount)
                            {
                                isToNext = true;
                            }

                            if (isToNext)
                            {
                                // Moves to the next group and wraps, e.g. index 1 becomes 0 with
                                // two groups.
                                int index = currPollGroupModel.index;
                                index++;
                                if (index >= pollGroupList.Count)
                                {
                                    index = 0;
                                }
                                //重置计数
                                currPollGroupModel.DialCount = 0;
                                // The incoming group's DialCount was zeroed when it was last left,
                                // so its StartDateTime is set afresh at its next successful dial.
                                foreach (var item in currPollGroupModel.DeviceInfoList)
                                {
                                    // The outgoing group's per-channel counts are reset too, so
                                    // each of its channels starts a fresh quota when the group
                                    // comes back.
                                    item.PollingCount = 0;
                                }
                                currPollGroupModel = pollGroupList[index];
                            }
                        }
                    }
                }

                string sql = string.Empty;
                // Both lists are rebuilt on every call, and handIndex is then applied to the new
                // PollingList.
                DeviceList = new List<string>();
                PollingList = new List<string>();
                // devicecyclic is read from SQLite whatever the program type.
                sql = $"select * from devicecyclic";
                // If devicecyclic has several rows, the last row wins.
                foreach (DataRow item in SQLiteCommon.GetDataTableBySql(sql).Rows)
                {
                    // devicelist is a comma-separated list of device names, e.g. "A,B" gives [A,
                    // B]; an empty value gives a single empty entry.
                    DeviceList = item["devicelist"].ToString().Split(',').ToList();
                    // time is the pause in seconds that ShowPollingWaitTime and PollingRunThread
                    // count down between calls.
                    PollingTime = Convert.ToInt32(item["time"]);
                    if (Global.MC41Connected)
                    {
                        // With poll groups on, each channel dials only once before moving on, and
                        // the stored count is ignored.
                        if (Global.LANClientPara?.pollgroupenable ?? false)
                        {
                            PollingCount = 1;
                            continue;
                        }
                    }
                    // count is how many successful dials a channel makes before the rotation moves
                    // to the next channel.
                    PollingCount = Convert.ToInt32(item["count"]);
                }
                //过滤未开启轮询的通道
                foreach (var item in DeviceList)
                {
                    // A channel joins PollingList only if it exists in Global.DeviceList, belongs
                    // to the active poll group when there is one, has an AutoCallState, and is not
                    // running per-device auto call. A name with no AutoCallState entry is left
                    // out.
                    if (Global.DeviceList.Any(t => t.deviceName == item))
                    {
                        if (currPollGroupModel == null || currPollGroupModel.DeviceInfoList.Any(t => t.deviceName == item))
                        {
                            AutoCallState autoCallModel = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == item);
                            if (autoCallModel != null)
                            {
                                //已经启动任务不要添加
                                if (autoCallModel.isStartAutoCall == false)
                                {
                                    PollingList.Add(item);
                                }
                            }
                        }
                    }
                }

                // The list may have shrunk since the last call, so the index wraps back to the
                // start.
                if (handIndex >= PollingList.Count)
                {
                    handIndex = 0;
                }

                // Only a placeholder; each path below replaces it with a device lookup.
                DeviceInfo excuteDeviceInfo = new DeviceInfo();
                if (Global.MC41Connected) //卡槽跳卡跳号过滤
                {
                    bool isCan = false;
                    // After the loop this holds the unanswered-number list of the channel that
                    // passed, which the callback offer below reads.
                    string UnConnectPhoneListString = string.Empty;
                    // Tries each channel once, starting at handIndex. On a match it breaks before
                    // advancing, so handIndex keeps pointing at the channel about to dial.
                    for (int i = 0; i < PollingList.Count; i++)
                    {
                        // With an empty PollingList this loop never runs, isCan stays false, and
                        // the no-device message is shown.
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == PollingList[handIndex]);
                        if (excuteDeviceInfo != null)
                        {
                            // An AS04 on channel 0 is never picked. Every other device needs a
                            // CCID and a SIM sign other than "0" for its channel.
                            if (excuteDeviceInfo.Channels > 0 || (excuteDeviceInfo.Channels == 0 && excuteDeviceInfo.deviceType != DeviceType.AS04))
                            {
                                // A channel without a CCID is skipped.
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.CCID))
                                {
                                    string sign = string.Empty;
                                    switch (excuteDeviceInfo.Channels)
                                    {
                                        // Channels 0 to 3 map to the MC1 to MC4 sign and
                                        // unanswered-number list. Any other channel keeps an empty
                                        // sign, and an empty sign passes the "0" check.
                                        case 0: sign = Global.MC1SIMSign; UnConnectPhoneListString = Global.MC1UnConnectPhone; break;
                                        case 1: sign = Global.MC2SIMSign; UnConnectPhoneListString = Global.MC2UnConnectPhone; break;
                                        case 2: sign = Global.MC3SIMSign; UnConnectPhoneListString = Global.MC3UnConnectPhone; break;
                                        case 3: sign = Global.MC4SIMSign; UnConnectPhoneListString = Global.MC4UnConnectPhone; break;
                                    }

                                    if (sign != "0") //已校验
                                    {
                                        isCan = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Example with three channels and handIndex 2: a failing channel wraps
                        // handIndex to 0, so after three failures it is back at 2.
                        if (handIndex >= PollingList.Count - 1)
                        {
                            handIndex = 0;
                        }
                        else
                        { handIndex++; }
                    }

                    if (!isCan)
                    {
                        CommonExcute.WriteLog($"手动轮询拨打校验错误，无法开始手动轮询拨打 autoPollEnable = [{autoPollEnable}]");

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyoukeyongshebei"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        });
                        return;
                    }

                    // Only when the channel still has dials left, the first non-blank unanswered
                    // number is offered for a callback.
                    if (excuteDeviceInfo.PollingCount < PollingCount && !string.IsNullOrWhiteSpace(UnConnectPhoneListString))
                    {
                        // Split keeps empty entries, e.g. ",A,B" gives ["", A, B], and the first
                        // non-blank entry, A, is offered.
                        List<string> phoneList = UnConnectPhoneListString.Split(',').ToList();
                        string phone = phoneList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
                        if (!string.IsNullOrWhiteSpace(phone))
                        {
                            bool result = false;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The question runs on the dispatcher and this thread waits for
                                // the answer; No leaves the number in the list, and dialling
                                // carries on with diyPhone or the list head.
                                result = WpfUIKit.Controls.DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("shifouhuibodianhua")}[{phone}]", CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, WpfUIKit.Controls.MessageType.Info) == MessageBoxResult.Yes;
                            });

                            if (result)
                            {
                                // On acceptance the number is removed from the stored list before
                                // dialling, so it is offered only once. It then replaces diyPhone.
                                phoneList.Remove(phone);
                                var valuePhones = string.Join(",", phoneList);

                                // This update goes to SQLite even in LAN mode, keyed by the device
                                // name.
                                sql = $"update mc41unconnectphone set phonelist = '{EscapeSql(valuePhones)}' where devicename = '{EscapeSql(excuteDeviceInfo.deviceName)}'";
                                SQLiteCommon.ExecuteSql(sql);
                                Global.UpdateMC41UnConnectPhoneInfo();

                                diyPhone = phone;
                            }
                        }
                    }
                }
                else
                {
                    // Without the box, the channel at handIndex is used with no SIM checks.
                    excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == PollingList[handIndex]);
                }

                if (excuteDeviceInfo == null)
                {
                    // Reached only without the box, when the name at handIndex has no device; the
                    // connected path has already found one in its loop.
                    CommonExcute.WriteLog($"手动轮询呼叫失败，excuteDeviceInfo = null,DeviceName = [{PollingList[handIndex]}]");
                    return;
                }

                // Set before dialling; a recursive call to the next channel overwrites it, so the
                // polling thread watches the device that dialled last.
                currExcuteDeviceinfo = excuteDeviceInfo;

                if (string.IsNullOrWhiteSpace(diyPhone))
                {
                    // A null or empty list shows the no-number message and returns with isStopPoll
                    // still true.
                    if (Global.CallNumberList != null && Global.CallNumberList.Count > 0)
                    {
                        Common.CallNumber callNumber = new Common.CallNumber();
                        // Taking the number and marking it called happen under the shared
                        // auto-call lock, so concurrent tasks don't take the same number.
                        lock (RealTimeState.AutoCallLock)
                        {
                            // The head of the list is taken here; the reload after marking drops
                            // it from the list.
                            callNumber = Global.CallNumberList.FirstOrDefault();

                            if (callNumber != null)
                            {
                                sql = string.Format("update callnumber set iscall = '1' where id = {0}", callNumber.id);
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }

                                // The reload drops the marked number from CallNumberList, so the
                                // next take gets a different one.
                                CommonExcute.LoadCallNumberList(true);

                                // A channel at its dial quota is reset and skipped. The number
                                // already taken is passed on as diyPhone, so it is dialled on the
                                // next channel rather than lost.
                                if (excuteDeviceInfo.PollingCount >= PollingCount)
                                {
                                    // Resetting before recursing means this channel starts a fresh
                                    // quota when the rotation comes back to it.
                                    excuteDeviceInfo.PollingCount = 0;
                                    //下一通道
                                    if (handIndex >= PollingList.Count - 1)
                                    {
                                        handIndex = 0;
                                        // The recursive call repeats every check on the next
                                        // channel, including the countdown, the device checks and
                                        // group switching, and dials the already-marked number
                                        // there. It runs while AutoCallLock is held, which the
                                        // lock's reentrancy allows.
                                        StartHandPolling(callNumber.number, autoPollEnable);
                                        return;
                                    }
                                    else
                                    {
                                        handIndex++;
                                        StartHandPolling(callNumber.number, autoPollEnable);
                                        return;
                                    }
                                }

                                // timeCount is filled by CommDial by reference but is not read on
                                // this path.
                                int timeCount = 0;
                                // The dial happens while AutoCallLock is still held, so auto-call
                                // tasks wait for it to return before they can take a number.
                                bool result = CommonExcute.CommDial(excuteDeviceInfo, callNumber.number, ref timeCount, false, autoPollEnable);
                                if (result)
                                {
                                    // Only a successful dial clears the stop flag and counts
                                    // toward the channel's and the group's quota.
                                    isStopPoll = false;
                                    // The setter runs InitContacts on this thread and queues
                                    // AutoShowContactsDetail on a task.
                                    CurrPhoneNumber = callNumber.number;
                                    excuteDeviceInfo.PollingCount++;

                                    CommonExcute.WriteLog($"执行手动轮询呼叫 device=[{excuteDeviceInfo.deviceName}] phone=[{callNumber.number}] id=[{callNumber.id}] 剩余数量=[{Global.CallNumberList.Count}]");

                                    if (Global.MC41Connected && Global.LANClientPara != null && Global.LANClientPara.pollgroupenable)
                                    {
                                        // The group's clock starts at its first dial and is what
                                        // the minute limit is measured from.
                                        if (currPollGroupModel.DialCount == 0)
                                        {
                                            currPollGroupModel.StartDateTime = DateTime.Now;
                                        }
                                        currPollGroupModel.DialCount += 1;
                                    }

                                    // Starts the pause countdown that blocks the next manual dial.
                                    ShowPollingWaitTime();
                                }
                                else
                                {
                                    // Taking AutoCallLock again is allowed because Monitor locks
                                    // are reentrant on the same thread. The number is unmarked so
                                    // the reload returns it to CallNumberList.
                                    lock (RealTimeState.AutoCallLock)
                                    {
                                        //写入失败 重置iscall
                                        sql = string.Format("update callnumber set iscall = '0' where id = {0}", callNumber.id);
                                        if (Global.ProgramType != PType.Local)
                                        {
                                            Global.LanDBCommon.ExecuteSql(sql);
                                        }
                                        else
                                        {
                                            SQLiteCommon.ExecuteSql(sql);
                                        }

                                        CommonExcute.LoadCallNumberList(true);
                                    }
                                }
                            }
                            else
                            {
                                // The list was checked outside the lock, so another task can empty
                                // it in between; then only this log line results.
                                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}]号码本已打完,停止轮询呼叫");
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi23"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        });
                    }
                }
                else
                {
                    // A caller-supplied number follows the same quota and rotation rules as a
                    // number from the list.
                    if (excuteDeviceInfo.PollingCount >= PollingCount)
                    {
                        excuteDeviceInfo.PollingCount = 0;
                        //下一通道
                        if (handIndex >= PollingList.Count - 1)
                        {
                            handIndex = 0;
                            StartHandPolling(diyPhone, autoPollEnable);
                            return;
                        }
                        else
                        {
                            handIndex++;
                            StartHandPolling(diyPhone, autoPollEnable);
                            return;
                        }
                    }

                    int timeCount = 0;
                    // This path neither marks nor unmarks the number in the callnumber table; a
                    // number passed down by recursion was already marked by the calling pass.
                    bool result = CommonExcute.CommDial(excuteDeviceInfo, diyPhone, ref timeCount, false, autoPollEnable);
                    // A failed dial here logs nothing and leaves isStopPoll true.
                    if (result)
                    {
                        isStopPoll = false;
                        CurrPhoneNumber = diyPhone;
                        excuteDeviceInfo.PollingCount++;
                        CommonExcute.WriteLog($"执行手动轮询呼叫 device=[{excuteDeviceInfo.deviceName}] phone=[{diyPhone}] ");

                        if (Global.MC41Connected && Global.LANClientPara != null && Global.LANClientPara.pollgroupenable)
                        {
                            if (currPollGroupModel.DialCount == 0)
                            {
                                currPollGroupModel.StartDateTime = DateTime.Now;
                            }
                            currPollGroupModel.DialCount += 1;
                        }

                        ShowPollingWaitTime();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 切换设备轮询
        /// </summary>
        private void SwitchDevicePolling()
        {
            try
            {
                // Only sets the flag and confirms it. The message box argument 1 is passed to the
                // dialog helper as given.
                isSwitchDevice = true;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Info, null, 1);
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        /// <summary>
        /// Starts the background polling loop. Pass a device to begin the rotation at that channel.
        /// </summary>
        public void StartPolling(DeviceInfo excuteDeviceInfo = null)
        {
            try
            {
                string sql = string.Empty;
                DataTable dt = null;
                DeviceList = new List<string>();
                PollingList = new List<string>();
                sql = $"select * from devicecyclic";
                // Same devicecyclic read as in StartHandPolling, from SQLite, with the last row
                // winning.
                dt = SQLiteCommon.GetDataTableBySql(sql);
                foreach (DataRow item in dt.Rows)
                {
                    DeviceList = item["devicelist"].ToString().Split(',').ToList();
                    // Unlike manual polling, this always uses the stored count, even when poll
                    // groups are on.
                    PollingCount = Convert.ToInt32(item["count"]);
                    PollingTime = Convert.ToInt32(item["time"]);
                }


                //过滤未开启轮询的通道
                foreach (var item in DeviceList)
                {
                    // The same filter as StartHandPolling but without the poll-group check; each
                    // dial later filters again with it.
                    if (Global.DeviceList.Any(t => t.deviceName == item))
                    {
                        AutoCallState autoCallModel = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == item);
                        if (autoCallModel != null)
                        {
                            //已经启动任务不要添加
                            if (autoCallModel.isStartAutoCall == false)
                            {
                                PollingList.Add(item);
                            }
                        }
                    }
                }

                // Devices in the rotation are flagged IsPolling, which makes per-device auto call
                // skip them.
                if (Global.CallNumberList != null && Global.CallNumberList.Count > 0)
                {
                    foreach (var item in Global.DeviceList)
                    {
                        if (PollingList.Any(t => t == item.deviceName))
                        {
                            item.IsPolling = true;
                        }
                    }
                    // A snapshot of the list, kept for the start log line.
                    var list = new List<string>(PollingList);
                    // Each start creates a new thread object and replaces the PollingThread
                    // reference, which StopPolling later aborts.
                    PollingThread = new System.Threading.Thread(PollingRunThread);
                    // A background thread does not keep the process alive when the application
                    // exits.
                    PollingThread.IsBackground = true;

                    // The check runs on the passed device, which may be null when the command
                    // starts polling without one.
                    if (!CommonExcute.CheckDeviceEnable(excuteDeviceInfo, true))
                    {
                        // An early return here comes after the devices were flagged IsPolling;
                        // StopPolling is what clears those flags.
                        return;
                    }

                    // The device arrives in PollingRunThread as its object argument, and is null
                    // when none was passed.
                    PollingThread.Start(excuteDeviceInfo);
                    Global.IsStartPolling = true;
                    CommonExcute.WriteLog($"[{string.Join(",", list)}]开始轮询拨打");
                }
                else
                {
                    // Shown without Dispatcher.Invoke; no device is flagged and no thread starts.
                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi23"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Device names from devicecyclic, in stored order, before any filtering.
        /// </summary>
        private List<string> DeviceList;
        /// <summary>
        /// Channels eligible for polling, filtered from DeviceList; handIndex indexes into this
        /// list.
        /// </summary>
        private List<string> PollingList;

        /// <summary>
        /// Successful dials per channel before rotating; set to 1 in StartHandPolling when the box
        /// is connected and poll groups are on.
        /// </summary>
        private int PollingCount;
        /// <summary>
        /// Length in seconds of each countdown between calls.
        /// </summary>
        private int PollingTime;
        /// <summary>
        /// The thread running PollingRunThread; StopPolling aborts it.
        /// </summary>
        private System.Threading.Thread PollingThread;

        /// <summary>
        /// Set by CommandStartPolling.
        /// </summary>
        private bool isAutoPolling = false;

        /// <summary>
        /// Set by SwitchDevicePolling.
        /// </summary>
        private bool isSwitchDevice = false;
        /// <summary>
        /// Repeats dial, wait for the call to start, wait for it to end, then pause, until
        /// StartHandPolling leaves isStopPoll set.
        /// </summary>
        private void PollingRunThread(object obj)
        {
            try
            {
                //找到选中通道开始执行
                DeviceInfo getDevice = obj as DeviceInfo;
                if (getDevice != null)
                {
                    // Starts the rotation at the chosen channel. A name not in the list gives -1,
                    // which becomes 0 below.
                    handIndex = PollingList.IndexOf(getDevice.deviceName);
                }

                handIndex = handIndex < 0 ? 0 : handIndex;
                while (true)
                {
                    // Each pass makes one dial attempt with autoPollEnable true. A successful dial
                    // also starts ShowPollingWaitTime's countdown, which runs while the call is in
                    // progress.
                    StartHandPolling(string.Empty, true);

                    if (isStopPoll)
                    {
                        CommonExcute.WriteLog($"系统停止自动轮询");
                        break;
                    }
                    // Waits on the device StartHandPolling actually used, which may differ from
                    // the one requested.
                    getDevice = currExcuteDeviceinfo;

                    //等待此通道呼出
                    CommonExcute.WriteLog("自动轮询等待呼出");
                    // The device must first leave IDLE/HANGUP. Otherwise the end-of-call wait
                    // below would pass at once, before the call has started.
                    while (true)
                    {
                        // Neither wait below has a timeout; if the device never leaves IDLE or
                        // HANGUP, the thread stays here until StopPolling aborts it.
                        if (getDevice.deviceWorkState != DeivceWorkState.IDLE && getDevice.deviceWorkState != DeivceWorkState.HANGUP)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    //等待当前通话结束
                    CommonExcute.WriteLog("自动轮询等待结束通话");
                    while (true)
                    {
                        if (getDevice.deviceWorkState == DeivceWorkState.IDLE || getDevice.deviceWorkState == DeivceWorkState.HANGUP)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }
                    CommonExcute.WriteLog("自动轮询通话结束");

                    //等待间隔时间
                    for (int n = PollingTime; n > 0; n--)
                    {
                        // This second countdown starts only after the call ends, so consecutive
                        // dials are at least PollingTime seconds apart from hang-up to the next
                        // dial.
                        PollingWaitTime = string.Format("{0}  {1}", CommonExcute.GetStringByName("dengdai"), n);
                        System.Threading.Thread.Sleep(1000);
                    }
                    PollingWaitTime = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // StopPolling's Abort raises ThreadAbortException here, which is logged; the
                // runtime rethrows it at the end of the catch, which ends the thread.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 手动停止轮询
        /// </summary>
        private void StopPolling()
        {
            // Runs on a task so that the abort and the hang-ups don't hold up the UI thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    try
                    {
                        // Abort may throw on a thread that has already ended, so its errors are
                        // swallowed.
                        PollingThread?.Abort();
                    }
                    catch { }
                    // Only devices in the current rotation are released, and those still in a call
                    // are hung up.
                    foreach (var item in Global.DeviceList)
                    {
                        // Uses PollingList as it stands now; StartHandPolling rebuilds it on every
                        // dial, so it reflects the last dial's filtering.
                        if (PollingList.Any(t => t == item.deviceName))
                        {
                            item.IsPolling = false;
                            // Devices already IDLE or HANGUP are only unflagged.
                            if (item.deviceWorkState != DeivceWorkState.HANGUP && item.deviceWorkState != DeivceWorkState.IDLE)
                            {
                                CommonExcute.CommHangUp(item);
                            }
                        }
                    }
                    // Clearing the text also clears the manual-dial gate, though a
                    // ShowPollingWaitTime task still counting can write it again.
                    PollingWaitTime = string.Empty;
                    // IsStartPolling is cleared last, after every hang-up has been sent.
                    Global.IsStartPolling = false;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// Opens the polling settings window modally. Nothing is reloaded here afterwards; the
        /// values are read from devicecyclic again at the next StartPolling or StartHandPolling.
        /// </summary>
        private void SetPolling()
        {
            try
            {
                PollingSetView view = new PollingSetView();
                view.Owner = Application.Current.MainWindow;
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Copies Global.CCIDPhoneNumber unchanged; clipboard errors are only logged.
        /// </summary>
        private void CopyCCIDPhoneNumber()
        {
            try
            {
                System.Windows.Clipboard.SetDataObject(Global.CCIDPhoneNumber);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 查看AI应答详情
        /// </summary>
        private void AIAnswer()
        {
            // The busy indicator covers the lookup and the downloads, and the finally block clears
            // it on every path, including a query with no rows.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Uses the same key, FTP fetch and starttime sort as PlayAllAIAudio, but shows
                    // the dialogue in a window instead of replaying it.
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidakai");

                    if (SelectedCallLog != null)
                    {
                        string sql = string.Format("select * from aianswerinfo where aianswerid = '{0}'", EscapeSql(SelectedCallLog.number + SelectedCallLog.answertime));

                        DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            List<AIAnswerInfoModel> aiAnswerInfoList = new List<AIAnswerInfoModel>();

                            foreach (DataRow dr in dt.Rows)
                            {
                                AIAnswerInfoModel modelData = new AIAnswerInfoModel();
                                modelData.aianswerid = dr["aianswerid"].ToString();
                                modelData.type = dr["type"].ToString();
                                modelData.starttime = dr["starttime"].ToString();
                                modelData.content = dr["content"].ToString();
                                modelData.audiofile = dr["audiofile"].ToString();
                                modelData.startts = dr["startts"].ToString();
                                modelData.endts = dr["endts"].ToString();
                                aiAnswerInfoList.Add(modelData);
                            }

                            string playFileName = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";

                            if (Global.ProgramType == PType.LAN)
                            {
                                var retFtpList = CommonExcute.GetStringByName("zhengzaixiazai");
                                if (!File.Exists(playFileName))
                                {
                                    var FileList = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                                    //如果存在文件则下载
                                    if (FileList.Any(t => t == SelectedCallLog.recordpath))
                                    {
                                        Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);
                                    }
                                }

                                foreach (var item in aiAnswerInfoList)
                                {
                                    string playFileNameAudio = $"{"SpeechRecognAction"}\\{item.audiofile}";
                                    if (!File.Exists(playFileNameAudio))
                                    {
                                        var FileList = Global.ftpCommon.GetFileList(item.audiofile);
                                        //如果存在文件则下载
                                        if (FileList.Any(t => t == item.audiofile))
                                        {
                                            Global.ftpCommon.DownloadFile(item.audiofile, playFileNameAudio);
                                        }
                                    }
                                }
                            }

                            // Cleared before the modal window opens; the finally block clears it
                            // again.
                            Global.IsBusy = false;

                            // The list is sorted and the window created on the dispatcher, because
                            // the window must be owned by the main window.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                aiAnswerInfoList.Sort((x, y) => x.starttime.CompareTo(y.starttime));
                                // Invoke blocks this task until the window closes.
                                var Result = new AIAnswerView(aiAnswerInfoList, SelectedCallLog) { Owner = Application.Current.MainWindow }.ShowDialog();
                            });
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

        /// <summary>
        /// Copies Global.CCID, which OnNavigatedTo fills from the current device when it is blank.
        /// </summary>
        private void CopyCCID()
        {
            try
            {
                System.Windows.Clipboard.SetDataObject(Global.CCID);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 录音转文字
        /// </summary>
        private void RecordToString()
        {
            // The decision runs on the calling thread, and only recognition and download move to
            // tasks. Warnings from the calling thread are shown directly, those from tasks through
            // the dispatcher.
            try
            {
                string msg = "";
                int insertCount = 0;
                View.RecordChangeString msgShow = null;
                // tokenModel is filled by GetToken by reference, and its token is then passed to
                // SpeechRecognFile.
                TokenModel tokenModel = new TokenModel();

                // Without a selected call that has a recording path, nothing happens and no
                // message appears.
                if (SelectedCallLog != null && !string.IsNullOrEmpty(SelectedCallLog.recordpath))
                {
                    string playFileName = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";

                    // The saved conversion is looked up by recording file name only.
                    string sql = string.Format("select result from recordchangestring where recordfile = '{0}'", EscapeSql(SelectedCallLog.recordpath));

                    DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                    // A saved conversion is shown directly. A new conversion runs only when there
                    // is no row or the saved text is blank.
                    if (dt == null || dt.Rows.Count == 0 || string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString()))
                    {
                        // With AI disabled, a warning is shown and nothing is converted.
                        if (Global.AISetStateInfo.AIEnable)
                        {
                            // Refuses while another conversion is running.
                            if (Global.IsRecordToString)
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi64"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                return;
                            }
                            // Three routes: a local file is converted at once; in LAN mode a
                            // missing file is downloaded by FTP and then converted; otherwise a
                            // not-found message is shown.
                            if (File.Exists(playFileName))  //语音文件是否存在
                            {
                                // Recognition runs on a worker task under the busy indicator, and
                                // the result window is marshalled back to the UI thread.
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        Global.IsBusy = true;
                                        // Any AIType other than "0" to "3" ends the task without a
                                        // message.
                                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhuanhuan");

                                        // Only AI type "0" converts speech. Types "1" to "3"
                                        // report a recognition failure.
                                        if (Global.AIInfoModel.AIType == "0")
                                        {
                                            // A failed token request shows a warning and stores
                                            // nothing.
                                            if (NlsCoreSDK.GetToken(Global.AIInfoModel.AccessKeyID, Global.AIInfoModel.AccessKeySecret, ref tokenModel))
                                            {
                                                // Text already recognized during the call is reused,
                                                // so the speech service isn't called again.
                                                if (!string.IsNullOrWhiteSpace(SelectedCallLog.aidialogresult))
                                                {
                                                    msg = SelectedCallLog.aidialogresult; //取已识别的记录
                                                }
                                                else
                                                {
                                                    // The SDK returns a native ANSI string pointer,
                                                    // which is copied into a managed string here.
                                                    msg = Marshal.PtrToStringAnsi(NlsCoreSDK.SpeechRecognFile(
                                                                                                        tokenModel.token,
                                                                                                        Global.AIInfoModel.AppKey,
                                                                                                        playFileName));  // 返回识别结果
                                                }

                                                // Only non-blank text is stored, so a failed
                                                // recognition can be retried later.
                                                if (!string.IsNullOrWhiteSpace(msg))
                                                {
                                                    //插入到录音转文本记录
                                                    sql = string.Format("insert into recordchangestring(recordfile,result) values('{0}','{1}')",
                                                                            EscapeSql(SelectedCallLog.recordpath),
                                                                            EscapeSql(msg));

                                                    // The result window opens whatever the insert
                                                    // returned.
                                                    insertCount = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);

                                                    // Invoke waits for the modal window, so IsBusy stays
                                                    // true until it closes and the finally block runs.
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        msgShow = new RecordChangeString(msg, "");
                                                        msgShow.Owner = Application.Current.MainWindow;
                                                        msgShow.ShowDialog();
                                                    });
                                                }
                                                else
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                                    });
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi31"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                                });
                                                return;
                                            }
                                        }
                                        else if (Global.AIInfoModel.AIType == "1")
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                            });
                                            return;
                                        }
                                        else if (Global.AIInfoModel.AIType == "2")
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                            });
                                            return;
                                        }
                                        else if (Global.AIInfoModel.AIType == "3")
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                            });
                                            return;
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
                            else if (Global.ProgramType == PType.LAN)
                            {
                                var FileList = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                                if (FileList == null)
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi41"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                }
                                if (FileList.Any(t => t == SelectedCallLog.recordpath))
                                {
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            Global.IsBusy = true;
                                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");

                                            // Success is decided by DownloadFile's return value
                                            // alone; unlike PlayRecord, the file size is not
                                            // checked here.
                                            if (Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName))
                                            {
                                                // The same busy session switches its message from
                                                // downloading to converting.
                                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhuanhuan");

                                                if (NlsCoreSDK.GetToken(Global.AIInfoModel.AccessKeyID, Global.AIInfoModel.AccessKeySecret, ref tokenModel))
                                                {
                                                    if (!string.IsNullOrWhiteSpace(SelectedCallLog.aidialogresult))
                                                    {
                                                        msg = SelectedCallLog.aidialogresult; //取已识别的记录
                                                    }
                                                    else
                                                    {
                                                        msg = Marshal.PtrToStringAnsi(NlsCoreSDK.SpeechRecognFile(
                                                                                                       tokenModel.token,
                                                                                                       Global.AIInfoModel.AppKey,
                                                                                                       playFileName));  // 返回识别结果
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(msg))
                                                    {
                                                        //插入到录音转文本记录
                                                        sql = string.Format("insert into recordchangestring(recordfile,result) values('{0}','{1}')",
                                                                                EscapeSql(SelectedCallLog.recordpath),
                                                                                EscapeSql(msg));

                                                        insertCount = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);

                                                        Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            msgShow = new RecordChangeString(msg, "");
                                                            msgShow.Owner = Application.Current.MainWindow;
                                                            msgShow.ShowDialog();
                                                        });
                                                    }
                                                    else
                                                    {
                                                        Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibieshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                                        });
                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi31"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                                    });
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiazaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                                });
                                                return;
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
                                else
                                {
                                    // Shown when the FTP listing does not contain the file.
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                }
                            }
                            else
                            {
                                // Shown in Local mode when the file is not on disk.
                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                            }
                        }
                        else
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi55"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }
                    }
                    else
                    {
                        // A saved conversion is read from the first row and column and shown on
                        // the calling thread, with no AI setting or file checks.
                        msg = dt.Rows[0][0].ToString();
                        msgShow = new RecordChangeString(msg, "");
                        msgShow.Owner = Application.Current.MainWindow;
                        msgShow.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 导出录音文件
        /// </summary>
        private void ExportRecord()
        {
            try
            {
                // With no selection or an empty recording path nothing happens, unlike PlayRecord,
                // which shows a message for an empty path.
                if (SelectedCallLog != null && !string.IsNullOrEmpty(SelectedCallLog.recordpath))
                {
                    string playFileName = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";

                    string savePath = string.Empty;
                    var filter = string.Empty;
                    // The save filter follows whether "wav" appears anywhere in the path; anything
                    // else is offered as mp3.
                    if (SelectedCallLog.recordpath.ToLower().Contains("wav"))
                    {
                        filter = "Wav file|*.wav";
                    }
                    else
                    {
                        filter = "Wav file|*.mp3";
                    }
                    // A local file is exported at once on the calling thread; in LAN mode a
                    // missing file is downloaded on a task first; otherwise a not-found message is
                    // shown.
                    if (File.Exists(playFileName))  //语音文件是否存在
                    {
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = filter;
                        saveFileDialog.Title = CommonExcute.GetStringByName("daochuluyin");
                        // The suggested name strips '-', ':' and spaces from the answer time, so
                        // it is valid as a file name.
                        saveFileDialog.FileName = CommonExcute.GetStringByName("tonghualuyin") + SelectedCallLog.answertime.Replace("-", "").Replace(":", "").Replace(" ", "");
                        // Cancelling the dialog copies nothing and shows no message.
                        if (saveFileDialog.ShowDialog().GetValueOrDefault())
                        {
                            savePath = saveFileDialog.FileName;
                            // Overwrites an existing file at the chosen path.
                            File.Copy(playFileName, savePath, true);
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Info);
                        }
                    }
                    else if (Global.ProgramType == PType.LAN)
                    {
                        var FileList = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                        if (FileList == null)
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi41"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }
                        if (FileList.Any(t => t == SelectedCallLog.recordpath))
                        {
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    Global.IsBusy = true;
                                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");

                                    // The download lands in RecordPath, so later plays and exports
                                    // of this call find it on disk.
                                    if (Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName))
                                    {
                                        // The save dialog is opened on the UI thread, not on this
                                        // download task.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            // Uses the same filter and suggested name as the local
                                            // branch.
                                            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                                            saveFileDialog.Filter = filter;
                                            saveFileDialog.Title = CommonExcute.GetStringByName("daochuluyin");
                                            saveFileDialog.FileName = CommonExcute.GetStringByName("tonghualuyin") + SelectedCallLog.answertime.Replace("-", "").Replace(":", "").Replace(" ", "");
                                            if (saveFileDialog.ShowDialog().GetValueOrDefault())
                                            {
                                                savePath = saveFileDialog.FileName;
                                                File.Copy(playFileName, savePath, true);
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Info);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiazaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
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
                        else
                        {
                            // Shown when the FTP listing does not contain the file.
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }
                    }
                    else
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        private void StopPlay()
        {
            try
            {
                // Nothing here cancels a running PlayAllAIAudio loop, which goes on to its next
                // segment after its current wait.
                CommonExcute.StopAudio();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 通话记录列表
        /// </summary>
        private ObservableCollection<CallLogRecord> callLogList;

        /// <summary>
        /// 通话记录列表
        /// </summary>
        public ObservableCollection<CallLogRecord> CallLogList
        {
            get { return callLogList; }
            set
            {
                // GetCallLog assigns a new collection each time rather than editing this one, so
                // the change notification is what refreshes the grid.
                callLogList = value;
                this.RaisePropertyChanged("CallLogList");
            }
        }

        /// <summary>
        /// 选中的通话记录
        /// </summary>
        private CallLogRecord selectedCallLog;

        /// <summary>
        /// 选中的通话记录
        /// </summary>
        public CallLogRecord SelectedCallLog
        {
            get { return selectedCallLog; }
            set
            {
                // Read by the playback, export, transcription and AI commands, which do nothing
                // when it is null, and by RemarkEdit.
                selectedCallLog = value;
                this.RaisePropertyChanged("SelectedCallLog");
            }
        }

        /// <summary>
        /// 通话记录条数
        /// </summary>
        private int callTotalCount;

        /// <summary>
        /// 通话记录条数
        /// </summary>
        public int CallTotalCount
        {
            get { return callTotalCount; }
            set
            {
                // Set from the count query in GetCallLog together with Global.CallTotalCount.
                callTotalCount = value;
                this.RaisePropertyChanged("CallTotalCount");
            }
        }


        /// <summary>
        /// 今日通话分钟数
        /// </summary>
        private int callMinute;

        /// <summary>
        /// 今日通话分钟数
        /// </summary>
        public int CallMinute
        {
            get { return callMinute; }
            set
            {
                callMinute = value;
                this.RaisePropertyChanged("CallMinute");
            }
        }



        /// <summary>
        /// 获取通话记录
        /// </summary>
        public void GetCallLog()
        {
            try
            {
                // Builds one join test per custom phone column, e.g. columns 电话1 and 电话2 give
                // "a.number = b.电话1" and "a.number = b.电话2", which are joined by or into the
                // contact match.
                List<string> diyPhoneCheckList = new List<string>();
                foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                {
                    diyPhoneCheckList.Add(string.Format("a.number = b.{0}", item));
                }
                // Takes the five newest calls. Each is matched to contacts by the main phone or by
                // any custom phone column.
                string sql = $"select a.*,b.name from (select * from calllog order by answertime desc limit 0,5) as a left join contactsinfo b on (b.phone = a.number {(diyPhoneCheckList.Count > 0 ? " or " + string.Join(" or ", diyPhoneCheckList) : "")})";

                if (Global.ProgramType == PType.LAN)
                {
                    // Only LAN mode filters by user; Local mode keeps the unfiltered query.
                    if (!Global.IsAdmin)
                    {
                        // A non-admin LAN user sees calls and contacts from their own ID plus the
                        // UserMember clause. The clause is rewritten to b.userid for the contacts
                        // side.
                        sql = $"select a.*,b.name,b.smartphoneisowncreate from (select * from calllog where (userid = {Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")}) order by answertime desc limit 0,5) as a left join contactsinfo b on (b.phone = a.number {(diyPhoneCheckList.Count > 0 ? " or " + string.Join(" or ", diyPhoneCheckList) : "")}) and (b.userid = {Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember.Replace("userid", "b.userid") : "")})";
                    }
                    else
                    {
                        // An admin sees only calls with their own user ID, and contacts are joined
                        // without a user filter. Both LAN queries also select
                        // b.smartphoneisowncreate, which the masking below reads.
                        sql = $"select a.*,b.name,b.smartphoneisowncreate from (select * from calllog where (userid = {Global.LoginUser.ID}) order by answertime desc limit 0,5) as a left join contactsinfo b on (b.phone = a.number {(diyPhoneCheckList.Count > 0 ? " or " + string.Join(" or ", diyPhoneCheckList) : "")})";
                    }
                }

                // Because of the left join, a call that matches several contacts comes back once
                // per match, so more than five rows can appear; a call with no matching contact
                // gets an empty name.
                DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                ObservableCollection<CallLogRecord> callLogRecordList = new ObservableCollection<CallLogRecord>();

                // A null table leaves the list and the counts as they were.
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string strType = string.Empty;
                        // Rows missing a type or number are skipped.
                        if (!string.IsNullOrWhiteSpace(dr["type"].ToString()) && !string.IsNullOrWhiteSpace(dr["number"].ToString()))
                        {
                            // Types 0 to 3 map to four labels, and any other number leaves the
                            // type empty. A non-numeric type throws, and the catch abandons the
                            // whole refresh.
                            switch (Convert.ToInt32(dr["type"]))
                            {
                                case 0:
                                    strType = CommonExcute.GetStringByName("huchu");
                                    break;
                                case 1:
                                    strType = CommonExcute.GetStringByName("huchuweijietong");
                                    break;
                                case 2:
                                    strType = CommonExcute.GetStringByName("huru");
                                    break;
                                case 3:
                                    strType = CommonExcute.GetStringByName("huruweijietong");
                                    break;
                                default:
                                    break;
                            }

                            // The index is the row's position in the result, plus one. Skipped
                            // rows still take a number, so gaps can appear.
                            int index = dt.Rows.IndexOf(dr) + 1;

                            CallLogRecord model = new CallLogRecord();
                            model.index = index;
                            model.id = Convert.ToInt32(dr["id"]);
                            model.devicename = dr["devicename"].ToString();
                            model.number = dr["number"].ToString();
                            // displaynumber starts as the raw number and is replaced by a masked
                            // form only in the LAN branch below.
                            model.displaynumber = dr["number"].ToString();
                            model.type = strType;
                            model.answertime = dr["answertime"].ToString();
                            string talkTime = dr["talktime"].ToString();
                            model.talktime = CommonExcute.GetTimeBySeconds(talkTime);
                            model.airesult = dr["airesult"].ToString();
                            // Only "0" selects the first label; any other value, including an
                            // empty one, selects the second.
                            model.transfertype = dr["transfertype"].ToString() == "0" ? CommonExcute.GetStringByName("weizhuanjie") : CommonExcute.GetStringByName("yizhuanjie");
                            model.dtmf = dr["dtmf"].ToString();
                            model.isrecord = dr["isrecord"].ToString() == "0" ? CommonExcute.GetStringByName("wu") : CommonExcute.GetStringByName("you");
                            model.recordpath = dr["recordpath"].ToString();
                            model.remark = dr["remark"].ToString();
                            // haverecord is true for any isrecord value other than "0".
                            model.haverecord = dr["isrecord"].ToString() == "0" ? false : true;

                            //匹配到的联系人
                            model.name = dr["name"].ToString();
                            model.localnumber = dr["localnumber"].ToString();
                            //振铃时间
                            model.ringtime = CommonExcute.GetTimeBySeconds(dr["ringtime"].ToString());

                            if (Global.ProgramType == PType.LAN)
                            {
                                model.userid = Convert.ToInt32(dr["userid"]);
                                // The full user list is fetched again for every row, and a user ID
                                // with no match leaves username null.
                                model.username = Global.LanDBCommon.GetList<User>("", "").FirstOrDefault(t => t.ID == model.userid)?.UserName;
                                if (!Global.IsAdmin && !Global.IsLookHideNumber)
                                {
                                    // Non-admins without rights to see hidden numbers get a masked
                                    // number for contacts they didn't create. The real number
                                    // stays in number.
                                    model.displaynumber = dr["smartphoneisowncreate"].ToString().ToLower() == "false" ? CommonExcute.GetHideNumber(model.number) : model.number;
                                }
                            }

                            // RecordToString later reuses aidialogresult instead of calling speech
                            // recognition again.
                            model.aidialogresult = dr["aidialogresult"].ToString();

                            callLogRecordList.Add(model);
                        }
                    }

                    //通话记录总数
                    sql = $"select count(*) from calllog";
                    if (Global.ProgramType == PType.LAN)
                    {
                        // In LAN mode the total counts only the current user's calls, even for
                        // members visible above.
                        sql = $"select count(*) from calllog where userid = ({Global.LoginUser.ID})";
                    }

                    dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                    int totalCount;
                    // The same total goes to the view and to the global count.
                    CallTotalCount = totalCount = Convert.ToInt32(dt.Rows[0][0]);
                    Global.CallTotalCount = totalCount;

                    // The list is replaced only after the count query succeeds; an exception there
                    // leaves the old list shown.
                    CallLogList = callLogRecordList;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 备注编辑
        /// </summary>
        private void RemarkEdit()
        {
            try
            {
                // A true dialog result saves SelectedCallLog.remark by id and reloads the five
                // newest calls; any other result changes nothing in the database.
                var result = new CallLogRemartEdit(SelectedCallLog) { Owner = Application.Current.MainWindow }.ShowDialog();

                if (result.GetValueOrDefault())
                {
                    string sql = $"update calllog set remark = '{EscapeSql(SelectedCallLog.remark)}' where id = {SelectedCallLog.id}";

                    if (Global.ProgramType != PType.Local)
                    {
                        Global.LanDBCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        SQLiteCommon.ExecuteSql(sql);
                    }

                    // The reload rebuilds CallLogList from the database, so the grid shows the
                    // remark as stored.
                    GetCallLog();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 开始自动呼叫
        /// </summary>
        public void StartAutoCall()
        {
            try
            {
                // In multi-device mode every device gets its own task; otherwise only the current
                // device does.
                if (IsMultiDeviceEnable)
                {
                    // StartAutoCallByDeviceInfo itself skips the device types and polling devices
                    // it does not handle.
                    foreach (var item in Global.DeviceList)
                    {
                        StartAutoCallByDeviceInfo(item);
                    }
                }
                else
                {
                    // Single-device mode uses Global.DeviceInfo only.
                    StartAutoCallByDeviceInfo(Global.DeviceInfo);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 设置的开始锁
        /// </summary>
        object StartAutoCallLock = new object();

        /// <summary>
        /// Starts a once-a-second timer for one device. Each tick takes the next number and dials
        /// it, until the list empties or a dial fails.
        /// </summary>
        public void StartAutoCallByDeviceInfo(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // With transfer dial type "2" and the double AXB version, the X device is kept out
                // of auto calls.
                if (Global.ConfigInfo.TransferDialType == "2")
                {
                    if (Global.ConfigInfo.DoubleAXBVersion.GetValueOrDefault())
                    {
                        // The X device is looked up by its configured name once and then cached in
                        // Global.DeviceInfoX.
                        if (Global.DeviceInfoX == null)
                        {
                            Global.DeviceInfoX = Global.DeviceList.FirstOrDefault(t => t.deviceName == Global.ConfigInfo.DeviceInfoX);
                        }

                        // Only the configured X device is excluded; every other device carries on.
                        if (Global.DeviceInfoX != null && excuteDeviceInfo.deviceName == Global.DeviceInfoX.deviceName)
                        {
                            return;
                        }
                    }
                }

                //无自适应设备
                if (excuteDeviceInfo.deviceType != DeviceType.CB08 && excuteDeviceInfo.deviceType != DeviceType.AS03 && excuteDeviceInfo.deviceType != DeviceType.AS04 && !excuteDeviceInfo.IsPolling)
                {
                    // Only devices other than CB08, AS03 and AS04 that are not polling get here;
                    // the others return silently.
                    if (!CommonExcute.CheckDeviceEnable(excuteDeviceInfo, true))
                    {
                        return;
                    }

                    //判断是否有外呼号码需要呼叫
                    if (Global.CallNumberList != null && Global.CallNumberList.Count > 0)
                    {
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 开始自动呼叫任务 Count = " + Global.CallNumberList.Count.ToString());

                        // Each device has its own AutoCallState in Global.AutoCallList, holding
                        // the timer and the isStartAutoCall and isCalling flags.
                        AutoCallState autoCallModel = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName);
                        // A device whose task is already running is not started twice.
                        if (autoCallModel.isStartAutoCall)
                        {
                            CommonExcute.WriteLog($"[{autoCallModel.deviceInfo.deviceName}] 已经开始自动呼叫,不重复开启");
                            return;
                        }

                        lock (StartAutoCallLock)
                        {
                            // The flag is set before the timer exists; StopAutoCallByDeviceInfo
                            // clears it under the same lock.
                            autoCallModel.isStartAutoCall = true;
                        }

                        // A new DispatcherTimer on each start; it ticks on the dispatcher of the
                        // thread that runs this method.
                        autoCallModel.timer = new DispatcherTimer();
                        // Each tick hands the work to a task, so the dispatcher never blocks on
                        // dialling or waiting.
                        autoCallModel.timer.Tick += (s, a) =>
                        {
                            try
                            {
                                // A tick that finds the flag cleared queues no task.
                                if (autoCallModel.isStartAutoCall)
                                {
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            // The list is checked outside any lock; the take below
                                            // checks again for null.
                                            if (Global.CallNumberList.Count > 0)
                                            {
                                                bool isCanCall = false;
                                                // isCalling is claimed under the lock, so a tick
                                                // that fires mid-call skips instead of starting a
                                                // second dial.
                                                lock (RealTimeState.AutoCallLock)
                                                {
                                                    if (!autoCallModel.isCalling)
                                                    {
                                                        isCanCall = true;
                                                        autoCallModel.isCalling = true;
                                                    }
                                                }

                                                if (isCanCall)
                                                {
                                                    Global.IsBusy = true;
                                                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhunbeihujiao");

                                                    autoCallModel.isCalling = true;

                                                    Common.CallNumber callNumber = new Common.CallNumber();
                                                    bool isCrashCall = false;
                                                    string sql = string.Empty;
                                                    lock (RealTimeState.AutoCallLock)
                                                    {
                                                        // The head of the list is taken under the same lock
                                                        // StartHandPolling uses, so the two never take an
                                                        // entry at the same time.
                                                        callNumber = Global.CallNumberList.FirstOrDefault();

                                                        if (callNumber != null)
                                                        {
                                                            bool isUpdateSucee = false;//更新成功

                                                            sql = string.Format("update callnumber set iscall = '1' where id = {0}", callNumber.id);

                                                            // Marking the number as called is tried up to 3
                                                            // times, one second apart. A failure is logged, and
                                                            // the dial still goes ahead.
                                                            for (int n = 0; n < 3; n++)
                                                            {
                                                                int result = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                                                                if (result > 0)
                                                                {
                                                                    isUpdateSucee = true;
                                                                    break;
                                                                }

                                                                // The retries sleep while AutoCallLock is held, so
                                                                // other devices' tasks and StartHandPolling can wait
                                                                // up to about three seconds.
                                                                System.Threading.Thread.Sleep(1000);
                                                            }

                                                            if (!isUpdateSucee)
                                                            {
                                                                CommonExcute.WriteLog($"AutoCall Update CallNumber Error sql = [{sql}]");
                                                            }
                                                            else
                                                            {
                                                                // Only a successful update is written to the SQL
                                                                // log.
                                                                CommonExcute.WriteSqlLog(sql);
                                                            }

                                                            // The list is reloaded even when the update failed.
                                                            CommonExcute.LoadCallNumberList(false);
                                                        }
                                                        else
                                                        {
                                                            // An empty list at take time aborts this tick and
                                                            // releases isCalling.
                                                            isCrashCall = true;
                                                        }
                                                    }

                                                    int timeCount = 0;
                                                    bool callResult = false;
                                                    // A null entry leaves dialNumber empty, but
                                                    // isCrashCall is already set, so nothing is dialled.
                                                    string dialNumber = callNumber?.number ?? string.Empty;

                                                    //POI号码取号
                                                    if (dialNumber.Contains("system_poi_"))
                                                    {
                                                        // Example: "system_poi_123" gives poi "123". Replace
                                                        // removes the marker wherever it appears in the
                                                        // string.
                                                        string poi = dialNumber.Replace("system_poi_", "");
                                                        if (!string.IsNullOrWhiteSpace(poi))
                                                        {
                                                            string postData = string.Empty;
                                                            string postResult = string.Empty;
                                                            // Requests are serialized, so two channels don't
                                                            // fetch for the same poi at once.
                                                            lock (poiuselock)
                                                            {
                                                                postData = $"type=getphone&poi={poi}";
                                                                // Only the request sits inside poiuselock; parsing
                                                                // the reply and the contact updates run outside it.
                                                                postResult = CommonExcute.PostJsonUrl("http://127.0.0.1:8888", postData, "application/json", "default", 15000);
                                                            }

                                                            // "-1" means the request failed, and code "1" means
                                                            // no number was found. Both abort this tick.
                                                            if (postResult != "-1")
                                                            {
                                                                // A null result shows a format-error message and
                                                                // aborts the tick.
                                                                ContactsViewModel.PoiModel poiModel = CommonExcute.StringToObject<ContactsViewModel.PoiModel>(postResult);
                                                                if (poiModel != null)
                                                                {
                                                                    if (poiModel.code != "1")
                                                                    {
                                                                        // Up to four '|'-separated numbers are returned. The
                                                                        // first is dialled, and the rest fill 电话1 to 电话3.
                                                                        string[] phones = poiModel.phone.Split('|');
                                                                        // Example: "A|B" sets phone0 to A and phone1 to B
                                                                        // and leaves phone2 and phone3 empty.
                                                                        string phone0 = phones[0];
                                                                        string phone1 = string.Empty;
                                                                        string phone2 = string.Empty;
                                                                        string phone3 = string.Empty;
                                                                        if (phones.Length > 1)
                                                                        {
                                                                            phone1 = phones[1];
                                                                        }
                                                                        if (phones.Length > 2)
                                                                        {
                                                                            phone2 = phones[2];
                                                                        }
                                                                        if (phones.Length > 3)
                                                                        {
                                                                            phone3 = phones[3];
                                                                        }

                                                                        // Other contacts holding the same first number are
                                                                        // removed before this poi's contact takes it.
                                                                        sql = $"delete from contactsinfo where phone = '{EscapeSql(phone0)}' and poi<>'{EscapeSql(poi)}'";
                                                                        if (Global.ProgramType != PType.Local)
                                                                        {
                                                                            Global.LanDBCommon.ExecuteSql(sql);
                                                                        }
                                                                        else
                                                                        {
                                                                            SQLiteCommon.ExecuteSql(sql);
                                                                        }
                                                                        // Each statement is logged after it runs, whatever
                                                                        // its result.
                                                                        CommonExcute.WriteLog(sql);

                                                                        // Updates every contact with this poi: phone gets
                                                                        // the number about to be dialled, 电话1 to 电话3 the
                                                                        // others, and remark the returned address.
                                                                        sql = $"update contactsinfo set phone='{EscapeSql(phone0)}',电话1='{EscapeSql(phone1)}',电话2='{EscapeSql(phone2)}',电话3='{EscapeSql(phone3)}',remark='{EscapeSql(poiModel.address)}' where poi='{EscapeSql(poi)}'";
                                                                        if (Global.ProgramType != PType.Local)
                                                                        {
                                                                            Global.LanDBCommon.ExecuteSql(sql);
                                                                        }
                                                                        else
                                                                        {
                                                                            SQLiteCommon.ExecuteSql(sql);
                                                                        }
                                                                        CommonExcute.WriteLog(sql);

                                                                        dialNumber = phone0;
                                                                    }
                                                                    else
                                                                    {
                                                                        Application.Current.Dispatcher.Invoke(() =>
                                                                        {
                                                                            // The POI messages pass null and 10 to the dialog
                                                                            // helper as given, and each of these branches aborts
                                                                            // the tick.
                                                                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("zhaobudaopoihaoma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning, null, 10);
                                                                        });
                                                                        isCrashCall = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Application.Current.Dispatcher.Invoke(() =>
                                                                    {
                                                                        WpfUIKit.Controls.DialogWindow.ShowMessage("poi返回格式错误", CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning, null, 10);
                                                                    });
                                                                    isCrashCall = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Application.Current.Dispatcher.Invoke(() =>
                                                                {
                                                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("quhaoshibai"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning, null, 10);
                                                                });
                                                                isCrashCall = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            isCrashCall = true;
                                                        }
                                                    }

                                                    // Every abort before dialling ends here and frees
                                                    // isCalling for the next tick. After a POI failure
                                                    // the entry stays marked called, since nothing on
                                                    // this path unmarks it.
                                                    if (isCrashCall)
                                                    {
                                                        autoCallModel.isCalling = false;
                                                        return;
                                                    }

                                                    // Waits until the device is idle, then gives it
                                                    // three more seconds before dialling.
                                                    while (true)
                                                    {
                                                        if (autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.IDLE || autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.HANGUP)
                                                        {
                                                            System.Threading.Thread.Sleep(3000);
                                                            break;
                                                        }

                                                        CommonExcute.WriteLog($"执行自动呼叫等待 设备状态：[{autoCallModel.deviceInfo.deviceWorkState.ToString()}]");

                                                        System.Threading.Thread.Sleep(1000);
                                                    }

                                                    // The PIN check runs before every dial when
                                                    // BeforeDialCheckPin is set. The dial that follows
                                                    // uses dialNumber, the POI result when there was
                                                    // one, with the entry's hmdType.
                                                    if (Global.ConfigInfo.BeforeDialCheckPin.GetValueOrDefault())
                                                    {
                                                        CommonExcute.CheckCloudManageSIMPin(excuteDeviceInfo);
                                                    }

                                                    //特殊号码呼叫
                                                    callResult = CommonExcute.CommDial(autoCallModel.deviceInfo, dialNumber, ref timeCount, true, false, callNumber.hmdType);

                                                    // The log shows callNumber.number, the list entry,
                                                    // even when a POI lookup replaced the dialled
                                                    // number.
                                                    CommonExcute.WriteLog($"执行自动呼叫 device=[{autoCallModel.deviceInfo.deviceName}] phone=[{callNumber.number}] id=[{callNumber.id}] 剩余数量=[{Global.CallNumberList.Count}]");

                                                    if (!callResult)
                                                    {
                                                        // timeCount 3 puts the number back and stops this
                                                        // device's task.
                                                        if (timeCount == 3)
                                                        {
                                                            // The entry is unmarked and the list reloaded, so it
                                                            // can be taken again later.
                                                            lock (RealTimeState.AutoCallLock)
                                                            {
                                                                sql = string.Format("update callnumber set iscall = '0' where id = {0}", callNumber.id);
                                                                if (Global.ProgramType != PType.Local)
                                                                {
                                                                    Global.LanDBCommon.ExecuteSql(sql);
                                                                }
                                                                else
                                                                {
                                                                    SQLiteCommon.ExecuteSql(sql);
                                                                }

                                                                CommonExcute.LoadCallNumberList(false);
                                                            }

                                                            // The timer is stopped through the dispatcher it
                                                            // belongs to.
                                                            Application.Current.Dispatcher.Invoke(() =>
                                                            {
                                                                autoCallModel.timer.Stop();
                                                            });
                                                            lock (StartAutoCallLock)
                                                            {
                                                                autoCallModel.isStartAutoCall = false;
                                                            }
                                                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}]呼叫失败,停止自动呼叫任务 Count = " + Global.CallNumberList.Count.ToString());
                                                            autoCallModel.isCalling = false;
                                                        }

                                                        //请求版本获取状态
                                                        IntPtr ptr = IntPtr.Zero;
                                                        bool isRead = false;
                                                        // This state check runs after every failed dial,
                                                        // whatever timeCount was, including after the task
                                                        // was stopped just above.
                                                        CommonExcute.WriteLog($"Send GetDeviceState_Multi({autoCallModel.deviceInfo.deviceName},IntPtr)");
                                                        // After a failed dial, the device state is read. Any
                                                        // state other than "8" waits until it reports "8",
                                                        // then 10 more seconds, then redials the stored
                                                        // number.
                                                        isRead = SmartPhoneBoxSDK.GetDeviceState_Multi(autoCallModel.deviceInfo.deviceName, ref ptr);
                                                        CommonExcute.WriteLog($"Return GetDeviceState_Multi isRead");
                                                        if (isRead)
                                                        {
                                                            DeviceState_t st = (DeviceState_t)Marshal.PtrToStructure(ptr, typeof(DeviceState_t));
                                                            // The native state buffer is freed right after it is
                                                            // copied.
                                                            SmartPhoneBoxSDK.Free(ptr);
                                                            string str = st.state.ToString();
                                                            CommonExcute.WriteLog("Device State = " + str);

                                                            // The redial after the wait uses callNumber.number,
                                                            // not a POI-resolved dialNumber. The wait loop has
                                                            // no timeout.
                                                            if (str != "8")
                                                            {
                                                                while (true)
                                                                {
                                                                    CommonExcute.WriteLog($"Send GetDeviceState_Multi({autoCallModel.deviceInfo.deviceName},IntPtr)");
                                                                    isRead = SmartPhoneBoxSDK.GetDeviceState_Multi(autoCallModel.deviceInfo.deviceName, ref ptr);
                                                                    CommonExcute.WriteLog($"Return GetDeviceState_Multi isRead");
                                                                    if (isRead)
                                                                    {
                                                                        st = (DeviceState_t)Marshal.PtrToStructure(ptr, typeof(DeviceState_t));
                                                                        SmartPhoneBoxSDK.Free(ptr);
                                                                        str = st.state.ToString();
                                                                        if (str == "8")
                                                                        {
                                                                            System.Threading.Thread.Sleep(10000);
                                                                            break;
                                                                        }
                                                                    }
                                                                    System.Threading.Thread.Sleep(1000);
                                                                }
                                                                //重呼
                                                                callResult = CommonExcute.CommDial(autoCallModel.deviceInfo, callNumber.number, ref timeCount, true, false, callNumber.hmdType);
                                                            }
                                                        }
                                                    }

                                                    // Reached after any redial: only a dial that still
                                                    // failed, on a device now IDLE or HANGUP, goes
                                                    // through the timeCount cases below.
                                                    if (callResult == false && (autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.IDLE || autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.HANGUP))
                                                    {
                                                        // timeCount 0 on an idle device puts the number back
                                                        // and stops the task. It first waits for the device
                                                        // to be idle again.
                                                        if (timeCount == 0)
                                                        {
                                                            if (!isCrashCall)
                                                            {
                                                                lock (RealTimeState.AutoCallLock)
                                                                {
                                                                    sql = string.Format("update callnumber set iscall = '0' where id = {0}", callNumber.id);
                                                                    if (Global.ProgramType != PType.Local)
                                                                    {
                                                                        Global.LanDBCommon.ExecuteSql(sql);
                                                                    }
                                                                    else
                                                                    {
                                                                        SQLiteCommon.ExecuteSql(sql);
                                                                    }

                                                                    CommonExcute.LoadCallNumberList(false);
                                                                }
                                                            }

                                                            Application.Current.Dispatcher.Invoke(() =>
                                                            {
                                                                autoCallModel.timer.Stop();
                                                            });

                                                            while (true)
                                                            {
                                                                System.Threading.Thread.Sleep(1000);

                                                                if (autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.IDLE || autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.HANGUP)
                                                                {
                                                                    break;
                                                                }
                                                            }

                                                            lock (StartAutoCallLock)
                                                            {
                                                                autoCallModel.isStartAutoCall = false;
                                                            }

                                                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}]呼叫失败,停止自动呼叫任务 Count = " + Global.CallNumberList.Count.ToString());
                                                            autoCallModel.isCalling = false;
                                                        }
                                                        else if (timeCount == 1 || timeCount == 2)
                                                        {
                                                            // timeCount 1 or 2 only releases isCalling, so the
                                                            // next tick takes a new number, and the failed one
                                                            // stays marked called. A successful dial leaves
                                                            // isCalling true in this method, so ticks keep
                                                            // skipping while it stays set.
                                                            autoCallModel.isCalling = false;
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // An empty list stops the timer and waits for the
                                                // device to be IDLE; HANGUP does not end this wait.
                                                // The task is then marked stopped.
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    autoCallModel.timer.Stop();
                                                });

                                                // isCalling is released before the wait, while
                                                // isStartAutoCall stays true until the device is
                                                // IDLE.
                                                autoCallModel.isCalling = false;

                                                while (true)
                                                {
                                                    System.Threading.Thread.Sleep(1000);

                                                    if (autoCallModel.deviceInfo.deviceWorkState == DeivceWorkState.IDLE)
                                                    {
                                                        break;
                                                    }
                                                }
                                                lock (StartAutoCallLock)
                                                {
                                                    autoCallModel.isStartAutoCall = false;
                                                }

                                                CommonExcute.WriteLog("停止自动呼叫任务 Count = " + Global.CallNumberList.Count.ToString());
                                            }
                                            // Assigned to itself so that its setter runs.
                                            Global.AutoCallStateInfo = Global.AutoCallStateInfo;
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonExcute.WriteException(ex);
                                        }
                                    });

                                }

                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                        };

                        // Ticks then come about once a second; each tick only queues a task, and
                        // isCalling keeps overlapping ticks from dialling twice.
                        autoCallModel.timer.Start();
                        autoCallModel.timer.Interval = new TimeSpan(0, 0, 1);
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Shown when there is nothing to call; no timer is created.
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi23"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 播放录音
        /// </summary>
        private void PlayRecord()
        {
            try
            {
                if (SelectedCallLog != null)
                {
                    if (!string.IsNullOrEmpty(SelectedCallLog.recordpath))
                    {
                        string playFileName = $"{Global.ConfigInfo.RecordPath}\\{SelectedCallLog.recordpath}";
                        // A local file plays at once on the calling thread, without the busy
                        // indicator.
                        if (File.Exists(playFileName))  //语音文件是否存在
                        {
                            CommonExcute.PlayAudio(playFileName, 0);  //播放语音
                        }
                        else if (Global.ProgramType == PType.LAN)
                        {
                            var FileList = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                            if (FileList == null)
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi41"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                            }
                            if (FileList.Any(t => t == SelectedCallLog.recordpath))
                            {
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        Global.IsBusy = true;
                                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");

                                        bool isSucee = Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);

                                        if (isSucee)
                                        {
                                            if (File.Exists(playFileName))
                                            {
                                                FileInfo fi = new FileInfo(playFileName);
                                                // A zero-length download counts as failed and is
                                                // deleted, so the next attempt downloads it again.
                                                if (fi.Length > 0)
                                                {
                                                    isSucee = true;
                                                }
                                                else
                                                {
                                                    File.Delete(playFileName);
                                                    isSucee = false;
                                                }
                                            }
                                            else
                                            {
                                                isSucee = false;
                                            }
                                        }

                                        if (isSucee)
                                        {
                                            // Played from the download task once the file is known
                                            // to be non-empty.
                                            CommonExcute.PlayAudio(playFileName, 0);  //播放语音
                                        }
                                        else
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiazaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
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
                            else
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                            }
                        }
                        else
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }
                    }
                    else
                    {
                        // An empty recording path shows the same not-found message as a missing
                        // file.
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 停止自动呼叫
        /// </summary>
        private void StopAutoCall()
        {
            try
            {
                // Uses the same device choice as StartAutoCall.
                if (IsMultiDeviceEnable)
                {
                    foreach (var item in Global.DeviceList)
                    {
                        StopAutoCallByDeviceInfo(item);
                    }
                }
                else
                {
                    StopAutoCallByDeviceInfo(Global.DeviceInfo);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Stops one device's auto-call task: clears its running flag, stops its timer and hangs
        /// the device up on a task. A device without an AutoCallState entry is left alone.
        /// </summary>
        public void StopAutoCallByDeviceInfo(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // The same device types and polling devices that StartAutoCallByDeviceInfo skips
                // are skipped here.
                if (excuteDeviceInfo.deviceType != DeviceType.CB08 && excuteDeviceInfo.deviceType != DeviceType.AS03 && excuteDeviceInfo.deviceType != DeviceType.AS04 && !excuteDeviceInfo.IsPolling)
                {
                    AutoCallState autoCallModel = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == excuteDeviceInfo.deviceName);
                    if (autoCallModel != null)
                    {
                        CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 停止自动呼叫任务 Count = " + Global.CallNumberList.Count.ToString());
                        lock (StartAutoCallLock)
                        {
                            autoCallModel.isStartAutoCall = false;
                        }
                        // The flag is cleared before the timer stops, so a tick already queued
                        // sees it and does nothing.
                        autoCallModel.timer.Stop();
                        Global.AutoCallStateInfo = Global.AutoCallStateInfo;

                        // The hang-up runs on a task. The one-second pause spaces out stopping
                        // several devices in a row.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            // The hang-up is sent whatever state the device is in.
                            CommonExcute.CommHangUp(autoCallModel.deviceInfo);
                            // Clears isCalling on Global.AutoCallStateInfo, not on this device's
                            // autoCallModel.
                            Global.AutoCallStateInfo.isCalling = false;
                        });

                        // The sleep blocks whichever thread called this method, one second per
                        // stopped device; from the command that is the UI thread.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Always allows leaving the page.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// Refreshes on a task each time the page is shown: the call log first, then the number
        /// list.
        /// </summary>
        public void OnNavigatedTo()
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        GetCallLog();
                        // Runs after GetCallLog on the same task, so these two refreshes never
                        // overlap when started from here.
                        CommonExcute.LoadCallNumberList(true);

                        // The CCID is filled from the current device only when none is set yet.
                        if (string.IsNullOrWhiteSpace(Global.CCID))
                        {
                            Global.CCID = Global.DeviceInfo?.CCID;
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private bool isMultiDeviceEnable;

        /// <summary>
        /// Chooses between every device in Global.DeviceList and Global.DeviceInfo alone, in both
        /// StartAutoCall and StopAutoCall.
        /// </summary>
        public bool IsMultiDeviceEnable
        {
            get { return isMultiDeviceEnable; }
            set
            {
                isMultiDeviceEnable = value;
                this.RaisePropertyChanged("IsMultiDeviceEnable");
            }
        }

        /// <summary>
        /// 显示轮询等待的时间
        /// </summary>
        private string pollingWaitTime;

        /// <summary>
        /// 显示轮询等待的时间
        /// </summary>
        public string PollingWaitTime
        {
            get { return pollingWaitTime; }
            set
            {
                // Written from worker tasks and the polling thread as well as the UI thread; the
                // change notification is raised on whichever thread writes it.
                pollingWaitTime = value;
                this.RaisePropertyChanged("PollingWaitTime");
            }
        }

        /// <summary>
        /// 联系人列表
        /// </summary>
        private DataTable contactsTable;

        /// <summary>
        /// 联系人列表
        /// </summary>
        public DataTable ContactsTable
        {
            get { return contactsTable; }
            set
            {
                // Replaced whole by InitContacts; AutoShowContactsDetail opens its first row.
                contactsTable = value;
                this.RaisePropertyChanged("ContactsTable");
            }
        }

        /// <summary>
        /// 选中的联系人
        /// </summary>
        private DataRowView selectedContacts;

        /// <summary>
        /// 选中的联系人
        /// </summary>
        public DataRowView SelectedContacts
        {
            get { return selectedContacts; }
            set
            {
                selectedContacts = value;
                this.RaisePropertyChanged("SelectedContacts");
            }
        }

        private string currPhoneNumber;

        /// <summary>
        /// Setting this reloads the matching contacts and may open the contact dialog. It raises no
        /// property change of its own.
        /// </summary>
        public string CurrPhoneNumber
        {
            get { return currPhoneNumber; }
            set
            {
                currPhoneNumber = value;
                // InitContacts finishes on the caller's thread before the dialog task is queued,
                // so that task sees the new table. When InitContacts loads nothing, the task opens
                // the previous table's first row.
                InitContacts();
                AutoShowContactsDetail();
            }
        }
    }
}
