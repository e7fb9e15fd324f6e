/*
 * A WPF view model for the speech-recognition settings page: it loads stored values into bindable
 * properties, checks them, and saves them back through Config. OnNavigatedTo calls Init, which
 * fills every property from Config.GetAiSetState() and keeps that object in aiSetState; Save later
 * writes the edited values into that same object, so Init must run before Save. Long work runs on
 * a background task. That work covers the version switch, importing an .hsb package and checking
 * the account online. It sets Global.IsBusy while it runs and sends every dialog back to the UI
 * thread through Application.Current.Dispatcher. The SaveCheck step tests the account against one
 * of three speech services, chosen by the account's AIType.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ionic.Zip;
using Newtonsoft.Json;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WebSocketSharp;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class AISetViewModel : ViewModelBase, INavigate
    {
        #region 属性
        /// <summary>
        /// Set only inside Init. While it is true, the version setters store the value without
        /// extracting DLLs or updating the database, so loading a stored version does not start a
        /// switch.
        /// </summary>
        private bool isAutoSetAIVersion = false;
        /// <summary>
        /// Filled by Init from Config.GetAiSetState(). Save copies the bound properties into this
        /// object before calling Config.UpdateAISetState, so it is null until the page has been
        /// navigated to.
        /// </summary>
        public AISetState aiSetState;
        private string actionPassword;
        /// <summary>
        /// Sent to CommonExcute.HsbCheck when a package is imported, and stored by Save.
        /// </summary>
        public string ActionPassword
        {
            get { return actionPassword; }
            set { actionPassword = value; RaisePropertyChanged("ActionPassword"); }
        }
        private string silence;
        /// <summary>
        /// Kept as a string because the text is bound as typed. When recognition is enabled,
        /// SaveCheck rejects it unless CommonExcute.StringIsNumber accepts it.
        /// </summary>
        public string Silence
        {
            get { return silence; }
            set { silence = value; RaisePropertyChanged("Silence"); }
        }
        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }
        private string password;
        public string Password
        {
            get { return password; }
            set { password = value; RaisePropertyChanged("Password"); }
        }
        private bool recognCallFront;
        public bool RecognCallFront
        {
            get { return recognCallFront; }
            set { recognCallFront = value; RaisePropertyChanged("RecognCallFront"); }
        }
        private string systemTime;
        public string SystemTime
        {
            get { return systemTime; }
            set { systemTime = value; RaisePropertyChanged("SystemTime"); }
        }
        private bool recognCallLast;
        public bool RecognCallLast
        {
            get { return recognCallLast; }
            set { recognCallLast = value; RaisePropertyChanged("RecognCallLast"); }
        }
        /// <summary>
        /// Each command is wired to a private method in the constructor; none has a CanExecute
        /// condition.
        /// </summary>
        public ICommand CommandSave { get; set; }
        public ICommand CommandSpeechRecognActionSet { get; set; }
        public ICommand HangupParaSetCommand { get; set; }
        public ICommand CommandRecognSignSet { get; set; }
        public ICommand CommandHsbSelect { get; set; }
        public ICommand CommandOpenUnRecordLog { get; set; }
        public ICommand CommandEasyAISet { get; set; }
        private bool speechRecognEnable;
        /// <summary>
        /// 开启话术识别
        /// </summary>
        /// <returns></returns>
        public bool SpeechRecognEnable
        {
            get { return speechRecognEnable; }
            set { speechRecognEnable = value; RaisePropertyChanged("SpeechRecognEnable"); }
        }
        private bool hsbEnable;
        public bool HsbEnable
        {
            get { return hsbEnable; }
            set { hsbEnable = value; RaisePropertyChanged("HsbEnable"); }
        }
        private string hsbName;
        public string HsbName
        {
            get { return hsbName; }
            set { hsbName = value; RaisePropertyChanged("HsbName"); }
        }
        private bool diyEnable;
        /// <summary>
        /// Init sets this to the opposite of HsbEnable; Save does not store it.
        /// </summary>
        public bool DIYEnable
        {
            get { return diyEnable; }
            set { diyEnable = value; RaisePropertyChanged("DIYEnable"); }
        }
        private bool fastReturn;
        public bool FastReturn
        {
            get { return fastReturn; }
            set { fastReturn = value; RaisePropertyChanged("FastReturn"); }
        }
        private bool aiVersion12_0;
        /// <summary>
        /// Setting this to true by the user starts a switch to version 12.0 instead of just storing
        /// the flag. Setting it to false, or any set made while Init is loading, only stores the
        /// value and raises the change.
        /// </summary>
        public bool AIVersion12_0
        {
            get { return aiVersion12_0; }
            set
            {
                #region AI版本切换
                // Both conditions must hold for the switch to run. A value of true from Init is
                // passed through to the else branch because isAutoSetAIVersion is set.
                if (value == true && !isAutoSetAIVersion)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiqiehuan");
                            // Unpacks the version's DLL archive into the working directory. If
                            // that fails, the database and the in-memory state are left unchanged.
                            if (CommonExcute.ExtractZIP("AIDLL12.0.zip", Environment.CurrentDirectory))
                            {
                                // The update must report at least one changed row. A table with no
                                // aiset row returns 0 and shows the failure message, even though
                                // the files were already extracted.
                                if (SQLiteCommon.ExecuteSql("update aiset set aiversion = '12.0'") > 0)
                                {
                                    Config.GetAiSetState().AIVersion = "12.0";
                                    // The backing field and the change notification are written
                                    // only after extraction and the database update both succeed,
                                    // and this happens on the background thread.
                                    aiVersion12_0 = value;
                                    RaisePropertyChanged("AIVersion12_0");
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiehuanshibaiqingchongqiruanjianhouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }));
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiehuanshibaiqingchongqiruanjianhouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            // Runs on success, on failure and after a logged exception, so the
                            // busy indicator never stays on.
                            Global.IsBusy = false;
                        }
                    });
                }
                else
                {
                    // Unchecking, or loading during Init, touches no files and no database; Save
                    // works the version out again from both flags.
                    aiVersion12_0 = value;
                    RaisePropertyChanged("AIVersion12_0");
                }
                #endregion            
            }
        }
        private bool aiVersion14_0;
        /// <summary>
        /// Works like AIVersion12_0, but with the 14.0 archive and the 14.0 database value.
        /// </summary>
        public bool AIVersion14_0
        {
            get { return aiVersion14_0; }
            set
            {
                #region AI版本切换
                if (value == true && !isAutoSetAIVersion)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiqiehuan");
                            if (CommonExcute.ExtractZIP("AIDLL14.0.zip", Environment.CurrentDirectory))
                            {
                                if (SQLiteCommon.ExecuteSql("update aiset set aiversion = '14.0'") > 0)
                                {
                                    Config.GetAiSetState().AIVersion = "14.0";
                                    aiVersion14_0 = value;
                                    RaisePropertyChanged("AIVersion14_0");
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiehuanshibaiqingchongqiruanjianhouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }));
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiehuanshibaiqingchongqiruanjianhouzaishi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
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
                    aiVersion14_0 = value;
                    RaisePropertyChanged("AIVersion14_0");
                }
                #endregion
            }
        }
        private int actionWaitTime;
        /// <summary>
        /// Stored as a string in aiSetState.ActionWaitTime. Init and HsbSelect turn it back into a
        /// number with Convert.ToInt32.
        /// </summary>
        public int ActionWaitTime
        {
            get { return actionWaitTime; }
            set
            {
                actionWaitTime = value;
                RaisePropertyChanged("ActionWaitTime");
            }
        }
        #endregion

        /// <summary>
        /// Only the commands are created here; no settings are loaded until OnNavigatedTo calls
        /// Init.
        /// </summary>
        public AISetViewModel()
        {
            CommandSave = new RelayCommand(Save);
            HangupParaSetCommand = new RelayCommand(HangupParaSet);
            CommandSpeechRecognActionSet = new RelayCommand(SpeechRecognActionSet);
            CommandRecognSignSet = new RelayCommand(RecognSignSet);
            CommandHsbSelect = new RelayCommand(HsbSelect);
            CommandOpenUnRecordLog = new RelayCommand(OpenUnRecordLog);
            CommandEasyAISet = new RelayCommand(EasyAISet);
        }

        /// <summary>
        /// Opens the window as a modal dialog owned by the main window, so this runs on the UI
        /// thread and blocks until the dialog closes. Any exception is logged and nothing else is
        /// done.
        /// </summary>
        private void EasyAISet()
        {
            try
            {
                new EasyAISetView() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Modal query window with the same ownership and error logging as EasyAISet.
        /// </summary>
        private void OpenUnRecordLog()
        {
            try
            {
                new AIUnRecordQuery() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Imports a script package. The user picks an .hsb file on the UI thread; then a
        /// background task unpacks it into a new Hsb folder, validates it and copies its audio into
        /// SpeechRecognAction. The import does not persist anything by itself: the new HsbName and
        /// ActionWaitTime only reach storage when Save is run.
        /// </summary>
        private void HsbSelect()
        {
            try
            {
                var ofd = new Microsoft.Win32.OpenFileDialog();
                ofd.Filter = $"{CommonExcute.GetStringByName("huashubao")}|*.hsb";
                ofd.Title = CommonExcute.GetStringByName("xuanzewenjian");
                // ShowDialog returns a nullable bool, and only an explicit true (the user
                // confirmed a file) starts the import.
                if (ofd.ShowDialog() == true)
                {
                    // The dialog instance is captured by the task so that FileName and
                    // SafeFileName can be read off the UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaoru");
                            // The whole previous Hsb folder is removed first, so files from an
                            // earlier package can never mix with the new one.
                            if (Directory.Exists("Hsb"))
                            {
                                Directory.Delete("Hsb", true);
                            }
                            var fileName = ofd.FileName;
                            // The name is shown before the package is validated. Every failure
                            // path calls DeleteHsb, which clears it again.
                            HsbName = ofd.SafeFileName;
                            Directory.CreateDirectory("Hsb");
                            using (var zip = ZipFile.Read(fileName))
                            {
                                // Archive entries are encrypted, and this password must be set
                                // before ExtractAll can read them.
                                zip.Password = "HSB_PACKAGE_PASSWORD";
                                // All entry paths are checked before anything is written. A bad
                                // entry throws here and reaches the catch below, so nothing is
                                // extracted.
                                EnsureEntriesInsideFolder(zip, "Hsb");
                                zip.ExtractAll("Hsb");
                            }
                            // A package is treated as valid only if it contains this database at
                            // its root. Without it the folder is removed and an error is shown.
                            if (File.Exists(@"Hsb\AISetGenerate.db"))
                            {
                                string actionWaitTimeStr = string.Empty;
                                // HsbCheck decides whether the package is accepted and can hand
                                // back a wait time through the ref argument. An empty result
                                // leaves ActionWaitTime unchanged.
                                if (CommonExcute.HsbCheck(ref actionWaitTimeStr, ActionPassword))
                                {
                                    var directoryInfo = new DirectoryInfo(@"Hsb\Audio");
                                    // Copies the package's Audio files into SpeechRecognAction,
                                    // overwriting same-named files. If the package has no Audio
                                    // folder, GetFiles throws and the catch below removes the
                                    // import.
                                    foreach (var file in directoryInfo.GetFiles())
                                    {
                                        File.Copy(file.FullName, $"SpeechRecognAction\\{file.Name}", true);
                                    }
                                    // Deletes SpeechRecognAction1 through SpeechRecognAction10 (i
                                    // runs from 1 to 10). Folders that do not exist are skipped.
                                    for (int i = 1; i < 11; i++)
                                    {
                                        if (Directory.Exists("SpeechRecognAction" + i.ToString()))
                                        {
                                            Directory.Delete("SpeechRecognAction" + i.ToString(), true);
                                        }
                                    }
                                    // This task runs off the UI thread, so the message box is
                                    // shown synchronously through the dispatcher.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                    }));
                                    // Example: a returned "30" sets ActionWaitTime to 30. A
                                    // non-numeric value throws in Convert.ToInt32, after the
                                    // success message, and the catch then deletes the imported
                                    // folder.
                                    if (!string.IsNullOrWhiteSpace(actionWaitTimeStr))
                                    {
                                        ActionWaitTime = Convert.ToInt32(actionWaitTimeStr);
                                    }
                                }
                                else
                                {
                                    // A failed HsbCheck removes the extracted files and clears
                                    // HsbName; this branch shows no message of its own.
                                    DeleteHsb();
                                }
                            }
                            else
                            {
                                CommonExcute.WriteLog("话术导入 AISetGenerate.db 不存在");
                                DeleteHsb();
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huashubao") + CommonExcute.GetStringByName("cuowu"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Every exception in the import is logged, the partly extracted folder
                            // is removed, and the exception text is shown to the user.
                            CommonExcute.WriteException(ex);
                            DeleteHsb();
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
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
                // Only covers errors while building or showing the file dialog. Errors inside the
                // task are handled by the task's own catch.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Throws InvalidDataException if any entry would land outside the folder once extracted.
        /// Example: with folder "Hsb" under C:\app, baseDir is "C:\app\Hsb\". The entry
        /// "Audio/a.wav" resolves to C:\app\Hsb\Audio\a.wav and passes. The entry "../x.dll"
        /// resolves to C:\app\x.dll and throws.
        /// </summary>
        private static void EnsureEntriesInsideFolder(ZipFile zip, string folder)
        {
            // Trailing separators are trimmed and exactly one is added back. Then
            // "C:\app\Hsb2\..." cannot pass the prefix test for "C:\app\Hsb\".
            var baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var entry in zip.Entries)
            {
                var target = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                // Paths are compared without regard to case. The second test also accepts an entry
                // that resolves to the folder itself, whose full path lacks the trailing
                // separator.
                if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(target + Path.DirectorySeparatorChar, baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException($"Invalid entry path: {entry.FileName}");
                }
            }
        }

        /// <summary>
        /// Removes the extracted package and clears HsbName. Errors are only logged, so the
        /// callers' own error handling carries on.
        /// </summary>
        private void DeleteHsb()
        {
            try
            {
                if (Directory.Exists("Hsb"))
                {
                    Directory.Delete("Hsb", true);
                }
                HsbName = string.Empty;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Modal dialog, handled like EasyAISet.
        /// </summary>
        private void RecognSignSet()
        {
            try
            {
                new RecognSignSet() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Modal dialog, handled like EasyAISet.
        /// </summary>
        private void HangupParaSet()
        {
            try
            {
                new HangupParaSet() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {

                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Modal dialog, handled like EasyAISet.
        /// </summary>
        private void SpeechRecognActionSet()
        {
            try
            {
                new SpeechRecognActionSet() { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            catch (Exception ex)
            {

                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Validates and then persists the settings on a background task, so the online account
        /// checks in SaveCheck do not freeze the UI. Validation failures show their own message
        /// inside SaveCheck, and Save then just clears the busy flag.
        /// </summary>
        private void Save()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiancha");
                    // SaveCheck blocks this task for as long as its network retries last. It
                    // returns true at once when recognition is disabled.
                    if (SaveCheck())
                    {
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaibaocun");
                        // These assignments need aiSetState to have been loaded by Init. If it has
                        // not, they throw, and the exception is only logged.
                        aiSetState.UserName = UserName;
                        aiSetState.Password = Password;
                        aiSetState.Silence = Silence;
                        aiSetState.AIEnable = SpeechRecognEnable;
                        aiSetState.RecognCallFront = RecognCallFront;
                        aiSetState.RecognCallLast = RecognCallLast;
                        aiSetState.ActionPassword = ActionPassword;
                        aiSetState.HsbEnable = HsbEnable;
                        aiSetState.HsbName = HsbName;
                        aiSetState.FastReturn = FastReturn;
                        // If both flags are set, 12.0 wins; if neither is set, an empty version is
                        // stored.
                        aiSetState.AIVersion = AIVersion12_0 ? "12.0" : AIVersion14_0 ? "14.0" : "";
                        aiSetState.ActionWaitTime = ActionWaitTime.ToString();
                        // The recognition lists are rebuilt only after the store reports success,
                        // so a failed save leaves the running lists as they were.
                        if (Config.UpdateAISetState(aiSetState))
                        {                            
                            // This branch reads Global.AISetStateInfo, not aiSetState. With the
                            // package enabled and named, the package lists become the current
                            // lists; otherwise the default list is reloaded and made current.
                            if (Global.AISetStateInfo.HsbEnable == true && !string.IsNullOrWhiteSpace(Global.AISetStateInfo.HsbName))
                            {
                                // New empty lists are assigned before the Init calls, which
                                // presumably fill them; the Curr references are then pointed at
                                // the new instances.
                                Global.HsbSpeechRegcognActionList = new List<SpeechRegcognAction>();
                                Global.InitHsbSpeechRecognList();
                                Global.CurrSpeechRegcognActionList = Global.HsbSpeechRegcognActionList;
                                Global.HsbActionMaxCountList = new List<ActionMaxCountModel>();
                                Global.InitHsbActionMaxCount();
                                Global.CurrActionMaxCountList = Global.HsbActionMaxCountList;
                            }
                            else
                            {
                                Global.InitSpeechRecognList();
                                Global.CurrSpeechRegcognActionList = Global.SpeechRegcognActionList;
                            }
                            // Called after the current lists have been replaced, on both branches.
                            Global.UpdateAIInfoModel();
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                        }
                    }
                    // The flag is cleared here and in the catch; there is no finally block.
                    Global.IsBusy = false;
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 保存验证
        /// </summary>
        /// <returns></returns>
        private bool SaveCheck()
        {
            try
            {
                // All checks below apply only when recognition is enabled; otherwise validation
                // passes straight to the final return true. Each failed check shows its warning
                // through the dispatcher and returns false, so the first failing check stops the
                // rest.
                if (SpeechRecognEnable)
                {
                    if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi33"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // Silence is checked only after the user name and password are non-blank.
                    if (!CommonExcute.StringIsNumber(Silence))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("systemset10"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // Looks up the account record by the typed user name. A null result and an ID
                    // of 0 lead to different warnings.
                    var aliAccountModel = CommonExcute.GetALiYunAccountByUserName(UserName);
                    if (aliAccountModel == null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi34"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    if (aliAccountModel.ID == 0)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi37"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // An account fails if it is disabled or if it has a non-blank end time earlier
                    // than now. An end time that cannot be parsed throws, and the outer catch
                    // returns false.
                    if (aliAccountModel.IsEnable == false || (!string.IsNullOrWhiteSpace(aliAccountModel.EndDateTime) && Convert.ToDateTime(aliAccountModel.EndDateTime) < DateTime.Now))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi36"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // The stored value is compared with CommonExcute.MD5Encry of the typed
                    // password, using the arguments shown. Plain text never matches.
                    if (aliAccountModel.Password != CommonExcute.MD5Encry(Password, "x", "Unicode"))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi35"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // Runs only when binding is switched on. BindingPCCode is split on commas, and
                    // it passes if any piece equals Global.PCCode or the deviceName of any
                    // Global.DeviceList entry. Example: "A,B" with PCCode "B" passes; "A,C" with
                    // no device named A or C fails.
                    if (aliAccountModel.IsBindingPCCodeEnable &&
                        !aliAccountModel.BindingPCCode.Split(',').ToList().Any(t => t == Global.PCCode || Global.DeviceList.Any(p => p.deviceName == t)))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi71"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                        }));
                        return false;
                    }
                    // AIType "0": a token is fetched with the account's access key pair, then a
                    // WebSocket session is opened to check the token and AppKey. Success returns
                    // from here, so later AIType blocks are not reached.
                    if (aliAccountModel.AIType == "0")
                    {
                        string token = string.Empty;
                        string resultMsg = string.Empty;
                        CommonExcute.WriteLog($"Send GetALYToken({aliAccountModel.AccessKeyID}) Start");
                        token = CommonExcute.GetALYToken(aliAccountModel.AccessKeyID, aliAccountModel.AccessKeySecret, ref resultMsg);
                        CommonExcute.WriteLog($"Return GetALYToken resultMsg = {resultMsg}");
                        if (string.IsNullOrWhiteSpace(token))
                        {
                            // When the first token request fails, the local clock is set from
                            // network time before retrying, but only if the fetched time is later
                            // than the fixed threshold. A failed fetch can then never reset the
                            // clock.
                            var systemDate = CommonExcute.GetNetDatetime();
                            if (systemDate > new DateTime(2000, 1, 1))
                            {
                                CommonExcute.SetLocalDateTime(systemDate);
                            }
                            // Up to three more token requests, 500 ms apart, stopping at the first
                            // non-blank token.
                            for (int i = 0; i < 3; i++)
                            {
                                CommonExcute.WriteLog($"Send GetALYToken({aliAccountModel.AccessKeyID}) Start");
                                token = CommonExcute.GetALYToken(aliAccountModel.AccessKeyID, aliAccountModel.AccessKeySecret, ref resultMsg);
                                CommonExcute.WriteLog($"Return GetALYToken resultMsg = {resultMsg}");
                                if (!string.IsNullOrWhiteSpace(token))
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(500);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            bool alyConnected = false;
                            bool alyReturn = false;
                            // Up to three connection attempts. Each one connects to
                            // Config.ALYAsrWsUrl with the token in the query string, sends the
                            // start JSON and waits up to five seconds for a reply.
                            for (int i = 0; i < 3; i++)
                            {
                                var url = Config.ALYAsrWsUrl + $"?token={token}";
                                var startJson = CommonExcute.GetALYStartJson(aliAccountModel.AppKey, token);
                                var ws = new WebSocket(url);
                                // Any message marks that a reply came; only a parsed header with
                                // status 20000000 counts as a successful start.
                                ws.OnMessage += (s, e) =>
                                {
                                    CommonExcute.WriteLog(e.Data);
                                    alyReturn = true;
                                    var aLYResultModel = CommonExcute.StringToObject<ALYResultModel>(e.Data);
                                    if (aLYResultModel != null && aLYResultModel.header != null)
                                    {
                                        if (aLYResultModel.header.status == 20000000)
                                        {
                                            alyConnected = true;
                                        }
                                    }
                                };
                                ws.Connect();
                                ws.Send(startJson);
                                // Checks once a second for up to five seconds, closing the socket
                                // as soon as any message has arrived.
                                for (int j = 0; j < 5; j++)
                                {
                                    if (alyReturn)
                                    {
                                        ws.Close();
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                }
                                if (alyConnected)
                                {
                                    ws.Close();
                                    break;
                                }
                                ws.Close();
                                System.Threading.Thread.Sleep(1000);
                            }
                            // Reached after three attempts with no accepted status. A valid token
                            // that still fails here gives a different warning from the
                            // missing-token case below.
                            if (!alyConnected)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("systemset8"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                                }));
                                return false;
                            }
                            return true;
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi31"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                            }));
                            return false;
                        }
                    }
                    // AIType "1": up to ten attempts to open the real-time recognition socket with
                    // a signed URL. It succeeds on the first message with code "0".
                    if (aliAccountModel.AIType == "1")
                    {
                        bool xfConnected = false;
                        bool xfStartCheck = true;
                        bool xfCheckReturn = false;
                        string xfCheckCode = string.Empty;
                        for (int i = 0; i < 10; i++)
                        {
                            xfCheckReturn = false;
                            // ts2 is the whole number of UTC seconds since the Unix epoch, as
                            // decimal text. Example: 1000.4 seconds gives "1000".
                            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            string ts2 = Convert.ToInt64(ts.TotalSeconds).ToString();
                            // signa is HMACSHA1Encry, keyed with XFApiKey, of the MD5Encry of
                            // XFAppID followed by ts2. A fresh timestamp and signature are built
                            // on each attempt.
                            string baseString = CommonExcute.HMACSHA1Encry(
                                CommonExcute.MD5Encry(aliAccountModel.XFAppID + ts2, "x2", "utf8"), aliAccountModel.XFApiKey);
                            var url = $"ws://rtasr.xfyun.cn/v1/ws?appid={aliAccountModel.XFAppID}&ts={ts2}&signa={baseString}";
                            var ws = new WebSocket(url);
                            // xfStartCheck is never set to false, so each parsed message sets
                            // xfConnected to whether its code is "0" and marks a reply. Non-"0"
                            // codes are also kept in xfCheckCode for the loop condition below.
                            ws.OnMessage += (s, e) =>
                            {
                                try
                                {
                                    if (!String.IsNullOrWhiteSpace(e.Data))
                                    {
                                        CommonExcute.WriteLog(e.Data);
                                        var xfResultModel = JsonConvert.DeserializeObject<XFResultModel>(e.Data);
                                        if (xfResultModel != null)
                                        {
                                            if (xfResultModel.code != "0")
                                            {
                                                xfCheckCode = xfResultModel.code;
                                                CommonExcute.WriteLog($"讯飞ResultModel Code != 0 model:[{e.Data}]");
                                            }
                                            if (xfStartCheck)
                                            {
                                                if (xfResultModel.code == "0")
                                                {
                                                    xfConnected = true;
                                                }
                                                else
                                                {
                                                    xfConnected = false;
                                                }
                                                xfCheckReturn = true;
                                            }
                                        }
                                        else
                                        {
                                            CommonExcute.WriteLog($"讯飞ResultModel转换失败 model:[{e.Data}]");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CommonExcute.WriteException(ex);
                                }
                            };
                            ws.Connect();
                            // If the connection does not open, the loop skips the wait and goes on
                            // to the retry delay.
                            if (ws.ReadyState == WebSocketState.Open)
                            {
                                // Waits up to ten seconds, polling once a second, for the first
                                // reply. The socket is then closed, and any error while closing is
                                // ignored.
                                for (int j = 0; j < 10; j++)
                                {
                                    if (xfCheckReturn)
                                    {
                                        try
                                        {
                                            if (xfConnected)
                                            {
                                                ws.Send("\"end\":true");
                                                ws.Close();
                                            }
                                            else
                                            {
                                                ws.Close();
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            // Retrying stops on success, or as soon as code "10105" has been seen;
                            // in that case xfConnected is false and the warning below is shown.
                            if (xfConnected || xfCheckCode == "10105")
                            {
                                break;
                            }
                            // Three-second pause between attempts, so ten failed attempts can take
                            // over two minutes including the reply waits.
                            System.Threading.Thread.Sleep(3000);
                        }
                        if (!xfConnected)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("xunfeiappidhuoapikeybuzhengque"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                            }));
                            return false;
                        }
                        return true;
                    }
                    // AIType "3": up to ten attempts to open a signed recognition socket. It
                    // succeeds when the first parsed message carries code "0". Any other AIType
                    // passes straight to the final return true.
                    if (aliAccountModel.AIType == "3")
                    {
                        bool txCodeOk = false;
                        for (int i = 0; i < 10; i++)
                        {
                            string api = $"wss://asr.cloud.tencent.com/asr/v2/{aliAccountModel.TXAppID}?";
                            string apiSign = $"asr.cloud.tencent.com/asr/v2/{aliAccountModel.TXAppID}?";
                            // The query parameters are signed. They must be sorted and joined the
                            // same way for the URL and for the signature string, or the signature
                            // will not match.
                            Dictionary<string, string> dicParam = new Dictionary<string, string>();
                            // timestamp is the current UTC time in whole seconds since the Unix
                            // epoch, and expired is ten days later.
                            int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                            int expires = (int)DateTime.UtcNow.AddDays(10).Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                            dicParam.Add("secretid", aliAccountModel.TXSecretID);
                            dicParam.Add("engine_model_type", "8k_zh");
                            dicParam.Add("nonce", new Random().Next(0, 10000).ToString());
                            dicParam.Add("voice_id", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                            dicParam.Add("expired", expires.ToString());
                            dicParam.Add("timestamp", timestamp.ToString());
                            dicParam.Add("voice_format", "1");
                            dicParam.Add("needvad", "1");
                            // Sorting by key gives engine_model_type, expired, needvad, nonce,
                            // secretid, timestamp, voice_format, voice_id. They are joined as
                            // key=value pairs separated by "&".
                            var signOrderList = dicParam.OrderBy(t => t.Key);
                            List<string> parameters = new List<string>();
                            foreach (var item in signOrderList)
                            {
                                var stringDic = $"{item.Key}={item.Value}";
                                parameters.Add(stringDic);
                            }
                            string parametersStr = string.Join("&", parameters);
                            // The signed text is the host and path, with no scheme, followed by
                            // the sorted query. It is keyed with TXSecretKey, and the result is
                            // added as the final signature parameter.
                            string baseString = CommonExcute.HMACSHA1Encry($"{apiSign}{parametersStr}", aliAccountModel.TXSecretKey);
                            api = $"{api}{parametersStr}&signature={baseString}";
                            var ws = new WebSocket(api);
                            string returnCode = string.Empty;
                            // Only the first message that parses sets returnCode. Later messages
                            // cannot replace a code that is already recorded.
                            ws.OnMessage += (s, e) => 
                            {
                                CommonExcute.WriteLog(e.Data);
                                var model = CommonExcute.StringToObject<TxResult>(e.Data);
                                if (model != null && string.IsNullOrWhiteSpace(returnCode))
                                {
                                    returnCode = model.code;
                                }
                            };
                            ws.Connect();
                            if (ws.ReadyState == WebSocketState.Open)
                            {
                                // Waits up to three seconds, once a second, for that first code.
                                for (int j = 0; j < 3; j++)
                                {
                                    if (!string.IsNullOrWhiteSpace(returnCode))
                                    {
                                        break;
                                    }                                                
                                    System.Threading.Thread.Sleep(1000);
                                }
                                // On code "0" an end message is sent and the retry loop ends. Any
                                // other code, or no reply, leads to a one-second pause and a new
                                // signed attempt.
                                if (returnCode == "0")
                                {
                                    ws.Send("{\"type\":\"end\"}");
                                    txCodeOk = true;
                                    break;
                                }
                            }                                        
                            System.Threading.Thread.Sleep(1000);
                        }

                        if (!txCodeOk)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("tengxunyuyinshibiekaiqishibai"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning);
                            }));
                            return false;
                        }
                    }
                }
                // Reached when recognition is disabled, or when the account passed its checks and
                // its AIType is not "0", "1" or "3", or when the AIType "3" check succeeded.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during validation, such as a failed date conversion or socket
                // error, is logged and blocks the save.
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies the stored settings into the bound properties each time the page is opened. Edits
        /// that were not saved are overwritten.
        /// </summary>
        private void Init()
        {
            try
            {
                aiSetState = Config.GetAiSetState();
                // The comparison with true means the property becomes true only when the stored
                // flag equals true; any other value gives false.
                SpeechRecognEnable = aiSetState.AIEnable == true ? true : false;
                Silence = aiSetState.Silence;
                RecognCallFront = aiSetState.RecognCallFront == true ? true : false;
                RecognCallLast = aiSetState.RecognCallLast == true ? true : false;
                UserName = aiSetState.UserName;
                Password = aiSetState.Password;
                ActionPassword = aiSetState.ActionPassword;
                HsbEnable = aiSetState.HsbEnable == true ? true : false;
                HsbName = aiSetState.HsbName;
                DIYEnable = !HsbEnable;
                FastReturn = aiSetState.FastReturn == true ? true : false;
                // Guards the version setters so that showing the stored version does not extract
                // DLLs or write to the database again. The flag is cleared right after.
                isAutoSetAIVersion = true;
                // A version other than "12.0" or "14.0" sets neither flag, and both radio
                // properties keep their previous values.
                if (aiSetState.AIVersion == "12.0")
                {
                    AIVersion12_0 = true;
                }
                else if (aiSetState.AIVersion == "14.0")
                {
                    AIVersion14_0 = true;
                }
                isAutoSetAIVersion = false;
                // A blank stored wait time becomes 0. A non-numeric one throws, and the exception
                // is logged as the last step of Init.
                if (!string.IsNullOrWhiteSpace(aiSetState.ActionWaitTime))
                {
                    ActionWaitTime = Convert.ToInt32(aiSetState.ActionWaitTime);
                }
                else
                {
                    ActionWaitTime = 0;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        /// <summary>
        /// Always returns true, and nothing is saved when leaving the page.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// Reloads everything from Config on each navigation, which also sets aiSetState for Save.
        /// </summary>
        public void OnNavigatedTo()
        {
            Init();
        }
    }
}
