/*
 * Turns a list of answer records into a chat-style list of WPF controls, and plays the audio
 * behind each entry on request. Init builds two panels per record: a title row with speaker and
 * start time, and a content row with bordered text and a play button. Type "0" rows sit on the
 * left and type "1" rows on the right. AIAnswerInfoList and CallLogModel must be set before Init,
 * and the finished list is published through AIAnswerControl. Playback uses the shared media
 * player, and SetStopTime runs a background thread that sleeps and then stops that player,
 * replacing any earlier such thread.
 */
using AxWMPLib;
using GalaSoft.MvvmLight;
using SmartPhoneBoxApp.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class AIAnswerViewModel : ViewModelBase
    {
        public ScrollViewer AIAnswerList;
        /// <summary>
        /// Source records for Init; each one becomes two entries in AIAnswerControl.
        /// </summary>
        public List<AIAnswerInfoModel> AIAnswerInfoList;
        /// <summary>
        /// Its recordpath names the call recording that non-"1" records seek into when played.
        /// </summary>
        public CallLogRecord CallLogModel;

        /// <summary>
        /// Shared player taken from CommonExcute.CommWMP in the constructor; SetStopTime's thread
        /// stops this same instance.
        /// </summary>
        private AxWindowsMediaPlayer playModel;
        /// <summary>
        /// The pending stop thread, kept so the next SetStopTime can abort it before starting its
        /// own.
        /// </summary>
        private Thread stopTask;
        private ObservableCollection<object> aiAnswerControl;
        public AIAnswerViewModel()
        {
            this.playModel = CommonExcute.CommWMP.wmpPlay;
        }

        public void Init()
        {
            try
            {
                ObservableCollection<object> vControls = new ObservableCollection<object>();
                // On a null or empty list AIAnswerControl is not assigned, so it keeps whatever it
                // held before.
                if (AIAnswerInfoList != null && AIAnswerInfoList.Count > 0)
                {
                    foreach (var model in AIAnswerInfoList)
                    {
                        Thickness thick = new Thickness(0, 0, 10, 0);
                        StackPanel stackTitle = new StackPanel();
                        stackTitle.Height = 30;
                        stackTitle.Orientation = Orientation.Horizontal;
                        // Type "0" is laid out on the left like the user side of a chat; every
                        // other type goes right.
                        stackTitle.HorizontalAlignment = model.type == "0" ? HorizontalAlignment.Left : HorizontalAlignment.Right;

                        TextBlock txType = new TextBlock();
                        txType.VerticalAlignment = VerticalAlignment.Center;
                        // Type "0" is labelled with the "yonghu" resource string; any other type
                        // shows "AI".
                        txType.Text = model.type == "0" ? $"{CommonExcute.GetStringByName("yonghu")}" : "AI";
                        stackTitle.Children.Add(txType);


                        //标题2
                        TextBlock txTime = new TextBlock();
                        txTime.VerticalAlignment = VerticalAlignment.Center;
                        txTime.Text = $"({model.starttime})";
                        txTime.Margin = new Thickness(10, 0, 0, 0);
                        Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(169, 169, 169));
                        txTime.Foreground = brush;
                        stackTitle.Children.Add(txTime);
                        //标题

                        //录音列表
                        StackPanel stackRecord = new StackPanel();
                        stackRecord.Orientation = Orientation.Horizontal;
                        stackRecord.HorizontalAlignment = model.type == "0" ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                        stackRecord.Margin = new Thickness(30, 0, 0, 0);

                        //内容
                        Border border = new Border();
                        border.CornerRadius = new CornerRadius(5, 5, 5, 5);
                        border.BorderBrush = new SolidColorBrush(Colors.Gray);
                        border.BorderThickness = new Thickness(0.5);
                        border.MaxWidth = 250;


                        TextBlock txContent = new TextBlock();
                        txContent.TextWrapping = TextWrapping.Wrap;
                        txContent.VerticalAlignment = VerticalAlignment.Center;
                        txContent.Text = model.content;
                        txContent.Margin = new Thickness(5, 5, 5, 5);
                        border.Child = txContent;
                        //运行按钮

                        Style btnstyle = Application.Current.Resources["PlayButton"] as Style;
                        Button btnRun = new Button();
                        btnRun.Height = 25;
                        btnRun.Style = btnstyle;
                        btnRun.ToolTip = CommonExcute.GetStringByName("bofang");
                        // Each handler captures its own model, so every button plays the segment
                        // of the record it was built for.
                        btnRun.Click += (s, a) =>
                        {
                            string filePath = string.Empty;
                            // Type "1" records have their own audio file under SpeechRecognAction;
                            // the rest replay a slice of the call recording.
                            if (model.type == "1")
                            {
                                filePath = $@"SpeechRecognAction\{model.audiofile}";
                                if (File.Exists(filePath))
                                {
                                    // A zero delay aborts any pending stop thread and stops the
                                    // shared player at once, before the separate audio file
                                    // starts.
                                    this.SetStopTime(0);
                                    CommonExcute.PlayAudio(filePath, 0);
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("tishi"));
                                    });
                                    // A missing file only shows a message; nothing is played and
                                    // no stop timer is set.
                                    return;
                                }
                            }
                            else
                            {
                                // The call recording is found by joining the configured record
                                // folder with the call log's recordpath.
                                filePath = $@"{Global.ConfigInfo.RecordPath}\{CallLogModel.recordpath}";
                                if (File.Exists(filePath))
                                {
                                    // The URL is set only when it differs, so playing another
                                    // segment of the same recording does not reload the file.
                                    if (this.playModel.URL != filePath)
                                    {
                                        this.playModel.URL = filePath;
                                    }
                                    // startts is in milliseconds and the seek starts one second
                                    // early, e.g. "5300" seeks to 5.3 − 1 = 4.3 seconds; a startts
                                    // containing "-" seeks to 0 instead.
                                    this.playModel.Ctlcontrols.currentPosition = model.startts.Contains("-") ? 0 : Convert.ToDouble(model.startts) /1000- 1;
                                    CommonExcute.StopAudio();
                                    this.playModel.Ctlcontrols.play();
                                    // The stop delay is the segment length in milliseconds plus the
                                    // early second of the seek, e.g. endts 9800 minus startts 5300
                                    // stops playback 5500 ms later, so the stop lands at endts.
                                    this.SetStopTime(Convert.ToInt32(model.endts) - Convert.ToInt32(model.startts) + (model.startts.Contains("-") ? 0 : 1000));
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi25"), CommonExcute.GetStringByName("tishi"));
                                    });
                                    return;
                                }
                            }
                        };

                        // Type "0" shows text then button, and other types show button then text,
                        // so the button always sits on the inner side of the bubble.
                        if (model.type == "0")
                        {
                            stackRecord.Children.Add(border);
                            btnRun.Margin = new Thickness(10, 0, 0, 0);
                            stackRecord.Children.Add(btnRun);
                        }
                        else
                        {
                            stackRecord.Children.Add(btnRun);
                            btnRun.Margin = new Thickness(0, 0, 10, 0);
                            stackRecord.Children.Add(border);
                        }

                        //录音列表

                        if (model.type == "1")
                        {
                            // Right-side rows get a 10-unit right margin, replacing the 30-unit
                            // left margin set on stackRecord earlier.
                            stackTitle.Margin = thick;
                            stackRecord.Margin = thick;
                        }

                        vControls.Add(stackTitle);
                        vControls.Add(stackRecord);
                    }
                    // The whole collection is assigned once after the loop, so the setter raises a
                    // single change notification.
                    this.AIAnswerControl = vControls;
                }
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// The argument is a delay in milliseconds, not an end timestamp, despite its name.
        /// </summary>
        public void SetStopTime(int endts)
        {
            try
            {
                try
                {
                    // Aborting the earlier thread keeps its older delay from cutting off the
                    // segment just started; errors from the abort are ignored.
                    if (this.stopTask != null)
                    {
                        this.stopTask.Abort();
                    }
                }
                catch { };
                // The delay is passed as the thread's start object and converted back to an int in
                // StopThread.
                this.stopTask = new Thread(new ParameterizedThreadStart(StopThread));
                this.stopTask.Start(endts);
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// Runs on its own thread: it waits the given milliseconds, then stops the shared player,
        /// and logs any exception, including one raised when it is aborted.
        /// </summary>
        private void StopThread(object obj)
        {
            try
            {
                Thread.Sleep(Convert.ToInt32(obj));
                this.playModel.Ctlcontrols.stop();
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }
        

        /// <summary>
        /// Bound list of the panels built by Init; setting it raises change notification so the
        /// view refreshes.
        /// </summary>
        public ObservableCollection<object> AIAnswerControl
        {
            get { return aiAnswerControl; }
            set
            {
                aiAnswerControl = value;
                RaisePropertyChanged("AIAnswerControl");
            }
        }
    }
}
