/*
 * Backs a call-details dialog for one phone number. It loads the matching contact into editable
 * fields, lists up to 40 call-log rows for that number, and saves the contact and the live-call
 * remark. It can also play, export or transcribe the selected call recording and replay or show an
 * AI-answered call. Every query goes to the local SQLite store or to the LAN database, chosen by
 * Global.ProgramType. In LAN mode a recording missing from disk is fetched by FTP into the
 * configured record path first. Init reads ValuePhone and isCalling, so both must be set before it
 * runs; it fills groups, field boxes and the contact, then starts InitCallLog on a task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AxWMPLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ZENVIVEL.Data;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using WpfUIKit.Controls;
using static SmartPhoneBoxApp.Common.CommonExcute;
using System.Linq.Expressions;
using System.Data.SQLite;

namespace SmartPhoneBoxApp.ViewModel
{
    public class CallDetailsViewModel : ViewModelBase
    {

        #region 变量

        //录音播放器
        private AxWindowsMediaPlayer playModel;
        /// <summary>
        /// Set by Init to Add when no contactsinfo row matched the number and to Modify when one
        /// did. Save uses it to choose between an insert guarded by a duplicate-phone check and an
        /// update of the row whose key is id.
        /// </summary>
        public EditType type;
        /// <summary>
        /// Primary key of the contact row loaded in Init. The Modify update targets this id, and
        /// its duplicate check excludes it so the contact's own row does not count as a clash. It
        /// stays 0 when no contact was found.
        /// </summary>
        private int id;
        /// <summary>
        /// The real number of the call, never masked, unlike Phone. Queries, the SMS window and the
        /// saved phone column all use it. The Phone setter overwrites it with the contact's stored
        /// phone when the lookup by phone or by a custom phone column finds a row.
        /// </summary>
        public string ValuePhone;
        /// <summary>
        /// True when the dialog is opened for a live call. Init then shows the remark area and
        /// fills the templates. Save then writes CallRemark, either into the shared per-device
        /// cache or into the latest calllog row.
        /// </summary>
        public bool isCalling = false;
        /// <summary>
        /// Owner id of the loaded contact, read only in LAN mode. Save rejects a Modify by a
        /// non-admin when it is -2. In local mode it keeps its default of 0.
        /// </summary>
        private int userid;
        /// <summary>
        /// Starts true and is cleared by the Phone setter when the number has to be masked for this
        /// viewer. Init then masks and disables the custom phone boxes, and Save skips their
        /// columns. No shown code sets it back to true.
        /// </summary>
        private bool isPhoneEdit = true;
        #endregion

        #region 构造函数

        /// <summary>
        /// Each command is a MvvmLight RelayCommand with no CanExecute delegate, so every command
        /// can always execute. Each handler therefore checks its own preconditions, such as a
        /// selected call row or an existing recording path, and returns or shows a message when
        /// they fail.
        /// </summary>
        public CallDetailsViewModel()
        {
            CommandRemarkEdit = new RelayCommand(delegate ()
            {
                RemarkEdit();
            });
            CommandPlayRecord = new RelayCommand(delegate ()
            {
                PlayRecord();
            });
            CommandSave = new RelayCommand(delegate ()
            {
                Save();
            });
            CommandSendSMS = new RelayCommand(delegate ()
            {
                SendSMS();
            });
            CommandStopPlay = new RelayCommand(delegate ()
            {
                StopPlay();
            });
            CommandExportRecord = new RelayCommand(delegate ()
            {
                ExportRecord();
            });
            CommandRecordToString = new RelayCommand(delegate ()
            {
                RecordToString();
            });
            CommandAIAnswer = new RelayCommand(AIAnswer);
            CommandPlayAllAIAudio = new RelayCommand(PlayAllAIAudio);
        }
        public ICommand CommandStopPlay { get; set; }
        public ICommand CommandRemarkEdit { get; set; }
        public ICommand CommandPlayRecord { get; set; }
        public ICommand CommandSave { get; set; }
        public ICommand CommandSendSMS { get; set; }
        public ICommand CommandExportRecord { get; set; }
        public ICommand CommandRecordToString { get; set; }
        /// <summary>
        /// The window hosting this view model. Save sets its DialogResult on the UI thread after a
        /// successful insert or update, which closes a modally shown window. It must be assigned
        /// before Save runs.
        /// </summary>
        public CallDetails callDetailsForm { get; set; }
        public ICommand CommandAIAnswer { get; set; }
        public ICommand CommandPlayAllAIAudio { get; set; }
        /// <summary>
        /// Replays an AI-answered call as a timeline on a background task. It loads the
        /// aianswerinfo rows for the selected call and, in LAN mode, downloads the recording and
        /// each prompt file if missing. It then sorts the rows by starttime and walks them: type
        /// "1" rows play a prompt file, and all other rows seek the shared media player into the
        /// call recording. Sleeps between steps keep the original spacing.
        /// </summary>
        private void PlayAllAIAudio()
        {
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    if (SelectedCallLog != null)
                    {


                        // The answer id is the plain concatenation of number and answertime. For
                        // example, number 1001 with answertime T is looked up as '1001T'.
                        // EscapeSqlValue doubles any single quote before the value is placed
                        // inside the quoted literal.
                        string sql = string.Format("select * from aianswerinfo where aianswerid = '{0}'", EscapeSqlValue(SelectedCallLog.number + SelectedCallLog.answertime));
                        // Local mode reads SQLite through SQLiteCommon, and every other program
                        // type reads the LAN database. This same two-way choice is repeated for
                        // every query in the class.
                        System.Data.DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql((string)sql) : Global.LanDBCommon.GetDataTable(sql);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            List<AIAnswerInfoModel> aiAnswerInfoList = new List<AIAnswerInfoModel>();
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                AIAnswerInfoModel model = new AIAnswerInfoModel()
                                {
                                    aianswerid = dr["aianswerid"].ToString(),
                                    type = dr["type"].ToString(),
                                    starttime = dr["starttime"].ToString(),
                                    content = dr["content"].ToString(),
                                    audiofile = dr["audiofile"].ToString(),
                                    startts = dr["startts"].ToString(),
                                    endts = dr["endts"].ToString(),
                                };
                                aiAnswerInfoList.Add(model);
                            }
                            string playFileName = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                            //判断是否存在本机文件
                            if (Global.ProgramType == PType.LAN)
                            {
                                var plz = Common.CommonExcute.GetStringByName("zhengzaixiazai");
                                if (!File.Exists(playFileName))
                                {
                                    // The download runs only when the FTP listing for the path
                                    // contains an entry equal to the path string itself. Otherwise
                                    // nothing is fetched, and the later File.Exists check for
                                    // recording rows shows a warning.
                                    if (Global.ftpCommon.GetFileList(SelectedCallLog.recordpath).Any(t => t == SelectedCallLog.recordpath))
                                    {
                                        Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);
                                    }
                                }
                                foreach (var item in aiAnswerInfoList)
                                {
                                    // Prompt audio goes to a relative SpeechRecognAction folder,
                                    // resolved against the process working directory rather than
                                    // against RecordPath. The same relative path is used when the
                                    // prompt is played below.
                                    var localfile = string.Format(@"{0}\{1}", "SpeechRecognAction", item.audiofile);
                                    if (!File.Exists(localfile))
                                    {
                                        if (Global.ftpCommon.GetFileList(item.audiofile).Any(t => t == item.audiofile))
                                        {
                                            Global.ftpCommon.DownloadFile(item.audiofile, localfile);
                                        }
                                    }
                                }
                            }
                            Global.IsBusy = false;
                            // starttime is compared as text, so the order matches time order only
                            // when all values share one zero-padded format. For example,
                            // '09:00:05' sorts before '10:00:00', but '9:00:05' would sort after
                            // it.
                            aiAnswerInfoList.Sort((x, y) => x.starttime.CompareTo(y.starttime));
                            for (int i = 0; i < aiAnswerInfoList.Count; i++)
                            {
                                var currItem = aiAnswerInfoList[i];
                                TimeSpan tsInterval = new System.TimeSpan();
                                Int32 interval = 0;
                                // A prompt row is played only when another row follows it, because
                                // its wait is measured to the next row's starttime. A prompt in
                                // the last position is skipped. A recording row in the last
                                // position still plays.
                                var isLast = (i == aiAnswerInfoList.Count - 1);
                                var playPath = string.Empty;
                                if (currItem.type == "1")
                                {
                                    if (!isLast)
                                    {
                                        //需播放完成才返回
                                        var afterItem = aiAnswerInfoList[i + 1];
                                        // starttime carries only a time of day, so both values are
                                        // pinned to one fixed date before subtracting. For
                                        // example, 10:00:05 followed by 10:00:12 gives a 7-second
                                        // TimeSpan, and interval becomes 7000 ms.
                                        var curDate = Convert.ToDateTime($"2000-1-1 {currItem.starttime}");
                                        tsInterval = Convert.ToDateTime($"2000-1-1 {afterItem.starttime}") - curDate;
                                        //当前时间延时
                                        interval = (int)(tsInterval.TotalSeconds * 1000);
                                        playPath = string.Format(@"{0}\{1}", "SpeechRecognAction", currItem.audiofile);
                                        //播放当前AI提示音
                                        bool isPlay = false;

                                        // The prompt is started on its own task. The loop below
                                        // polls every 100 ms until PlayAudio has returned and set
                                        // isPlay, so the following sleep counts from the moment
                                        // the prompt was handed to the player, not from when the
                                        // task was queued.
                                        Task.Factory.StartNew(() =>
                                        {
                                            CommonExcute.PlayAudio(playPath, 0);
                                            isPlay = true;
                                        });
                                        //防止播放本机文件并发异常及未开始播放
                                        while (true)
                                        {
                                            if (isPlay)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }
                                        //播放等待时间
                                        Thread.Sleep(interval);
                                    }
                                    //提示音播放完成
                                }
                                else
                                {
                                    //录音播放
                                    playModel = CommonExcute.CommWMP.wmpPlay;
                                    // Recording rows all point into the same call recording under
                                    // RecordPath. Each row only chooses a different window of it
                                    // through startts and endts.
                                    playPath = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                                    if (File.Exists(playPath))
                                    {
                                        bool isPlay = false;

                                        Task.Factory.StartNew(() =>
                                        {
                                            if (playModel.URL != playPath)
                                            {
                                                //刷新播放器
                                                playModel.URL = playPath;
                                            }
                                            // startts and endts are millisecond offsets into the
                                            // recording, while the player position is in seconds
                                            // and is set one second earlier. For example, startts
                                            // 12500 seeks to 11.5 s. Any startts containing a
                                            // minus sign seeks to the start. The URL is reassigned
                                            // only when it changed, so consecutive segments reuse
                                            // the loaded file.
                                            playModel.Ctlcontrols.currentPosition = currItem.startts.Contains("-") ? 0 : (Convert.ToDouble(currItem.startts) / 1000) - 1;
                                            // The sequence is seek, then StopAudio, then play.
                                            // Whatever StopAudio halts therefore cannot cut off
                                            // the segment that starts right after it.
                                            CommonExcute.StopAudio();
                                            playModel.Ctlcontrols.play();
                                            isPlay = true;
                                        });
                                        //防止播放本机文件并发异常及未开始播放
                                        while (true)
                                        {
                                            if (isPlay)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }
                                        //播放当前录音片段等待时间
                                        Thread.Sleep(Convert.ToInt32(currItem.endts) - Convert.ToInt32(currItem.startts));

                                    }
                                    else
                                    {
                                        // This runs on a background task, so the warning is
                                        // marshalled to the UI thread and blocks the loop until it
                                        // is dismissed. The loop then moves on to the next row
                                        // instead of stopping.
                                        Application.Current.Dispatcher.Invoke(delegate ()
                                        {
                                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                        });
                                    }
                                    //录音播放完成
                                }
                            }
                        }
                    }
                }
                catch (Exception ea)
                {
                    // Any failure, for example an unparsable starttime or offset or a failed
                    // download, ends the whole replay at that row. It is only logged, and no
                    // message is shown.
                    CommonExcute.WriteException(ea);
                }
            });
        }
        /// <summary>
        /// Loads and prepares the same aianswerinfo rows and files as PlayAllAIAudio, then opens
        /// AIAnswerView modally with the sorted list and the selected call. All loading runs on a
        /// background task behind the busy indicator, and only the dialog itself is created on the
        /// UI thread.
        /// </summary>
        private void AIAnswer()
        {
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    // The busy flag is set before the null check, so the finally block is what
                    // clears it when no call is selected or no rows are found.
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaidakai");
                    if (SelectedCallLog != null)
                    {


                        string sql = string.Format("select * from aianswerinfo where aianswerid = '{0}'", EscapeSqlValue(SelectedCallLog.number + SelectedCallLog.answertime));
                        System.Data.DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql((string)sql) : Global.LanDBCommon.GetDataTable(sql);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            List<AIAnswerInfoModel> aiAnswerInfoList = new List<AIAnswerInfoModel>();
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                AIAnswerInfoModel model = new AIAnswerInfoModel()
                                {
                                    aianswerid = dr["aianswerid"].ToString(),
                                    type = dr["type"].ToString(),
                                    starttime = dr["starttime"].ToString(),
                                    content = dr["content"].ToString(),
                                    audiofile = dr["audiofile"].ToString(),
                                    startts = dr["startts"].ToString(),
                                    endts = dr["endts"].ToString(),
                                };
                                aiAnswerInfoList.Add(model);
                            }
                            string playFileName = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                            //判断是否存在本机文件
                            if (Global.ProgramType == PType.LAN)
                            {
                                var plz = Common.CommonExcute.GetStringByName("zhengzaixiazai");
                                if (!File.Exists(playFileName))
                                {
                                    if (Global.ftpCommon.GetFileList(SelectedCallLog.recordpath).Any(t => t == SelectedCallLog.recordpath))
                                    {
                                        Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);
                                    }
                                }
                                foreach (var item in aiAnswerInfoList)
                                {
                                    var localfile = string.Format(@"{0}\{1}", "SpeechRecognAction", item.audiofile);
                                    if (!File.Exists(localfile))
                                    {
                                        if (Global.ftpCommon.GetFileList(item.audiofile).Any(t => t == item.audiofile))
                                        {
                                            Global.ftpCommon.DownloadFile(item.audiofile, localfile);
                                        }
                                    }
                                }
                            }
                            // Cleared before the dialog opens, so the busy indicator is off while
                            // the user works in AIAnswerView. The finally block clears it again
                            // for the paths that skip this line.
                            Global.IsBusy = false;

                            // Dispatcher.Invoke blocks this task until ShowDialog returns. The
                            // finally block therefore runs after the dialog has closed.
                            Application.Current.Dispatcher.Invoke(delegate ()
                            {
                                aiAnswerInfoList.Sort((x, y) => x.starttime.CompareTo(y.starttime));
                                AIAnswerView answerView = new AIAnswerView(aiAnswerInfoList, SelectedCallLog) { Owner=Application.Current.MainWindow};
                                answerView.ShowDialog();
                            });
                        }
                    }

                }
                catch (Exception ea)
                {
                    CommonExcute.WriteException(ea);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }
        /// <summary>
        /// Shows a text transcription of the selected recording. Cached text from
        /// recordchangestring is shown at once. Otherwise, when AI is enabled and
        /// Global.IsRecordToString is not set, the local file, or in LAN mode an FTP-downloaded
        /// copy, is recognized on a task, stored, and shown. Everything before the task runs on the
        /// UI thread.
        /// </summary>
        private void RecordToString()
        {
            try
            {
                string msg = string.Empty;
                TokenModel tokenModel = new TokenModel();
                int insertCount = 0;
                RecordChangeString msgShow = null;
                // A call with no selection or no recordpath does nothing and shows no message.
                if (this.SelectedCallLog != null && !string.IsNullOrEmpty(this.SelectedCallLog.recordpath))
                {

                    string playFileName = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                    string sql = string.Format("select result from recordchangestring where recordfile = '{0}'", EscapeSqlValue(SelectedCallLog.recordpath));
                    System.Data.DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                    // A missing table, no rows, or a blank first result all count as not cached.
                    // Recognition then runs and inserts a new row rather than updating the blank
                    // one, and later lookups read only the first row returned.
                    if (dt == null || dt.Rows.Count == 0 || string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString()))
                    {
                        if (Global.AISetStateInfo.AIEnable)
                        {
                            // When Global.IsRecordToString is set, this request is refused with an
                            // error message and no recognition starts.
                            if (Global.IsRecordToString)
                            {
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi64"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                            else
                            {
                                if (File.Exists(playFileName))
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            Global.IsBusy = true;
                                            Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaizhuanhuan");
                                            // Only AIType "0" has a recognition path. For any
                                            // other type the task only shows and clears the busy
                                            // indicator, with no message.
                                            if (Global.AIInfoModel.AIType == 0.ToString())
                                            {
                                                // GetToken fills tokenModel by reference. On failure
                                                // the task shows an error and returns early, and the
                                                // finally block still clears the busy flag.
                                                if (!NlsCoreSDK.GetToken(Global.AIInfoModel.AccessKeyID, Global.AIInfoModel.AccessKeySecret, ref tokenModel))
                                                {
                                                    Application.Current.Dispatcher.Invoke(delegate ()
                                                    {
                                                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi31"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                    });
                                                    return;
                                                }
                                                // A stored aidialogresult on the call row is used as
                                                // the text instead of recognizing the audio file.
                                                // That text is also written to the cache below.
                                                if (!string.IsNullOrWhiteSpace(this.SelectedCallLog.aidialogresult))
                                                {
                                                    msg = this.SelectedCallLog.aidialogresult;
                                                }
                                                else
                                                {
                                                    // SpeechRecognFile returns a native pointer to an
                                                    // ANSI string, which PtrToStringAnsi copies into a
                                                    // managed string. A zero pointer gives null, which
                                                    // the blank check below treats as a recognition
                                                    // failure.
                                                    msg = Marshal.PtrToStringAnsi(NlsCoreSDK.SpeechRecognFile(tokenModel.token, Global.AIInfoModel.AppKey, playFileName));
                                                }
                                                if (!string.IsNullOrWhiteSpace(msg))
                                                {
                                                    //保存到数据库
                                                    sql = string.Format("insert into recordchangestring(recordfile,result) values('{0}','{1}')", EscapeSqlValue(SelectedCallLog.recordpath), EscapeSqlValue(msg));
                                                    // The text is stored before it is shown, so the next
                                                    // request for the same recordfile hits the cached
                                                    // branch and skips recognition.
                                                    insertCount = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                                                    Application.Current.Dispatcher.Invoke(delegate ()
                                                    {
                                                        msgShow = new RecordChangeString(msg, "") { Owner = Application.Current.MainWindow };
                                                        msgShow.ShowDialog();
                                                    });
                                                }
                                                else
                                                {
                                                    Application.Current.Dispatcher.Invoke(delegate ()
                                                    {
                                                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("shibieshibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                    });
                                                }
                                            }
                                        }
                                        catch (Exception ea)
                                        {
                                            CommonExcute.WriteException(ea);
                                        }
                                        finally
                                        {
                                            Global.IsBusy = false;
                                        }
                                    });
                                }
                                else if (Global.ProgramType == PType.LAN)
                                {
                                    // LAN branch: the recording exists only on the FTP server. Its
                                    // listing is checked for an exact path match before a download
                                    // task starts.
                                    var list = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                                    if (list == null)
                                    {
                                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi41"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }
                                    if (list.Any(t => t == SelectedCallLog.recordpath))
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            try
                                            {
                                                Global.IsBusy = true;
                                                Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaixiazai");
                                                // Downloads into playFileName, so later play or
                                                // export finds the file locally. Recognition then
                                                // follows the same steps as the local branch.
                                                if (Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName))
                                                {
                                                    Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaizhuanhuan");
                                                    if (Global.AIInfoModel.AIType == 0.ToString())
                                                    {
                                                        if (!NlsCoreSDK.GetToken(Global.AIInfoModel.AccessKeyID, Global.AIInfoModel.AccessKeySecret, ref tokenModel))
                                                        {
                                                            Application.Current.Dispatcher.Invoke(delegate ()
                                                            {
                                                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi31"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                            });
                                                            return;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(this.SelectedCallLog.aidialogresult))
                                                        {
                                                            msg = this.SelectedCallLog.aidialogresult;
                                                        }
                                                        else
                                                        {
                                                            msg = Marshal.PtrToStringAnsi(NlsCoreSDK.SpeechRecognFile(tokenModel.token, Global.AIInfoModel.AppKey, playFileName));
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(msg))
                                                        {
                                                            //保存到数据库
                                                            sql = string.Format("insert into recordchangestring(recordfile,result) values('{0}','{1}')", EscapeSqlValue(SelectedCallLog.recordpath), EscapeSqlValue(msg));
                                                            insertCount = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                                                            Application.Current.Dispatcher.Invoke(delegate ()
                                                            {
                                                                msgShow = new RecordChangeString(msg, "") { Owner = Application.Current.MainWindow };
                                                                msgShow.ShowDialog();
                                                            });
                                                        }
                                                        else
                                                        {
                                                            Application.Current.Dispatcher.Invoke(delegate ()
                                                            {
                                                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("shibieshibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                            });
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Application.Current.Dispatcher.Invoke(delegate ()
                                                    {
                                                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("xiazaishibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                                    });
                                                }
                                            }
                                            catch (Exception ea)
                                            {
                                                CommonExcute.WriteException(ea);
                                            }
                                            finally
                                            {
                                                Global.IsBusy = false;
                                            }
                                        });
                                    }
                                    else
                                    {
                                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }
                                }
                                else
                                {
                                    DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }
                            }
                        }
                        else
                        {
                            // AI recognition is switched off, so an uncached recording cannot be
                            // transcribed and only an error is shown.
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi55"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        }
                    }
                    else
                    {
                        //获取
                        msg = dt.Rows[0][0].ToString();
                        //显示
                        msgShow = new RecordChangeString(msg, "") { Owner = Application.Current.MainWindow };
                        // Cached text is shown directly and synchronously, because this branch
                        // never leaves the UI thread.
                        msgShow.ShowDialog();
                    }
                }
            }
            catch (Exception ea)
            {
                CommonExcute.WriteException(ea);
            }
        }
        /// <summary>
        /// Copies the selected recording to a path the user picks. A local file opens the save
        /// dialog at once. In LAN mode the file is first downloaded on a task, and the dialog is
        /// then opened on the UI thread. A missing file shows a message.
        /// </summary>
        private void ExportRecord()
        {
            try
            {
                if (this.SelectedCallLog != null && !string.IsNullOrEmpty(this.SelectedCallLog.recordpath))
                {

                    string playFileName = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                    string savePath = string.Empty;
                    string filter = string.Empty;
                    // The filter depends on whether recordpath contains "wav" anywhere, ignoring
                    // case, not only in the extension. Every other path gets the *.mp3 pattern.
                    if (SelectedCallLog.recordpath.ToLower().Contains("wav"))
                    {
                        filter = "Wav file|*.wav";
                    }
                    else
                    {
                        filter = "Wav file|*.mp3";
                    }
                    if (File.Exists(playFileName))
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();

                        saveFileDialog.Filter = filter;
                        saveFileDialog.Title = Common.CommonExcute.GetStringByName("daochuluyin");
                        // The suggested name is a localized prefix followed by answertime with
                        // '-', ':' and spaces removed. For example, answertime "12:30:05"
                        // contributes "123005".
                        saveFileDialog.FileName = Common.CommonExcute.GetStringByName("tonghualuyin") + SelectedCallLog.answertime.Replace("-", "").Replace(":", "").Replace(" ", "");
                        bool r = saveFileDialog.ShowDialog() ?? false;
                        if (r)
                        {
                            savePath = saveFileDialog.FileName;
                            // Overwrite is true, so the copy replaces a file that the user already
                            // chose to overwrite in the dialog instead of throwing.
                            File.Copy(playFileName, savePath, true);
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("daochuwancheng"), Common.CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                        }
                    }
                    else if (Global.ProgramType == PType.LAN)
                    {
                        var list = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                        if (list == null)
                        {
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi41"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        }
                        if (list.Any(t => t == SelectedCallLog.recordpath))
                        {
                            // On this path the file is downloaded on a task; the save dialog is
                            // then opened on the UI thread.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    Global.IsBusy = true;
                                    Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaixiazai");
                                    if (Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName))
                                    {
                                        Application.Current.Dispatcher.Invoke(delegate ()
                                        {
                                            SaveFileDialog saveFileDialog = new SaveFileDialog();

                                            saveFileDialog.Filter = filter;
                                            saveFileDialog.Title = Common.CommonExcute.GetStringByName("daochuluyin");
                                            saveFileDialog.FileName = Common.CommonExcute.GetStringByName("tonghualuyin") + SelectedCallLog.answertime.Replace("-", "").Replace(":", "").Replace(" ", "");
                                            bool r = saveFileDialog.ShowDialog() ?? false;
                                            if (r)
                                            {
                                                savePath = saveFileDialog.FileName;
                                                File.Copy(playFileName, savePath, true);
                                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("daochuwancheng"), Common.CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Application.Current.Dispatcher.Invoke(delegate ()
                                        {
                                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("xiazaishibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                        });
                                    }
                                }
                                catch (Exception ea)
                                {
                                    CommonExcute.WriteException(ea);
                                }
                                finally
                                {
                                    Global.IsBusy = false;
                                }
                            });
                        }
                        else
                        {
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        }
                    }
                    else
                    {
                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    }
                }
            }
            catch (Exception ea)
            {
                CommonExcute.WriteException(ea);
            }
        }
        /// <summary>
        /// Stops playback started through CommonExcute. Any exception is logged rather than shown.
        /// </summary>
        private void StopPlay()
        {
            try
            {
                CommonExcute.StopAudio();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// Remark templates read in Init from callremarktemplate, one string per row of its value
        /// column. Filled only when isCalling is true.
        /// </summary>
        private List<string> _callRemarkList;
        public List<string> CallRemarkList
        {
            get
            {
                return this._callRemarkList;
            }
            set
            {
                this._callRemarkList = value;
                base.RaisePropertyChanged("CallRemarkList");
            }
        }
        private string _selectedCallRemark;
        /// <summary>
        /// Picking a template appends it plus one space to CallRemark. For example, CallRemark
        /// "busy " with "call back" picked becomes "busy call back ". A null or blank value only
        /// updates the stored selection, which is how Init resets it without appending.
        /// </summary>
        public string SelectedCallRemark
        {
            get
            {
                return this._selectedCallRemark;
            }
            set
            {
                _selectedCallRemark = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.CallRemark = this.CallRemark + value + " ";
                }
                base.RaisePropertyChanged("SelectedCallRemark");
            }
        }
        private Visibility _callRemarkEnable;
        /// <summary>
        /// Visible only for a live call (isCalling), and Collapsed otherwise. It controls the
        /// remark-with-templates area filled by Init.
        /// </summary>
        public Visibility CallRemarkEnable
        {
            get
            {
                return this._callRemarkEnable;
            }
            set
            {
                _callRemarkEnable = value;
                base.RaisePropertyChanged("CallRemarkEnable");
            }
        }

        private string _callRemark;
        public string CallRemark
        {
            get
            {
                return this._callRemark;
            }
            set
            {
                _callRemark = value;
                base.RaisePropertyChanged("CallRemark");
            }
        }
        private bool _phoneEnabel;
        /// <summary>
        /// Turned false by the Phone setter when the number is shown masked, and true on every
        /// other path through that setter.
        /// </summary>
        public bool PhoneEnable
        {
            get
            {
                return this._phoneEnabel;
            }
            set
            {
                _phoneEnabel = value;
                base.RaisePropertyChanged("PhoneEnable");
            }
        }
        private ObservableCollection<CallLogRecord> _callLogList;
        public ObservableCollection<CallLogRecord> CallLogList
        {
            get
            {
                return this._callLogList;
            }
            set
            {
                this._callLogList = value;
                base.RaisePropertyChanged("CallLogList");
            }
        }
        private CallLogRecord _selectedCallLog;
        /// <summary>
        /// The call-log row that the play, export, transcribe, AI and remark commands act on. Those
        /// handlers treat null as nothing to do. RemarkEdit passes it straight to its window.
        /// </summary>
        public CallLogRecord SelectedCallLog
        {
            get
            {
                return this._selectedCallLog;
            }
            set
            {
                _selectedCallLog = value;
                base.RaisePropertyChanged("SelectedCallLog");
            }
        }

        private ObservableCollection<ContactsGroup> _contactsGroupList;
        public ObservableCollection<ContactsGroup> ContactsGroupList
        {
            get
            {
                return this._contactsGroupList;
            }
            set
            {
                this._contactsGroupList = value;
                base.RaisePropertyChanged("ContactsGroupList");
            }
        }
        /// <summary>
        /// Save writes its id into the groupid column and reads it without a null check, so a group
        /// must be selected before Save. Init selects the contact's group or falls back to the
        /// first listed group.
        /// </summary>
        private ContactsGroup _selectedContacsGroup;
        public ContactsGroup SelectedContacsGroup
        {
            get
            {
                return this._selectedContacsGroup;
            }
            set
            {
                this._selectedContacsGroup = value;
                base.RaisePropertyChanged("SelectedContacsGroup");
            }
        }
        private ObservableCollection<TextBox> _textBoxList;
        /// <summary>
        /// One box per editable contactscolumn row, built in Init. Each box's Name holds that row's
        /// name text after Init's renaming. Init fills the box from the contact column of that
        /// name, and Save uses the Name as the column key and the Text as the value.
        /// </summary>
        public ObservableCollection<TextBox> TextBoxList
        {
            get
            {
                return this._textBoxList;
            }
            set
            {
                this._textBoxList = value;
                base.RaisePropertyChanged("TextBoxList");
            }
        }
        private ObservableCollection<TextBlock> _textBlockList;
        public ObservableCollection<TextBlock> TextBlockList
        {
            get
            {
                return this._textBlockList;
            }
            set
            {
                this._textBlockList = value;
                base.RaisePropertyChanged("TextBlockList");
            }
        }
        private string _remark;
        /// <summary>
        /// The contact's remark column. Save calls Replace on it directly, so it must not be null.
        /// Init sets it to empty before loading.
        /// </summary>
        public string Remark
        {
            get
            {
                return this._remark;
            }
            set
            {
                this._remark = value;
                base.RaisePropertyChanged("Remark");
            }
        }
        private string _phone;
        /// <summary>
        /// A non-blank value is looked up in contactsinfo by phone or by any custom phone column.
        /// On a hit, the stored phone replaces the value and ValuePhone. If the viewer may not see
        /// hidden numbers, is not admin, and the contact is not self-created, the field shows a
        /// masked number, is disabled, and isPhoneEdit is cleared. Otherwise the plain value is
        /// shown and the field is enabled.
        /// </summary>
        public string Phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    List<string> whereList = new List<string>();
                    foreach (var col in GlobalDBList.DiyPhoneColumnsList)
                    {
                        // With custom columns phone2 and phone3 and value 1001, the query becomes:
                        // select * from contactsinfo where (phone = '1001'  or phone2 = '1001' or
                        // phone3 = '1001'). With no custom columns only the phone test remains.
                        whereList.Add(string.Format("{0} = '{1}'", col, EscapeSqlValue(value)));
                    }
                    var sql = string.Format("select * from contactsinfo where (phone = '{0}' {1})", EscapeSqlValue(value), whereList.Count > 0 ? " or " + string.Join(" or ", whereList) : "");

                    var dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        value = dt.Rows[0]["phone"].ToString();
                        ValuePhone = value;
                        // The text "false" in smartphoneisowncreate marks a contact not created by
                        // the current user. Only then is masking applied, and never for admins or
                        // for users allowed to look at hidden numbers.
                        if (!Global.IsLookHideNumber && !Global.IsAdmin && dt != null && dt.Rows.Count > 0 && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                        {
                            isPhoneEdit = false;
                            _phone = CommonExcute.GetHideNumber(value);
                            this.PhoneEnable = false;
                            base.RaisePropertyChanged("Phone");
                            // Returns before the common tail, so _phone keeps the masked text and
                            // PhoneEnable stays false. The real number survives only in
                            // ValuePhone.
                            return;
                        }
                    }
                    // Compares with the currently displayed Phone. If ValuePhone was tracking the
                    // shown number, it follows the new value. After a lookup hit both already hold
                    // the stored phone.
                    if (ValuePhone == Phone)
                    {
                        ValuePhone = value;
                    }
                }
                this.PhoneEnable = true;
                this._phone = value;
                base.RaisePropertyChanged("Phone");
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                base.RaisePropertyChanged("Name");
            }
        }
        private bool _saveEnable;
        /// <summary>
        /// Set in Init from Global.IsEditContacts when an existing contact was found and from
        /// Global.IsImportContacts when a new one would be added.
        /// </summary>
        public bool SaveEnable
        {
            get
            {
                return this._saveEnable;
            }
            set
            {
                this._saveEnable = value;
                base.RaisePropertyChanged("SaveEnable");
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. For
        /// example, O'Neil becomes O''Neil. Null stays null, which string.Format renders as an
        /// empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //发送短信
        private void SendSMS()
        {
            // Opens the SMS window for ValuePhone, the unmasked number, so a masked display does
            // not change the recipient. The -1 and empty-string arguments are passed to
            // Global.GetSMSModel as given.
            try
            {
                //打开发送短信窗口
                SMSInterface sMSInterface = Global.GetSMSModel(ValuePhone, -1, "");
                sMSInterface.Owner = Application.Current.MainWindow;
                sMSInterface.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs on a background task behind the busy indicator. For a live call it first stores the
        /// remark. It then inserts or updates the contact according to type, reading the dynamic
        /// field boxes on the UI thread. A successful write closes the dialog through
        /// callDetailsForm. Failures show a message, or are logged if they throw.
        /// </summary>
        private void Save()
        {
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaibaocun");
                    var sql = string.Empty;
                    System.Data.DataTable dt = new System.Data.DataTable();
                    //保存备注
                    if (this.isCalling)
                    {
                        // While the device holding this number is not IDLE, the remark goes into
                        // the shared per-device SaveCallLogInfoList entry instead of the database.
                        // With no matching device, or an idle one, it is written directly into the
                        // latest calllog row.
                        var device = Global.DeviceList.FirstOrDefault(t => t.PhoneNumber == ValuePhone);
                        bool isInsert = false;
                        if (device != null)
                        {
                            var saveModel = Global.SaveCallLogInfoList.FirstOrDefault(t => t.devicename == device.deviceName);
                            if (saveModel == null)
                            {
                                saveModel = new Common.SaveCallLogInfo() { devicename = device.deviceName };
                                // A device with no cache entry gets a fresh one added to the
                                // shared list, even if the remark ends up written to the database
                                // instead.
                                Global.SaveCallLogInfoList.Add(saveModel);
                            }
                            if (device != null && device.deviceWorkState != DeivceWorkState.IDLE)
                            {
                                saveModel.remark = this.CallRemark;
                            }
                            else
                            {
                                isInsert = true;
                            }
                        }
                        else
                        {
                            isInsert = true;
                        }
                        if (isInsert && !string.IsNullOrWhiteSpace(this.CallRemark))
                        {
                            // The latest row is the one with the highest id for ValuePhone. LIMIT
                            // 0,1 means offset 0 and one row. A blank remark skips this write
                            // entirely.
                            sql = string.Format("SELECT id FROM calllog WHERE number = '{0}' ORDER BY id DESC LIMIT 0,1", EscapeSqlValue(ValuePhone));
                            dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                int maxId = Convert.ToInt32(dt.Rows[0][0]);
                                sql = string.Format("update calllog set remark = '{0}' where id = {1}", EscapeSqlValue(CallRemark), maxId);
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                        }
                    }
                    //保存联系人
                    System.Data.DataRow dr = new System.Data.DataTable().NewRow();
                    // A blank Phone aborts the contact save with an error message, but the call
                    // remark above has already been handled.
                    if (!string.IsNullOrWhiteSpace(this.Phone))
                    {
                        // keyList and valueList are parallel, so index i of one names the column
                        // for index i of the other. Values are quote-escaped here but not yet
                        // wrapped in quotes. ValuePhone, not Phone, is saved, so masked display
                        // text is never stored.
                        List<string> keyList = new List<string>
                        {
                            "groupid",
                            "name",
                            "phone",
                            "remark"
                        },
                        valueList = new List<string>
                        {
                            this.SelectedContacsGroup.id.ToString(),
                            EscapeSqlValue(this.Name),
                            EscapeSqlValue(this.ValuePhone),//防止手机在用外呼隐藏逻辑导致显示的不一样 2025.3-1
                            this.Remark.Replace("'", "''")
                        };
                        // The text boxes belong to the UI thread, so their names and texts are
                        // read through a blocking Invoke. Both lists are complete when it returns.
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            foreach (TextBox tb in TextBoxList)
                            {
                                keyList.Add(tb.Name);
                                valueList.Add(tb.Text.Replace("'", "''"));
                            }
                        });

                        if (this.type == EditType.Add)
                        {
                            //验证电话号码是否存在
                            sql = string.Format("select count(*) from contactsinfo where phone = '{0}'", EscapeSqlValue(Phone));
                            // Reads the count as text, so "0" means no contact with this number
                            // exists. Any other value shows the duplicate-number error.
                            var count = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql).Rows[0][0].ToString() : Global.LanDBCommon.GetDataTable(sql).Rows[0][0].ToString();
                            if (count == "0")
                            {
                                for (int i = 0; i < valueList.Count; i++)
                                {
                                    // Wraps each value collected so far in quotes. The LAN-only
                                    // userid and the flag "1" are appended afterwards and stay
                                    // unquoted. The timestamp is quoted by hand, for example
                                    // values('3','Ann','1001','',7,1,'…').
                                    valueList[i] = "'" + valueList[i] + "'";
                                }
                                if (Global.ProgramType == PType.LAN)
                                {
                                    keyList.Add("userid");
                                    keyList.Add("smartphoneisowncreate");
                                    valueList.Add(Global.LoginUser.ID.ToString());
                                    valueList.Add("1");
                                }
                                keyList.Add("importdatetime");
                                valueList.Add("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                                sql = string.Format("insert into contactsinfo({0}) values({1})", string.Join(",", keyList), string.Join(",", valueList));
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    // Setting DialogResult closes the window when it was opened
                                    // with ShowDialog. The Modify branch below also guards against
                                    // the case where it was not.
                                    this.callDetailsForm.DialogResult = new bool?(true);
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi9"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                        else if (this.type == EditType.Modify)
                        {
                            // A non-admin may not modify a contact whose owner id is -2. The check
                            // runs before any write, and only in Modify. In local mode userid
                            // stays 0, so it never triggers.
                            if (!Global.IsAdmin && userid == -2)//内置群组
                            {
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("putongyonghujinzhixiugaigonghaichilianxirenxinxi"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                });
                                return;
                            }
                            //验证电话号码是否存在
                            sql = string.Format("select count(*) from contactsinfo where phone = '{0}' and id <> {1}", EscapeSqlValue(this.ValuePhone), this.id);
                            // The duplicate check for an update looks for ValuePhone on any other
                            // contact, excluding this one by id. A clash shows the same error as
                            // the Add path.
                            var count = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql).Rows[0][0].ToString() : Global.LanDBCommon.GetDataTable(sql).Rows[0][0].ToString();
                            if (count == "0")
                            {
                                var whereSql = string.Empty;
                                // Builds the SET list from the parallel lists, for example
                                // "groupid = '3',name = 'Ann',phone = '1001',remark = ''". The
                                // trailing comma is trimmed after the loop.
                                for (int i = 0; i < keyList.Count; i++)
                                {
                                    // When the custom phone boxes were shown masked (isPhoneEdit
                                    // false), those columns are skipped so the masked text is not
                                    // written back.
                                    if (!isPhoneEdit)//如果非查看实际号码则不允许修改
                                    {
                                        if (GlobalDBList.DiyPhoneColumnsList.Any(t => t == keyList[i]))
                                        {
                                            continue;
                                        }
                                    }
                                    whereSql = whereSql + string.Format("{0} = '{1}',", keyList[i], valueList[i]);
                                }
                                whereSql = whereSql.TrimEnd(',');
                                sql = string.Format("update contactsinfo set {0} where id = {1}", whereSql, this.id);
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    try
                                    {
                                        // Setting DialogResult throws when the window was not
                                        // shown as a dialog. The fallback closes it instead, and
                                        // any error from that is swallowed.
                                        this.callDetailsForm.DialogResult = new bool?(true);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            this.callDetailsForm.Close();
                                        }
                                        catch { }
                                    }
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(delegate ()
                                {
                                    DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi9"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                    }
                    else//保存失败联系人为空
                    {
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi8"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        });
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Clears the busy indicator on every exit path, including the early return for
                    // the protected contact and any logged exception.
                    Global.IsBusy = false;
                }
            });
        }


        /// <summary>
        /// 编辑
        /// </summary>
        private void RemarkEdit()
        {
            // Opens CallLogRemartEdit for the selected row. When it returns true, this writes that
            // row's remark back to calllog by id. It then reloads the list, which replaces the row
            // objects asynchronously.
            try
            {
                //打开通话详情
                CallLogRemartEdit callLog = new CallLogRemartEdit(SelectedCallLog) { Owner = Application.Current.MainWindow };
                if (callLog.ShowDialog() ?? false)
                {
                    var sql = string.Format("update calllog set remark = '{0}' where id = {1}", EscapeSqlValue(SelectedCallLog.remark), SelectedCallLog.id);
                    if (Global.ProgramType != PType.Local)
                    {
                        Global.LanDBCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    // InitCallLog runs on its own task, so the refreshed rows arrive after this
                    // method returns, and the selection binding may see new instances.
                    this.InitCallLog();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        private void PlayRecord()
        {
            // Plays the selected call's recording. A file present under RecordPath plays at once
            // on the UI thread. In LAN mode a missing file is first downloaded on a task, checked
            // for content, and then played from that task.
            try
            {
                //播放录音内容
                if (this.SelectedCallLog != null)
                {
                    //有录音路径
                    if (!string.IsNullOrEmpty(SelectedCallLog.recordpath))
                    {
                        string playFileName = string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, SelectedCallLog.recordpath);
                        if (File.Exists(playFileName))
                        {
                            CommonExcute.PlayAudio(playFileName, 0);
                        }
                        else if (Global.ProgramType == PType.LAN)
                        {
                            var list = Global.ftpCommon.GetFileList(SelectedCallLog.recordpath);
                            if (list == null)
                            {
                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi41"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }
                            if (list.Any(t => t == SelectedCallLog.recordpath))
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        Global.IsBusy = true;
                                        Global.BusyIndicateMsg = Common.CommonExcute.GetStringByName("zhengzaixiazai");
                                        var result = Global.ftpCommon.DownloadFile(SelectedCallLog.recordpath, playFileName);
                                        if (result)
                                        {
                                            // A downloaded file of zero bytes is deleted and
                                            // treated as a failure. Otherwise a later File.Exists
                                            // would find the empty file and skip the download.
                                            if (File.Exists(playFileName))
                                            {
                                                FileInfo fi = new FileInfo(playFileName);
                                                if (fi.Length > 0)
                                                {
                                                    result = true;
                                                }
                                                else
                                                {
                                                    File.Delete(playFileName);
                                                    result = false;
                                                }
                                            }
                                            else
                                            {
                                                result = false;
                                            }
                                        }
                                        if (result)
                                        {
                                            // In this branch PlayAudio is called from the
                                            // background task, while the local branch calls it
                                            // from the UI thread.
                                            CommonExcute.PlayAudio(playFileName, 0);
                                        }
                                        else
                                        {
                                            Application.Current.Dispatcher.Invoke(delegate ()
                                            {
                                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("xiazaishibai"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                            });
                                        }
                                    }
                                    catch (Exception ea)
                                    {
                                        CommonExcute.WriteException(ea);
                                    }
                                    finally
                                    {
                                        Global.IsBusy = false;
                                    }
                                });
                            }
                            else
                            {
                                DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }
                        }
                        else
                        {
                            DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        }
                    }
                    else
                    {
                        // A call without a recording path shows the same not-found message as a
                        // missing file.
                        DialogWindow.ShowMessage(Common.CommonExcute.GetStringByName("tishi25"), Common.CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Prepares the dialog in a fixed order: the live-call remark area, the group list, the
        /// editable field boxes, the contact matching ValuePhone and its edit mode, then the call
        /// log. Any exception is logged and stops the remaining steps, including InitCallLog.
        /// </summary>
        public void Init()
        {
            try
            {
                var sql = string.Empty;
                System.Data.DataTable dt = new System.Data.DataTable();
                //判断当前号码是否为正在呼叫的号码 正在呼叫的号码可操作备注并保存，获取当前正在通话的号码备注，否则不允许修改
                if (this.isCalling)
                {
                    this.CallRemarkEnable = System.Windows.Visibility.Visible;
                    //获取电话匹配的设备
                    var deviceInfo = Global.DeviceList.FirstOrDefault(t => t.PhoneNumber == ValuePhone && t.deviceWorkState != DeivceWorkState.IDLE && t.deviceWorkState != DeivceWorkState.HANGUP);
                    if (deviceInfo != null)
                    {
                        var saveInfo = Global.SaveCallLogInfoList.FirstOrDefault(t => t.devicename == deviceInfo.deviceName);
                        CallRemark = saveInfo != null ? saveInfo.remark : null;
                    }
                    else
                    {
                        CallRemark = string.Empty;
                    }
                    sql = "select * from callremarktemplate";
                    // Templates always come from the local SQLite store, even in LAN mode.
                    dt = SQLiteCommon.GetDataTableBySql(sql);
                    List<string> liststr = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        liststr.Add(dr["value"].ToString());
                    }
                    CallRemarkList = liststr;
                    // Clears the previous selection. Because the value is null, the setter appends
                    // nothing to the remark just restored.
                    SelectedCallRemark = null;
                }
                else
                {
                    this.CallRemarkEnable = System.Windows.Visibility.Collapsed;
                    CallRemark = string.Empty;
                }

                //初始化群组下拉列表
                this._contactsGroupList = new ObservableCollection<ContactsGroup>();
                // The list is built in the backing field and announced once at the end, so
                // bindings see it complete. Groups with negative ids are skipped, and the group
                // named "all" gets localized display text.
                sql = "select * from contactsgroup";
                dt = Global.ProgramType == Common.PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["id"]) >= 0)
                    {
                        if (dr["name"].ToString() == "all")
                        {
                            // Renames only the in-memory DataRow for display. Nothing is written
                            // back to contactsgroup.
                            dr["name"] = Common.CommonExcute.GetStringByName("suoyou");
                        }
                        this._contactsGroupList.Add(new Common.ContactsGroup
                        {
                            id = Convert.ToInt32(dr["id"]),
                            name = dr["name"].ToString()
                        });
                    }
                }
                base.RaisePropertyChanged("ContactsGroupList");

                //初始化联系人列表
                //文本框说明列
                Thickness instructionMargin = new Thickness(0, 7.5, 0, 7.5);
                Thickness valueMargin = new Thickness(10, 2.5, 0, 2.5);

                // The isedit flag is stored as the text 'true' in the SQLite store and compared as
                // a boolean in the LAN database, hence the two query forms.
                sql = "select * from contactscolumn where isedit = 'true'";
                if (Global.ProgramType == PType.LAN)
                {
                    sql = "select * from contactscolumn where isedit = true";
                }
                dt = Global.ProgramType == Common.PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                ObservableCollection<TextBox> cbbList = new ObservableCollection<TextBox>();
                ObservableCollection<TextBlock> tbList = new ObservableCollection<TextBlock>();
                // Each editable column yields a label and a box at the same index of the two
                // lists. The columns name, phone and remark are renamed to localized text before
                // both are built.
                foreach (DataRow dr in dt.Rows)
                {
                    //显示名
                    if (dr["name"].ToString() == "name")
                    {
                        dr["name"] = Common.CommonExcute.GetStringByName("xinming");
                    }
                    else if (dr["name"].ToString() == "phone")
                    {
                        dr["name"] = Common.CommonExcute.GetStringByName("dianhua");
                    }
                    else if (dr["name"].ToString() == "remark")
                    {
                        dr["name"] = Common.CommonExcute.GetStringByName("beizhu");
                    }
                    //1.添加备注文本框
                    TextBlock tb = new TextBlock();
                    tb.Text = dr["name"].ToString();
                    tb.Margin = instructionMargin;
                    tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    tbList.Add(tb);
                    //2.添加备注值文本框
                    TextBox tf = new TextBox();
                    tf.Padding = new Thickness(0, 3, 0, 0);
                    tf.Width = 200;
                    tf.Height = 25;
                    tf.Name = dr["name"].ToString();
                    tf.Margin = valueMargin;
                    tf.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    tf.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    cbbList.Add(tf);
                }
                this.TextBlockList = tbList;
                this.TextBoxList = cbbList;
                //初始化选择群组
                this.Name = string.Empty;
                this.Remark = string.Empty;
                // The contact lookup matches only the phone column against ValuePhone. The first
                // group is selected in advance as the default when no contact is found.
                sql = string.Format("select * from contactsinfo where phone = '{0}'", EscapeSqlValue(ValuePhone));
                SelectedContacsGroup = ContactsGroupList.FirstOrDefault();
                dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    // With DoubleAXBVersion set, a number matching no phone is retried against the
                    // poi column. On a hit, Phone is cleared and the found row is loaded as the
                    // contact.
                    if (Global.ConfigInfo.DoubleAXBVersion ?? false)
                    {
                        sql = string.Format("select * from contactsinfo where poi = '{0}'", EscapeSqlValue(ValuePhone));
                        dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        if (dt.Rows.Count > 0)
                        {
                            Phone = string.Empty;
                        }
                    }
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The row's id drives the Modify update. userid exists only in the LAN table
                    // and is read only there.
                    this.id = Convert.ToInt32(dt.Rows[0]["id"]);
                    if (Global.ProgramType == PType.LAN)
                    {
                        this.userid = Convert.ToInt32(dt.Rows[0]["userid"]);
                    }
                    this.type = EditType.Modify;
                    if (Global.IsEditContacts)
                    {
                        this.SaveEnable = true;
                    }
                    else
                    {
                        this.SaveEnable = false;
                    }
                    // Group ids are matched as text against the row's groupid, and the first group
                    // is used when none matches.
                    SelectedContacsGroup = ContactsGroupList.FirstOrDefault(t => t.id.ToString() == dt.Rows[0]["groupid"].ToString()) ?? ContactsGroupList.FirstOrDefault();
                    var odr = dt.Rows[0];
                    this.Name = odr["name"].ToString();
                    this.Remark = odr["remark"].ToString();
                    foreach (var item in TextBoxList)
                    {
                        // Every box Name must be a column of this contactsinfo row. Otherwise the
                        // indexer throws, the catch logs it, and InitCallLog is never reached.
                        item.Text = odr[item.Name].ToString();
                        if (!isPhoneEdit)
                        {
                            if (GlobalDBList.DiyPhoneColumnsList.Any(t => t == item.Name))
                            {
                                // When the phone is masked, each custom phone box is disabled and
                                // shows the masked number. Save skips these columns, so the masked
                                // text is never written back.
                                item.IsEnabled = false;
                                item.Text = CommonExcute.GetHideNumber(item.Text);
                            }
                        }
                    }
                }
                else
                {
                    // No contact matched, so Save will insert. Saving is allowed only with the
                    // import-contacts right.
                    this.type = EditType.Add;
                    if (Global.IsImportContacts)
                    {
                        this.SaveEnable = true;
                    }
                    else
                    {
                        this.SaveEnable = false;
                    }
                }
                this.InitCallLog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Loads up to 40 of the newest calls for ValuePhone on a background task, matching
        /// a.number against the phone or any custom phone column. It maps each row to a
        /// CallLogRecord with localized type, transfer and record text, and publishes the result
        /// through CallLogList.
        /// </summary>
        protected void InitCallLog()
        {
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    List<string> whereList = new List<string>();
                    foreach (var col in GlobalDBList.DiyPhoneColumnsList)
                    {
                        // Each custom phone column adds a join test. For example, columns phone2
                        // and phone3 append " or a.number = b.phone2 or a.number = b.phone3" to
                        // the where clause.
                        whereList.Add(string.Format("a.number = b.{0}", col));
                    }
                    var sql = string.Format("select a.*,b.name from calllog a left join contactsinfo b on b.phone='{0}' where (a.number = '{0}' {1}) order by answertime desc limit 0,40", EscapeSqlValue(ValuePhone), whereList.Count > 0 ? " or " + string.Join(" or ", whereList) : "");
                    if (Global.ProgramType == PType.LAN)
                    {
                        if (!Global.IsAdmin)
                        {
                            // Non-admin LAN users see only their own calls. The contact join is
                            // limited to their own contacts plus the Global.UserMember fragment
                            // with userid rewritten to b.userid. For example, "userid = 5" becomes
                            // " or b.userid = 5".
                            sql = string.Format("select a.*,b.name,b.smartphoneisowncreate from calllog a left join contactsinfo b on b.phone = '{2}' and (b.userid = {0} {1})  where (a.userid = {0})  and (a.number = '{2}' {3}) order by answertime desc limit 0,40", Global.LoginUser.ID, string.IsNullOrWhiteSpace(Global.UserMember) ? "" : " or " + Global.UserMember.Replace("userid", "b.userid"), EscapeSqlValue(ValuePhone), whereList.Count > 0 ? " or " + string.Join(" or ", whereList) : "");
                        }
                        else
                        {
                            sql = string.Format("select a.*,b.name,b.smartphoneisowncreate from calllog a left join contactsinfo b on b.phone = '{0}'  where (a.number = '{0}' {1}) order by answertime desc limit 0,40", EscapeSqlValue(ValuePhone), whereList.Count > 0 ? " or " + string.Join(" or ", whereList) : "");
                        }
                    }
                    // Runs the assembled query through the CallLogSql hook before executing it.
                    sql = CallLogSql(sql);
                    var dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                    ObservableCollection<CallLogRecord> obList = new ObservableCollection<CallLogRecord>();
                    int index = 1;
                    if (dt != null)
                    {
                        foreach (DataRow odr in dt.Rows)
                        {
                            string type = string.Empty;
                            // Rows with a blank type or number are skipped, and index counts only
                            // the rows kept, so it runs 1, 2, 3… without gaps.
                            if (!string.IsNullOrWhiteSpace(odr["type"].ToString()) && !string.IsNullOrWhiteSpace(odr["number"].ToString()))
                            {
                                // Type codes 0 to 3 map to outgoing, outgoing unanswered, incoming
                                // and incoming unanswered text. Any other code leaves the type
                                // text empty.
                                switch (Convert.ToInt32(odr["type"]))
                                {
                                    case 0:
                                        type = Common.CommonExcute.GetStringByName("huchu");
                                        break;
                                    case 1:
                                        type = Common.CommonExcute.GetStringByName("huchuweijietong");
                                        break;
                                    case 2:
                                        type = Common.CommonExcute.GetStringByName("huru");
                                        break;
                                    case 3:
                                        type = Common.CommonExcute.GetStringByName("huruweijietong");
                                        break;
                                }
                                // displaynumber starts equal to number and may be masked below.
                                // haverecord is true whenever isrecord is not the text "0".
                                // talktime and ringtime are converted from seconds by
                                // GetTimeBySeconds.
                                CallLogRecord model = new CallLogRecord()
                                {
                                    index = index++,
                                    id = Convert.ToInt32(odr["id"]),
                                    devicename = odr["devicename"].ToString(),
                                    number = odr["number"].ToString(),
                                    displaynumber = odr["number"].ToString(),
                                    type = type,
                                    answertime = odr["answertime"].ToString(),
                                    talktime = CommonExcute.GetTimeBySeconds(odr["talktime"].ToString()),
                                    airesult = odr["airesult"].ToString(),
                                    transfertype = odr["transfertype"].ToString() == "0" ? Common.CommonExcute.GetStringByName("weizhuanjie") : Common.CommonExcute.GetStringByName("yizhuanjie"),
                                    dtmf = odr["dtmf"].ToString(),
                                    isrecord = odr["isrecord"].ToString() == "0" ? Common.CommonExcute.GetStringByName("wu") : Common.CommonExcute.GetStringByName("you"),
                                    recordpath = odr["recordpath"].ToString(),
                                    remark = odr["remark"].ToString(),
                                    haverecord = odr["isrecord"].ToString() != "0",
                                    name = odr["name"].ToString(),
                                    localnumber = odr["localnumber"].ToString(),
                                    ringtime = CommonExcute.GetTimeBySeconds(odr["ringtime"].ToString()),
                                };
                                if (Global.ProgramType == PType.LAN)
                                {
                                    model.userid = Convert.ToInt32(odr["userid"]);
                                    // Looks up the user list again for each row to fill the user
                                    // name. A missing user leaves username null.
                                    model.username = Global.LanDBCommon.GetList<User>("", "").FirstOrDefault(t => t.ID == model.userid)?.UserName;
                                    if (!Global.IsAdmin && !Global.IsLookHideNumber)
                                    {

                                        // For non-admins without the hidden-number right, a number
                                        // whose contact is not self-created is shown masked, while
                                        // number keeps the real value for queries and recognition.
                                        model.displaynumber = odr["smartphoneisowncreate"].ToString().ToLower() == "false" ? CommonExcute.GetHideNumber(model.number) : model.number;
                                    }
                                }
                                model.aidialogresult = odr["aidialogresult"].ToString();
                                obList.Add(model);
                            }
                        }
                        // Replaces the whole collection at once, from the background task, only
                        // when the query returned a table.
                        this.CallLogList = obList;
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
        /// <summary>
        /// The query InitCallLog runs; CallLogViewModel replaces it to list every call page by page.
        /// </summary>
        protected virtual string CallLogSql(string sql)
        {
            return sql;
        }
        #endregion
    }
}
