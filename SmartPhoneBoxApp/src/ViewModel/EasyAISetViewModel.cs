/*
 * Backs a WPF dialog that sets up a fixed, simple call script: greeting, opening, optional
 * detailed opening, and the closings after a "yes" or "no" keyword match. Audio choices are copied
 * into the SpeechRecognAction folder under their name without extension, and the view model holds
 * only the original file names. Save checks the inputs, rebuilds the speechrecognaction,
 * recognsign and recognsigndetails tables, and stores the settings through Config. Import and
 * Export move the same settings, plus the audio files, through a password-protected ZIP holding
 * config.xls and an Audio folder. Both run on a background task and report through Global.IsBusy
 * and dialogs sent to the UI dispatcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ionic.Zip;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// MVVM Light view model; each command is a RelayCommand over one private method, and each
    /// method catches and logs its own exceptions instead of letting them reach the UI.
    /// </summary>
    public class EasyAISetViewModel : ViewModelBase
    {
        /// <summary>
        /// The owning window; Save sets its DialogResult to close it, so it must be assigned before
        /// the save command can run.
        /// </summary>
        public EasyAISetView _view;

        /// <summary>
        /// Wires every command to its handler; the commands take no parameter and have no
        /// can-execute condition.
        /// </summary>
        public EasyAISetViewModel()
        {
            //语音文件选择命令
            CommandSelectWHAudio = new RelayCommand(SelectWHAudio);
            CommandSelectKCBAudio = new RelayCommand(SelectKCBAudio);
            CommandSelectXXKCBAudio = new RelayCommand(SelectXXKCBAudio);
            CommandSelectCGEndAudio = new RelayCommand(SelectCGEndAudio);
            CommandSelectSBEndAudio = new RelayCommand(SelectSBEndAudio);
            //关键词选择命令
            CommandSelectTrueWord = new RelayCommand(SelectTrueWord);
            CommandSelectFalseWord = new RelayCommand(SelectFalseWord);
            //语音试听命令
            CommandWHPlay = new RelayCommand(WHPlay);
            CommandKCBPlay = new RelayCommand(KCBPlay);
            CommandXXKCBPlay = new RelayCommand(XXKCBPlay);
            CommandCGEndPlay = new RelayCommand(CGEndPlay);
            CommandSBEndPlay = new RelayCommand(SBEndPlay);
            //语音停止播放命令
            CommndStopPlay = new RelayCommand(StopPlay);
            //保存参数命令
            CommandSave = new RelayCommand(Save);
            //导入参数命令
            CommandImport = new RelayCommand(Import);
            //导出参数命令
            CommandExport = new RelayCommand(Export);
            //查看通话流程图命令
            CommandViewPicture = new RelayCommand(ViewPicture);
        }

        #region 命令
        /// <summary>
        /// Five audio-selection commands, one per script audio slot; each opens a file dialog
        /// through SelectAudio.
        /// </summary>
        public ICommand CommandSelectWHAudio { get; set; }
        public ICommand CommandSelectKCBAudio { get; set; }
        public ICommand CommandSelectXXKCBAudio { get; set; }
        public ICommand CommandSelectCGEndAudio { get; set; }
        public ICommand CommandSelectSBEndAudio { get; set; }
        public ICommand CommandSelectTrueWord { get; set; }
        public ICommand CommandSelectFalseWord { get; set; }
        public ICommand CommandWHPlay { get; set; }
        public ICommand CommandKCBPlay { get; set; }
        public ICommand CommandXXKCBPlay { get; set; }
        public ICommand CommandCGEndPlay { get; set; }
        public ICommand CommandSBEndPlay { get; set; }
        /// <summary>
        /// Kept under the name the XAML binds to; it stops playback started by any of the play
        /// commands.
        /// </summary>
        public ICommand CommndStopPlay { get; set; }
        public ICommand CommandSave { get; set; }
        public ICommand CommandImport { get; set; }
        public ICommand CommandExport { get; set; }
        /// <summary>
        /// 查看通话流程图
        /// </summary>
        public ICommand CommandViewPicture { get; set; }
        #endregion

        #region 通话流程图
        /// <summary>
        /// Opens the call flow chart image in a non-modal window owned by the main window.
        /// </summary>
        private void ViewPicture()
        {
            try
            {
                // The static isShow flag on the ViewPicture window stops a second copy from
                // opening while one is already shown.
                if (!View.ViewPicture.isShow)
                {
                    // The chart is loaded from an application resource through a pack URI, not
                    // from disk.
                    BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/Icon/EasyAIFlowChart.jpg"));
                    ViewPicture viewPicture = new View.ViewPicture(bitmap) { Owner = Application.Current.MainWindow };
                    viewPicture.Show();
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 导入
        /// <summary>
        /// Reads a ZIP made by Export, restores its audio files and loads the settings into the
        /// properties without saving them; the user still has to press Save to rebuild the database
        /// tables.
        /// </summary>
        private void Import()
        {
            try
            {
                // The dialog is shown on the UI thread; only the chosen file name is passed on to
                // the background task.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = $"ZIP file|*.zip";
                if (openFileDialog.ShowDialog() == true)
                {
                    // Extraction and file copying run off the UI thread, so every dialog inside is
                    // sent through the dispatcher.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // Sets the global busy flag and its message; the finally block clears
                            // the flag on every path, including the early return after a failed
                            // extraction.
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            // These paths are relative to the process working directory and match
                            // the layout Export writes: config.xls at the root and audio files
                            // under Audio.
                            string tempPath = "Temp\\EasyAIImportTemp";
                            string tempAudioPath = "Temp\\EasyAIImportTemp\\Audio";
                            string tempExcelPath = "Temp\\EasyAIImportTemp\\config.xls";
                            string zipPath = openFileDialog.FileName;
                            // Any folder left by an earlier run, including one that failed before
                            // its cleanup step, is removed so that stale files cannot be taken for
                            // this archive's content.
                            if (Directory.Exists(tempPath))
                            {
                                Directory.Delete(tempPath, true);
                            }
                            Directory.CreateDirectory(tempPath);
                            //解压zip文件
                            using (ZipFile zip = ZipFile.Read(zipPath))
                            {
                                try
                                {
                                    // Must match the password Export sets, or the entries cannot
                                    // be decrypted and the inner catch reports bad data.
                                    zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
                                    // Appending the separator stops a sibling folder whose name
                                    // begins the same way from passing the prefix test; for
                                    // example "Temp\EasyAIImportTemp2\x" does not start with
                                    // "...\EasyAIImportTemp\".
                                    string extractRoot = Path.GetFullPath(tempPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                    foreach (ZipEntry entry in zip)
                                    {
                                        // Every entry is resolved to a full path before anything
                                        // is written. An entry such as "..\..\x.dll" resolves
                                        // outside extractRoot and aborts the whole import, so no
                                        // files are extracted.
                                        string entryPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FileName));
                                        if (!entryPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                                        {
                                            throw new InvalidDataException($"Archive entry is outside the extraction folder: {entry.FileName}");
                                        }
                                    }
                                    zip.ExtractAll(tempPath);
                                }
                                catch (Exception ex)
                                {
                                    // A wrong password, a corrupt archive or a rejected entry all
                                    // end here: the error is logged, the user sees the
                                    // invalid-data message, and the task returns.
                                    CommonExcute.WriteException(ex);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushujubuzhengque"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    });
                                    // The return leaves the using block, so the ZipFile is
                                    // disposed, and the outer finally still clears IsBusy.
                                    return;
                                }
                            }

                            //解压后检查
                            if (File.Exists(tempExcelPath))
                            {
                                //拷贝录音文件
                                DirectoryInfo TheFolder = new DirectoryInfo(tempAudioPath);
                                // Each extracted audio file still has its extension; copying it
                                // under its bare name restores the form the rest of the code uses,
                                // so "hello.mp3" becomes "SpeechRecognAction\hello", overwriting
                                // any file of that name.
                                List<FileInfo> fileInfoList = TheFolder.GetFiles().ToList();
                                foreach (FileInfo fileInfo in fileInfoList)
                                {
                                    string path = $"{"SpeechRecognAction"}\\{fileInfo.Name.Substring(0, fileInfo.Name.LastIndexOf('.'))}";
                                    fileInfo.CopyTo(path, true);
                                }
                                //读excel参数
                                var dt = CommonExcute.ExcelToDataTable(tempExcelPath);
                                // Only the first row of the sheet is read. An empty sheet or a
                                // missing column throws here, and the outer catch logs it without
                                // showing a dialog.
                                var dr = dt.Rows[0];
                                // Export writes booleans as "True" or "False", which
                                // Convert.ToBoolean parses back. The TransferEnable and
                                // CGEndEnable setters then force the two flags apart, so the one
                                // set last wins.
                                WHEnable = Convert.ToBoolean(dr["whenable"]);
                                WHAudio = dr["whaudio"].ToString();
                                KCBAudio = dr["kcbaudio"].ToString();
                                XXKCBEnable = Convert.ToBoolean(dr["xxkcbenable"]);
                                XXKCBAudio = dr["xxkcbaudio"].ToString();
                                TransferEnable = Convert.ToBoolean(dr["transferenable"]);
                                CGEndEnable = Convert.ToBoolean(dr["cgendenable"]);
                                CGEndAudio = dr["cgendaudio"].ToString();
                                SBEndAudio = dr["sbendaudio"].ToString();
                                // The keyword lists go straight into the backing fields, which
                                // have no change notification.
                                trueWord = dr["trueword"].ToString();
                                falseWord = dr["falseword"].ToString();
                                // The temp folder is removed only on success; on failure it stays
                                // until the next import clears it at the start.
                                Directory.Delete(tempPath, true);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daoruchenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushujubuzhengque"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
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
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 导出
        /// <summary>
        /// Builds a ZIP containing the current settings as config.xls and a copy of every named
        /// audio file, in the layout Import expects.
        /// </summary>
        private void Export()
        {
            try
            {
                // Runs the same checks as Save, so every audio slot the script needs has a file
                // name before anything is written.
                if (!SaveCheck())
                {
                    return;
                }
                string savePath = string.Empty;
                SaveFileDialog openFileDialog = new SaveFileDialog();
                openFileDialog.Filter = $"ZIP file|*.zip";
                openFileDialog.Title = CommonExcute.GetStringByName("daochu");
                if (openFileDialog.ShowDialog() == true)
                {
                    savePath = openFileDialog.FileName;
                    // savePath is captured before the task starts; all work after the dialog runs
                    // in the background, and errors there are logged without a message to the
                    // user.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");
                            string tempPath = "Temp\\EasyAIExportTemp";
                            string tempAudioPath = "Temp\\EasyAIExportTemp\\Audio";
                            // The sheet is always named config.xls, because Import looks for
                            // exactly that name.
                            string tempExcelPath = $"{tempPath}\\{"config.xls"}";
                            if (Directory.Exists(tempPath))
                            {
                                Directory.Delete(tempPath, true);
                            }
                            // Both folders are created fresh after the old tree is removed, so the
                            // archive holds only this export's files.
                            Directory.CreateDirectory(tempPath);
                            Directory.CreateDirectory(tempAudioPath);
                            //拷贝录音文件
                            List<string> copyList = new List<string>();
                            copyList.Add(WHAudio);
                            copyList.Add(KCBAudio);
                            copyList.Add(XXKCBAudio);
                            copyList.Add(CGEndAudio);
                            copyList.Add(SBEndAudio);
                            // Blank entries are collected first and removed in a second loop,
                            // because the list cannot change while the first foreach is reading
                            // it. Remove drops one match per call, so two null slots give two
                            // removals.
                            var removeList = new List<string>();
                            foreach (var item in copyList)
                            {
                                if (string.IsNullOrWhiteSpace(item))
                                {
                                    removeList.Add(item);
                                }
                            }
                            foreach (var item in removeList)
                            {
                                copyList.Remove(item);
                            }
                            // Names in disabled slots are still exported if they are non-blank.
                            // Two slots with the same name copy the same file twice, and overwrite
                            // is on.
                            foreach (var item in copyList)
                            {
                                // Reverses the naming used on selection: slot "hello.mp3" reads
                                // "SpeechRecognAction\hello" and writes
                                // "Temp\EasyAIExportTemp\Audio\hello.mp3", so the archive keeps
                                // the extension that Import strips again.
                                string audioPath = $"{"SpeechRecognAction"}\\{item.Substring(0, item.LastIndexOf('.'))}";
                                string tempFileName = $"{tempAudioPath}\\{item}";
                                File.Copy(audioPath, tempFileName, true);
                            }

                            //写excel
                            DataTable dtResult = new DataTable()
                            {
                                Columns =
                                {
                                    new DataColumn("whenable",typeof(string)),
                                    new DataColumn("whaudio",typeof(string)),
                                    new DataColumn("kcbaudio",typeof(string)),
                                    new DataColumn("xxkcbenable",typeof(string)),
                                    new DataColumn("xxkcbaudio",typeof(string)),
                                    new DataColumn("transferenable",typeof(string)),
                                    new DataColumn("cgendenable",typeof(string)),
                                    new DataColumn("cgendaudio",typeof(string)),
                                    new DataColumn("sbendaudio",typeof(string)),
                                    new DataColumn("trueword",typeof(string)),
                                    new DataColumn("falseword",typeof(string))
                                }
                            };
                            // Every column is a string; the booleans are written through ToString
                            // so that Convert.ToBoolean can read them back on import.
                            var dr = dtResult.NewRow();
                            dr["whenable"] = WHEnable.ToString();
                            dr["whaudio"] = WHAudio;
                            dr["kcbaudio"] = KCBAudio;
                            dr["xxkcbenable"] = XXKCBEnable.ToString();
                            dr["xxkcbaudio"] = XXKCBAudio;
                            dr["transferenable"] = TransferEnable.ToString();
                            dr["cgendenable"] = CGEndEnable.ToString();
                            dr["cgendaudio"] = CGEndAudio;
                            dr["sbendaudio"] = SBEndAudio;
                            dr["trueword"] = trueWord;
                            dr["falseword"] = falseWord;
                            dtResult.Rows.Add(dr);
                            CommonExcute.DataTableToExcel(dtResult, tempExcelPath);

                            //打包zip
                            using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
                            {
                                // UTF-8 entry names, set by the constructor above, keep non-ASCII
                                // audio file names intact. The password must equal the one Import
                                // sets.
                                zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
                                // Audio files go under "Audio" and the sheet goes to the archive
                                // root (""), which matches the paths Import checks after
                                // extraction.
                                zip.AddDirectory(tempAudioPath, "Audio");
                                zip.AddFile(tempExcelPath, "");
                                zip.Save(savePath);
                            }

                            // Temp files are removed only after the archive has been saved; if an
                            // earlier step throws, they stay until the next export clears them.
                            Directory.Delete(tempPath, true);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                            });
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
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        #region 保存智能流程通话配置
        /// <summary>
        /// Replaces the whole speech-recognition flow with one generated from the current settings,
        /// then reloads the global caches and closes the dialog.
        /// </summary>
        private void Save()
        {
            try
            {
                if (!SaveCheck())
                {
                    return;
                }
                // Nothing is deleted unless the checks pass and the user confirms, because saving
                // first clears every existing row in speechrecognaction.
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunhouhuiqingkongyuanyouhuashushezhishifoujiuxubaocun"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Info) == MessageBoxResult.Yes)
                {
                    //清空流程
                    SQLiteCommon.ExecuteSql("delete from speechrecognaction");
                    //配置当前智能流程
                    SpeechRegcognAction speechRegcognAction = new SpeechRegcognAction();
                    //问候语
                    if (WHEnable)
                    {
                        // Optional greeting node, played as an entry point for both incoming and
                        // outgoing calls. Every audiofile value is the file name with its
                        // extension removed, matching the copy in SpeechRecognAction.
                        speechRegcognAction = new SpeechRegcognAction();
                        speechRegcognAction.name = "问候语";
                        speechRegcognAction.ismainaction = true;
                        speechRegcognAction.audiofile = WHAudio.Substring(0, WHAudio.LastIndexOf('.'));
                        speechRegcognAction.iscallin = true;
                        speechRegcognAction.iscallout = true;
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    }
                    //开场白
                    speechRegcognAction = new SpeechRegcognAction();
                    // The opening node is always created. When the greeting is on, it hangs off
                    // the greeting and fires on any recognised reply within 5; otherwise it
                    // becomes the entry point itself.
                    speechRegcognAction.name = "开场白";
                    speechRegcognAction.ismainaction = true;
                    speechRegcognAction.audiofile = KCBAudio.Substring(0, KCBAudio.LastIndexOf('.'));
                    if (WHEnable)
                    {
                        speechRegcognAction.bindingname = "问候语";
                        speechRegcognAction.isrecognany = true;
                        speechRegcognAction.waittime = "5";
                    }
                    else
                    {
                        speechRegcognAction.iscallin = true;
                        speechRegcognAction.iscallout = true;
                    }
                    CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    //开场白-肯定
                    speechRegcognAction = new SpeechRegcognAction();
                    // Reached when the reply matches trueWord. With transfer on, it transfers and
                    // is tagged "rg"; otherwise it plays the CGEnd audio, hangs up and is tagged
                    // "yx". The setters keep TransferEnable and CGEndEnable opposite, so SaveCheck
                    // has already required CGEndAudio in the second case.
                    speechRegcognAction.name = "开场白-肯定";
                    speechRegcognAction.bindingname = "开场白";
                    speechRegcognAction.ismainaction = true;
                    speechRegcognAction.keyword = trueWord;
                    if (TransferEnable)
                    {
                        speechRegcognAction.istransfer = true;
                        speechRegcognAction.identtype = "rg";
                    }
                    else
                    {
                        speechRegcognAction.audiofile = CGEndAudio.Substring(0, CGEndAudio.LastIndexOf('.'));
                        speechRegcognAction.ishangup = true;
                        speechRegcognAction.identtype = "yx";
                    }
                    CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    //开场白-否定
                    speechRegcognAction = new SpeechRegcognAction();
                    // Reached when the reply matches falseWord: it plays the SBEnd audio, hangs up
                    // and is tagged "wyx".
                    speechRegcognAction.name = "开场白-否定";
                    speechRegcognAction.bindingname = "开场白";
                    speechRegcognAction.ismainaction = true;
                    speechRegcognAction.keyword = falseWord;
                    speechRegcognAction.audiofile = SBEndAudio.Substring(0, SBEndAudio.LastIndexOf('.'));
                    speechRegcognAction.ishangup = true;
                    speechRegcognAction.identtype = "wyx";
                    CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    //详细开场白
                    if (XXKCBEnable)
                    {
                        // With the detailed opening on, a reply to the opening that matches
                        // neither keyword (isunrecogn, waiting 10) leads to this node. It then
                        // gets its own yes, no and end children, built the same way as the
                        // opening's.
                        speechRegcognAction = new SpeechRegcognAction();
                        speechRegcognAction.name = "详细开场白";
                        speechRegcognAction.bindingname = "开场白";
                        speechRegcognAction.ismainaction = true;
                        speechRegcognAction.audiofile = XXKCBAudio.Substring(0, XXKCBAudio.LastIndexOf('.'));
                        speechRegcognAction.isunrecogn = true;
                        speechRegcognAction.waittime = "10";
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                        //详细开场白-肯定
                        speechRegcognAction = new SpeechRegcognAction();
                        speechRegcognAction.name = "详细开场白-肯定";
                        speechRegcognAction.bindingname = "详细开场白";
                        speechRegcognAction.ismainaction = true;
                        speechRegcognAction.keyword = trueWord;
                        if (TransferEnable)
                        {
                            speechRegcognAction.istransfer = true;
                            speechRegcognAction.identtype = "rg";
                        }
                        else
                        {
                            speechRegcognAction.audiofile = CGEndAudio.Substring(0, CGEndAudio.LastIndexOf('.'));
                            speechRegcognAction.ishangup = true;
                            speechRegcognAction.identtype = "yx";
                        }
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                        //详细开场白-否定
                        speechRegcognAction = new SpeechRegcognAction();
                        speechRegcognAction.name = "详细开场白-否定";
                        speechRegcognAction.bindingname = "详细开场白";
                        speechRegcognAction.ismainaction = true;
                        speechRegcognAction.keyword = falseWord;
                        speechRegcognAction.audiofile = SBEndAudio.Substring(0, SBEndAudio.LastIndexOf('.'));
                        speechRegcognAction.ishangup = true;
                        speechRegcognAction.identtype = "wyx";
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                        //详细开场白-结束
                        speechRegcognAction = new SpeechRegcognAction();
                        // End branch of the detailed opening: after a wait of 10 it hangs up and
                        // tags the call "dd". No audio is set.
                        speechRegcognAction.name = "详细开场白-结束";
                        speechRegcognAction.bindingname = "详细开场白";
                        speechRegcognAction.waittime = "10";
                        speechRegcognAction.ishangup = true;
                        speechRegcognAction.identtype = "dd";
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    }
                    //开场白-结束
                    else
                    {
                        // Without the detailed opening, the same wait-then-hang-up "dd" end node
                        // hangs directly off the opening.
                        speechRegcognAction = new SpeechRegcognAction();
                        speechRegcognAction.name = "开场白-结束";
                        speechRegcognAction.bindingname = "开场白";
                        speechRegcognAction.waittime = "10";
                        speechRegcognAction.ishangup = true;
                        speechRegcognAction.identtype = "dd";
                        CommonExcute.InsertSpeechRegcognAction(speechRegcognAction);
                    }
                    //保存智能流程配置
                    EasyAIModel easyAIModel = new EasyAIModel()
                    {
                        WhEnable = WHEnable,
                        WhAudio = WHAudio,
                        KCBAudio = KCBAudio,
                        XXKCBEnable = XXKCBEnable,
                        XXKCBAudio = XXKCBAudio,
                        TransferEnable = TransferEnable,
                        CGEndEnable = CGEndEnable,
                        CGEndAudio = CGEndAudio,
                        SBEndAudio = SBEndAudio,
                        TrueWord = trueWord,
                        FalseWord = falseWord
                    };
                    // Also stores the raw settings so that Init can restore this dialog later; the
                    // flow rows alone are not read back.
                    Config.UpdateEasyAIModel(easyAIModel);
                    //配置智能识别结果分类
                    SQLiteCommon.ExecuteSql("delete from recognsign");
                    // Both category tables are emptied and refilled with fixed ids 1 to 4. Each id
                    // is paired with one of the identtype codes used above: rg, yx, dd and wyx.
                    SQLiteCommon.ExecuteSql("delete from recognsigndetails");
                    // The names are localised strings placed inside SQL literals, with each single
                    // quote doubled, so "it's" becomes 'it''s'. A null lookup becomes an empty
                    // name.
                    SQLiteCommon.ExecuteSql($"insert into recognsign(id,name) values (1,'{CommonExcute.GetStringByName("rengong")?.Replace("'", "''")}'),(2,'{CommonExcute.GetStringByName("yixiang")?.Replace("'", "''")}'),(3,'{CommonExcute.GetStringByName("daiding")?.Replace("'", "''")}'),(4,'{CommonExcute.GetStringByName("wuyixiang")?.Replace("'", "''")}')");
                    // Each detail row links a sign id to the matching identtype code, with min set
                    // to 1.
                    SQLiteCommon.ExecuteSql($"insert into recognsigndetails (signid,name,min) values (1,'rg',1),(2,'yx',1),(3,'dd',1),(4,'wyx',1)");
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("shezhichenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                    // The cached lists are cleared and reloaded from the tables just written, so
                    // the new flow applies without a restart.
                    Global.SpeechRegcognActionList?.Clear();
                    Global.InitSpeechRecognList();
                    Global.InitRecognSign();
                    Global.InitRecognSignDetail();
                    // Setting DialogResult closes the modal window and returns true to the code
                    // that opened it.
                    _view.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 保存时检测
        /// <summary>
        /// Returns false after showing the first failing check's message. The opening and
        /// negative-closing audio are always required; the greeting, detailed-opening and
        /// positive-closing audio are required only when their switch is on.
        /// </summary>
        private bool SaveCheck()
        {
            try
            {
                // Checks run in the order the script plays, so only one error is shown at a time.
                if (WHEnable && string.IsNullOrWhiteSpace(WHAudio))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingxuanzewenhouyuyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(KCBAudio))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingxuanzekaichangbaiyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                if (XXKCBEnable && string.IsNullOrWhiteSpace(XXKCBAudio))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingxuanzexiangxikaichangbaiyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                // TransferEnable is the opposite of CGEndEnable, so this requires CGEndAudio
                // exactly when the positive branch plays it instead of transferring.
                if (CGEndEnable && string.IsNullOrWhiteSpace(CGEndAudio))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingxuanzekendingjieshubofangyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(SBEndAudio))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingxuanzefoudingjieshubofangyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
            return true;
        }
        #endregion


        #region 初始化赋值
        /// <summary>
        /// Fills the dialog from the stored EasyAIModel. Each audio setter also updates its
        /// visibility flag, and the two linked flags are forced apart as they are assigned.
        /// </summary>
        public void Init()
        {
            try
            {
                // If the stored model cannot be read, the exception is logged and the dialog keeps
                // its defaults: every switch off and every audio slot empty.
                EasyAIModel easyAIModel = Config.GetEasyAIModel();
                WHEnable = easyAIModel.WhEnable;
                WHAudio = easyAIModel.WhAudio;
                KCBAudio = easyAIModel.KCBAudio;
                XXKCBEnable = easyAIModel.XXKCBEnable;
                XXKCBAudio = easyAIModel.XXKCBAudio;
                TransferEnable = easyAIModel.TransferEnable;
                CGEndEnable = easyAIModel.CGEndEnable;
                CGEndAudio = easyAIModel.CGEndAudio;
                SBEndAudio = easyAIModel.SBEndAudio;
                trueWord = easyAIModel.TrueWord;
                falseWord = easyAIModel.FalseWord;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 停止播放
        /// <summary>
        /// Stops playback through the shared audio helper; it works for any of the five play
        /// commands.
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
        #region 播放问候语
        /// <summary>
        /// Plays the copied file "SpeechRecognAction\&lt;name without extension&gt;". A blank name
        /// gives LastIndexOf -1 and a null name has no string to search, so either one throws and
        /// is only logged.
        /// </summary>
        private void WHPlay()
        {
            try
            {
                CommonExcute.PlayAudio($@"SpeechRecognAction\{WHAudio.Substring(0, WHAudio.LastIndexOf('.'))}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 播放开场白
        private void KCBPlay()
        {
            try
            {
                CommonExcute.PlayAudio($@"SpeechRecognAction\{KCBAudio.Substring(0, KCBAudio.LastIndexOf('.'))}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 播放详细开场白
        private void XXKCBPlay()
        {
            try
            {
                CommonExcute.PlayAudio($@"SpeechRecognAction\{XXKCBAudio.Substring(0, XXKCBAudio.LastIndexOf('.'))}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 播放肯定结束
        private void CGEndPlay()
        {
            try
            {
                CommonExcute.PlayAudio($@"SpeechRecognAction\{CGEndAudio.Substring(0, CGEndAudio.LastIndexOf('.'))}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 播放否定结束
        private void SBEndPlay()
        {
            try
            {
                CommonExcute.PlayAudio($@"SpeechRecognAction\{SBEndAudio.Substring(0, SBEndAudio.LastIndexOf('.'))}");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        #region 选择录音文件
        /// <summary>
        /// Lets the user pick an mp3 or wav file, copies it into SpeechRecognAction under its bare
        /// name and returns the original file name. It returns an empty string on cancel.
        /// </summary>
        private string SelectAudio()
        {
            string result = string.Empty;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = $"{CommonExcute.GetStringByName("yinpinwenjian")}|*.mp3;*.wav";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                if (openFileDialog.ShowDialog() == true)
                {
                    // SafeFileName is the name without its folder, so the returned value is, for
                    // example, "hello.mp3" and never a full path.
                    result = openFileDialog.SafeFileName;
                    // The filter limits choices to .mp3 or .wav, so the name always has a dot and
                    // the extension can be stripped: "hello.mp3" becomes
                    // "SpeechRecognAction\hello".
                    string path = $"{"SpeechRecognAction"}\\{result.Substring(0, result.LastIndexOf('.'))}";
                    // Overwrites any existing file of that bare name, so two sources called
                    // "a.mp3" and "a.wav" share one stored file.
                    File.Copy(openFileDialog.FileName, path, true);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return result;
        }
        /// <summary>
        /// Edits the negative keywords in a modal word editor, starting from the current value.
        /// </summary>
        private void SelectFalseWord()
        {
            try
            {
                EasyAIWordView view = new EasyAIWordView(CommonExcute.GetStringByName("foudingci"), falseWord, 1);
                view.Owner = Application.Current.MainWindow;
                if (view.ShowDialog() == true)
                {
                    // The keywords are replaced only when the editor returns true; closing it any
                    // other way leaves them unchanged.
                    falseWord = view.WordContent;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Same as SelectFalseWord, but for the positive keywords and with mode argument 0 instead
        /// of 1.
        /// </summary>
        private void SelectTrueWord()
        {
            try
            {
                EasyAIWordView view = new EasyAIWordView(CommonExcute.GetStringByName("kendingci"), trueWord, 0);
                view.Owner = Application.Current.MainWindow;
                if (view.ShowDialog() == true)
                {
                    trueWord = view.WordContent;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Each of these five handlers fills one slot through SelectAudio; they differ only in the
        /// property they set.
        /// </summary>
        private void SelectWHAudio()
        {
            try
            {
                var result = SelectAudio();
                // An empty result means the dialog was cancelled, so the slot keeps its old file
                // name.
                WHAudio = !string.IsNullOrWhiteSpace(result) ? result : WHAudio;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SelectKCBAudio()
        {
            try
            {
                var result = SelectAudio();
                KCBAudio = !string.IsNullOrWhiteSpace(result) ? result : KCBAudio;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SelectXXKCBAudio()
        {
            try
            {
                var result = SelectAudio();
                XXKCBAudio = !string.IsNullOrWhiteSpace(result) ? result : XXKCBAudio;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SelectCGEndAudio()
        {
            try
            {
                var result = SelectAudio();
                CGEndAudio = !string.IsNullOrWhiteSpace(result) ? result : CGEndAudio;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SelectSBEndAudio()
        {
            try
            {
                var result = SelectAudio();
                SBEndAudio = !string.IsNullOrWhiteSpace(result) ? result : SBEndAudio;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion

        #region 属性
        /// <summary>
        /// Switches and file names bound by the view. Each setter raises PropertyChanged with the
        /// property's literal name, so a rename must update that string as well.
        /// </summary>
        public bool WHEnable
        {
            get { return whEnable; }
            set
            {
                whEnable = value;
                RaisePropertyChanged("WHEnable");
            }
        }
        private bool whEnable = false;
        public bool XXKCBEnable
        {
            get { return xxkcbEnable; }
            set
            {
                xxkcbEnable = value;
                RaisePropertyChanged("XXKCBEnable");
            }
        }
        private bool xxkcbEnable = false;
        /// <summary>
        /// Kept opposite to CGEndEnable. The field is set before the cross-check, so the nested
        /// setter sees the new value and stops. For example, TransferEnable = true while
        /// CGEndEnable is true sets CGEndEnable to false, and that setter finds transferEnable
        /// (true) unequal to false and does nothing more.
        /// </summary>
        public bool TransferEnable
        {
            get { return transferEnable; }
            set
            {
                transferEnable = value;
                // The check also runs when both are false: setting TransferEnable to false turns
                // CGEndEnable on. After any set, the two flags hold opposite values.
                if (cgEndEnable == value)
                {
                    CGEndEnable = !value;
                }
                RaisePropertyChanged("TransferEnable");
            }
        }
        private bool transferEnable = false;
        /// <summary>
        /// Mirror of TransferEnable; setting either flag updates the other.
        /// </summary>
        public bool CGEndEnable
        {
            get { return cgEndEnable; }
            set
            {
                cgEndEnable = value;
                if (transferEnable == value)
                {
                    TransferEnable = !value;
                }
                RaisePropertyChanged("CGEndEnable");
            }
        }
        private bool cgEndEnable = false;
        /// <summary>
        /// The five audio names hold the original file name with its extension. Each setter hides
        /// or shows a matching element through its Vis property, collapsed when the name is blank.
        /// </summary>
        public string WHAudio
        {
            get { return whAudio; }
            set
            {
                whAudio = value;
                WHVis = string.IsNullOrWhiteSpace(whAudio) ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("WHAudio");
            }
        }
        private string whAudio;
        public string KCBAudio
        {
            get { return kcbAudio; }
            set
            {
                kcbAudio = value;
                KCBVis = string.IsNullOrWhiteSpace(kcbAudio) ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("KCBAudio");
            }
        }
        private string kcbAudio;
        public string XXKCBAudio
        {
            get { return xxkcbAudio; }
            set
            {
                xxkcbAudio = value;
                XXKCBVis = string.IsNullOrWhiteSpace(xxkcbAudio) ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("XXKCBAudio");
            }
        }
        private string xxkcbAudio;
        public string CGEndAudio
        {
            get { return cgEndAudio; }
            set
            {
                cgEndAudio = value;
                CGEndVis = string.IsNullOrWhiteSpace(cgEndAudio) ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("CGEndAudio");
            }
        }
        private string cgEndAudio;
        public string SBEndAudio
        {
            get { return sbEndAudio; }
            set
            {
                sbEndAudio = value;
                SBEndVis = string.IsNullOrWhiteSpace(sbEndAudio) ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged("SBEndAudio");
            }
        }
        private string sbEndAudio;

        /// <summary>
        /// Visibility flags driven only by the audio setters. Each starts Collapsed, because no
        /// audio is chosen until Init or a selection sets one.
        /// </summary>
        public Visibility WHVis
        {
            get { return whVis; }
            set
            {
                whVis = value;
                RaisePropertyChanged("WHVis");
            }
        }
        private Visibility whVis = Visibility.Collapsed;
        public Visibility KCBVis
        {
            get { return kcbVis; }
            set
            {
                kcbVis = value;
                RaisePropertyChanged("KCBVis");
            }
        }
        private Visibility kcbVis = Visibility.Collapsed;
        public Visibility XXKCBVis
        {
            get { return xxKCBVis; }
            set
            {
                xxKCBVis = value;
                RaisePropertyChanged("XXKCBVis");
            }
        }
        private Visibility xxKCBVis = Visibility.Collapsed;
        public Visibility CGEndVis
        {
            get { return cgEndVis; }
            set
            {
                cgEndVis = value;
                RaisePropertyChanged("CGEndVis");
            }
        }
        private Visibility cgEndVis = Visibility.Collapsed;
        public Visibility SBEndVis
        {
            get { return sbEndVis; }
            set
            {
                sbEndVis = value;
                RaisePropertyChanged("SBEndVis");
            }
        }
        private Visibility sbEndVis = Visibility.Collapsed;

        #endregion

        #region 关键词
        /// <summary>
        /// Keyword lists for the positive and negative branches, with no public property. They are
        /// changed only through the word editor, Init or Import, and are read by Save and Export.
        /// </summary>
        private string trueWord;
        private string falseWord;
        #endregion
    }
}
