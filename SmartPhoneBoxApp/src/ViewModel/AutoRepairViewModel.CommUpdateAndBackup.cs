/*
 * Runs the maintenance actions behind the automatic-repair screen. It flashes firmware over the
 * ISPSDK USB link, switches per-channel power through SmartPhoneBoxSDK, and backs up or restores
 * the database and audio folders as one zip archive. It also turns the WebSocket setting on, and
 * changes the modem network mode with AT commands. The long operations run on
 * Task.Factory.StartNew tasks: each sets Global.IsBusy and Global.BusyIndicateMsg for the busy
 * overlay, clears IsBusy in a finally block, and shows its dialogs through
 * Application.Current.Dispatcher.Invoke. Backup writes the archive layout that restore reads back,
 * and both restore and WebSocket repair end by starting a new copy of the executable and exiting.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public partial class AutoRepairViewModel : GalaSoft.MvvmLight.ViewModelBase, INavigate
    {
        /// <summary>
        /// Flashes the file named by selectFileName into the device in the background. It opens the
        /// USB link, sends the whole file in chunks, and on a 0xFE reply reconnects and resends
        /// from byte zero. It shows a success or failure dialog at the end, and on failure it also
        /// sends a problem report.
        /// </summary>
        private void CommUpdate()
        {
            try
            {
                // With no file selected the method does nothing and shows no message.
                if (string.IsNullOrWhiteSpace(selectFileName) == false)
                {
                    // The outer try only covers starting the task; every error during the update
                    // is caught and logged by the try inside the task.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishengji")}";
                            ISPSDK.SetInterface();

                            //关闭USB升级连接
                            ISPSDK.ClosePort();
                            //打开USB升级连接
                            bool blResult = false;
                            //增加升级前尝试打开连接功能
                            bool blFrist = true;
                            // Tries up to 60 times, one second apart, so it waits about a minute
                            // for the link to come up. It stops at the first pass where
                            // CheckUSBLink reports a link, after calling SyncPackno once.
                            for (int waite = 0; waite < 60; waite++)
                            {
                                // Logs only on passes 5, 10, 15 and so on, to keep the log short
                                // while waiting.
                                if (waite > 0 && waite % 5 == 0)
                                {
                                    CommonExcute.WriteLog($"正在{waite}次打开USB升级连接 {blResult} ISPSDK.OpenPort");
                                }
                                blResult = ISPSDK.OpenPort(false);
                                if (ISPSDK.CheckUSBLink())
                                {
                                    CommonExcute.WriteLog($"第{waite}次打开USB升级连接成功 {blResult} ISPSDK.OpenPort");
                                    ISPSDK.SyncPackno();
                                    break;
                                }
                                System.Threading.Thread.Sleep(1000);
                            }

                            // The decision uses the return value of the last OpenPort call, not
                            // CheckUSBLink. If all 60 passes end without a link, the update still
                            // goes ahead when that last OpenPort returned true.
                            if (blResult == true)
                            {
                                //固件升级成功标志
                                UpadteModel up = new UpadteModel();

                                int intVersion = ISPSDK.GetDeviceVersion();
                                string strBootVersion = intVersion.ToString();
                                intVersion = ISPSDK.GetDeviceID();
                                string strDevierID = intVersion.ToString();
                                CommonExcute.WriteLog($"升级固件=[{SelectFileName}] BootVersion={strBootVersion} DevierID={strDevierID}");
                                ISPSDK.GetDeviceVersion();
                                ISPSDK.GetDeviceID();

                                #region 读取固件文件信息

                                byte[] bytes = null;
                                // Reads the whole firmware image into memory before any transfer.
                                // Chunks are taken from this array, and resends start over from
                                // it.
                                using (FileStream fs= new FileStream(SelectFileName,FileMode.Open,FileAccess.Read))
                                {
                                    bytes = new byte[fs.Length];
                                    int fileLength = (int)fs.Length;
                                    int readLength = 0;
                                    while(fileLength > 0)
                                    {
                                        // Read may return fewer bytes than asked for, so the loop
                                        // keeps the offset and the remaining count. A zero return
                                        // ends the loop early, and the rest of the array stays
                                        // zero.
                                        int len = fs.Read(bytes, readLength, fileLength);
                                        if (len == 0)
                                        {
                                            break;
                                        }
                                        readLength += len;
                                        fileLength -= len;
                                    }
                                    fileLength = bytes.Length;
                                }

                                #endregion


                                // isUpdateSeccuess starts true and is lowered only by the paths
                                // below that copy isContinue into it. isContinue false means no
                                // further pass is wanted.
                                up.isContinue = false;
                                up.isUpdateSeccuess = true;

                                // This counter is never reset, so the limit of 100 is a total
                                // across all chunks, resend requests and full retries. It is not a
                                // limit per chunk.
                                int nReSendNum = 0;  //固件升级出错时的重发次数
                                do
                                {
                                    // up1.form points at the same up object, so flags set through
                                    // up1.form are the ones the outer do-while tests on up.
                                    UpdateRecode up1 = new UpdateRecode() { form = up };
                                    up1.form.isContinue = false;

                                    // isCheckResendFlag tells the chunk loop to stop early once
                                    // the device has asked for a full retry with 0xFE.
                                    up1.isCheckResendFlag = false;

                                    int i = 0;
                                    while (i < bytes.Length)
                                    {
                                        // Takes at most 64 bytes starting at offset i. For
                                        // example, a 150-byte file gives chunks of 64, 64 and 22,
                                        // as long as the device accepts each chunk whole.
                                        int nBufferSize = bytes.Length - i >= 64 ? 64 : bytes.Length - i;
                                        byte[] buffer = bytes.Skip(i).Take(nBufferSize).ToArray();
                                        long result = 0;
                                        try
                                        {
                                            // Sends the total length and the current offset with
                                            // every chunk. The returned value is used both as a
                                            // status code and as the number of bytes to advance.
                                            result = (long)ISPSDK.UpdateAPROM(0, (uint)bytes.Length, (uint)i, buffer);
                                            // Progress is the fraction already sent before this
                                            // chunk, from 0 up to just under 1.
                                            Global.IndicateProgressValue = i * 1.0 / bytes.Length;
                                            // While the device raises its resend flag, CMDResend
                                            // is issued and counted. The loop ends as soon as the
                                            // flag is clear.
                                            while (true)
                                            {
                                                #region 检查是否重发

                                                if (nReSendNum >= 100)
                                                {
                                                    CommonExcute.WriteLog($"固件更新内容发送100次失败,退出升级 ISPSDK.CMDResend");
                                                    // Returning here leaves the whole task. The port
                                                    // stays open and no result dialog is shown; only the
                                                    // finally block runs and clears IsBusy.
                                                    return;
                                                }
                                                bool bTmp = ISPSDK.CheckResendFlag();
                                                if (!bTmp)
                                                {
                                                    break;
                                                }
                                                ISPSDK.CMDResend();
                                                CommonExcute.WriteLog($"固件更新内容重发: bytes.Length = {bytes.Length} , i = {i} ISPSDK.CMDResend");
                                                nReSendNum++;

                                                #endregion
                                            }
                                            if (result == 0xFF)
                                            {
                                                // For 0xFF the error box is shown on the UI thread
                                                // and the retry is counted, but the chunk loop keeps
                                                // going.
                                                Application.Current.Dispatcher.Invoke(new Action(up1.MsgBoxErrorMsg));
                                                CommonExcute.WriteLog($"完整性校验ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");
                                                nReSendNum++;
                                            }
                                            else if (result == 0xFE)
                                            {
                                                // For 0xFE the pass is marked to continue. Because
                                                // isUpdateSeccuess copies isContinue, the update
                                                // still counts as successful unless a later step
                                                // lowers it.
                                                up1.form.isContinue = true;
                                                up1.form.isUpdateSeccuess = up1.form.isContinue;
                                                //出现 0xFE 之后允许断开连接进行重试
                                                up1.isCheckResendFlag = true;

                                                CommonExcute.WriteLog($"固件传输ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");

                                                nReSendNum++;
                                            }

                                            // After a 0xFE the rest of the file is not sent;
                                            // control goes to the reconnect loop, and then the
                                            // whole transfer starts again.
                                            if (up1.isCheckResendFlag) { break; }
                                        }
                                        catch
                                        {
                                            // Any exception during a chunk ends the pass. With
                                            // blFrist true, a dialog is shown through
                                            // MsgBoxExMsgError, and the outcome follows whatever
                                            // isContinue is left at.
                                            if (blFrist)
                                            {
                                                // Dispatcher.Invoke blocks this task until the
                                                // dialog closes, so isContinue is read only after
                                                // the user has answered.
                                                Application.Current.Dispatcher.Invoke(new Action(up1.form.MsgBoxExMsgError));
                                            }
                                            else { up1.form.isContinue = true; }
                                            up1.form.isUpdateSeccuess = up1.form.isContinue;
                                            break;
                                        }

                                        // A zero result means the device took no more data, so the
                                        // chunk loop stops here and i is never advanced by zero.
                                        if (result == 0)
                                        {
                                            break;
                                        }
                                        // The offset moves by the device's reported count, not by
                                        // nBufferSize, so a partly accepted chunk is sent again
                                        // from where the device stopped.
                                        i += (int)result;
                                    }

                                    // A pass that ended without a retry request finishes the
                                    // update; the outer loop is left with the success flag as it
                                    // stands.
                                    if (up1.form.isContinue == false) { break; }

                                    // Closes and reopens the link before the next full pass. The
                                    // 200 ms pauses separate the close from the reopen.
                                    do
                                    {
                                        System.Threading.Thread.Sleep(200);
                                        ISPSDK.ClosePort();
                                        System.Threading.Thread.Sleep(200);
                                        bool blResultTmp = false;
                                        // Up to ten reopen attempts, one second apart, which gives
                                        // about ten seconds before it counts as a failed
                                        // reconnect.
                                        for (int k = 0; k < 10; k++)
                                        {
                                            blResultTmp = ISPSDK.OpenPort(false);
                                            if (blResultTmp == true)
                                            {
                                                break;
                                            }
                                            System.Threading.Thread.Sleep(1000);
                                        }
                                        if (blResultTmp == true)
                                        {
                                            // After a reconnect, the boot version and device ID
                                            // are read again and logged, so each retry pass can be
                                            // traced in the log.
                                            intVersion = ISPSDK.GetDeviceVersion();
                                            strBootVersion = intVersion.ToString();
                                            intVersion = ISPSDK.GetDeviceID();
                                            strDevierID = intVersion.ToString();
                                            CommonExcute.WriteLog($"升级固件=[{SelectFileName}] BootVersion={strBootVersion} DevierID={strDevierID}");

                                            System.Threading.Thread.Sleep(200);
                                            // SyncPackno runs again on the new link before the
                                            // outer loop resends the file from offset 0.
                                            ISPSDK.SyncPackno();
                                            System.Threading.Thread.Sleep(200);
                                            break;
                                        }
                                        else
                                        {
                                            // If reopening fails, the MsgBoxExMsg dialog is shown,
                                            // and the reconnect loop repeats only while isContinue
                                            // is still true after it.
                                            if (blFrist)
                                            {
                                                Application.Current.Dispatcher.Invoke(new Action(up1.form.MsgBoxExMsg));
                                            }
                                            else { up1.form.isContinue = true; }
                                        }
                                        // Copying isContinue here means a reconnect that ends with
                                        // isContinue false marks the update as failed.
                                        up1.form.isUpdateSeccuess = up1.form.isContinue;
                                    }
                                    while (up1.form.isContinue);
                                } while (up.isContinue);

                                // The port is closed on every normal exit of the transfer loops,
                                // whether the update succeeded or failed.
                                ISPSDK.ClosePort();
                                if (up.isUpdateSeccuess == true)
                                {
                                    if (blFrist)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjichenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                        });
                                    }
                                }
                                else
                                {
                                    // A failed update is logged, and a problem report is sent
                                    // through SendProblemViewModel.Send before the error dialog
                                    // appears.
                                    CommonExcute.WriteLog("升级失败 系统自动发送问题反馈");
                                    new SendProblemViewModel().Send(false, "System Administrator", "升级失败，系统自动发送问题反馈");
                                    if (blFrist)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)  {CommonExcute.WriteException(ex); }
                        finally { Global.IsBusy = false; }
                    });
                }
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// Switches power on for one channel: the parsed index and 0x01 are passed to
        /// AudioSwich_PowerControlCurChannel. Errors are logged and swallowed.
        /// </summary>
        private void PowUp(string index)
        {
            try
            {
                // Convert.ToInt32 returns 0 for null, and throws for text that is not a number;
                // that exception is caught below.
                int intIndex = Convert.ToInt32(index);
                CommonExcute.WriteLog($"Send AudioSwich_PowerControlCurChannel({intIndex},1)");
                // The cast to byte keeps only the low 8 bits, so an index of 257 would address
                // channel 1.
                bool result = SmartPhoneBoxSDK.AudioSwich_PowerControlCurChannel((byte)intIndex, 0x01);
                CommonExcute.WriteLog("Return AudioSwich_PowerControlCurChannel " + result.ToString());
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// Same as PowUp but sends 0x00. It differs in that it rethrows after logging, so the
        /// caller sees any failure.
        /// </summary>
        private void PowDown(string index)
        {
            try
            {
                int intIndex = Convert.ToInt32(index);
                CommonExcute.WriteLog($"Send AudioSwich_PowerControlCurChannel({intIndex},0)");
                bool result = SmartPhoneBoxSDK.AudioSwich_PowerControlCurChannel((byte)intIndex, 0x00);
                CommonExcute.WriteLog("Return AudioSwich_PowerControlCurChannel " + result.ToString());
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); throw; }
        }

        /// <summary>
        /// Asks the user for a zip path on the calling thread, then builds the backup in the
        /// background. Files go into a clean temporary folder, are packed into one
        /// password-protected zip, and the folder is deleted afterwards.
        /// </summary>
        private void DataBackUp()
        {
            try
            {
                string savePath = string.Empty;
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "ZIP file|*.zip";
                sfd.Title = CommonExcute.GetStringByName("beifen");
                // The default name is the localized backup word plus a 14-digit yyyyMMddHHmmss
                // timestamp, so repeated backups get different names.
                sfd.FileName = $"{CommonExcute.GetStringByName("beifen")}_{DateTime.Now.ToString("yyyyMMddHHmmss")}";
                bool? blResult = sfd.ShowDialog();
                // A cancelled or closed dialog returns false or null, and then no backup is made.
                if (blResult == true)
                {
                    savePath = sfd.FileName;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaibeifen");
                            //备份临时文件目录
                            string tempDir = "Temp\\DataBackUp";
                            // Leftovers from an earlier run are removed first, so no stale files
                            // end up in the archive.
                            if (Directory.Exists(tempDir))
                            {
                                Directory.Delete(tempDir, true);
                            }
                            Directory.CreateDirectory(tempDir);
                            //数据库目录
                            string dbDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            // These temp names are also the names used inside the archive.
                            // DataReduction expects SmartPhoneBoxApp.db at the root and the
                            // folders record, aiaudio and softwareaudio.
                            string sourceDbPath = $"{dbDir}\\SmartPhoneBoxApp.db";
                            string tempDbPath = $"{tempDir}\\SmartPhoneBoxApp.db";
                            string tempRecordPath = $"{tempDir}\\record";
                            string tempAIAudioPath = $"{tempDir}\\aiaudio";
                            string tempSoftWareAudioPath = $"{tempDir}\\softwareaudio";

                            //复制数据库到临时文件夹中
                            File.Copy(sourceDbPath, tempDbPath, true);

                            //创建临时文件夹
                            Directory.CreateDirectory(tempRecordPath);
                            Directory.CreateDirectory(tempAIAudioPath);
                            Directory.CreateDirectory(tempSoftWareAudioPath);

                            //将语音软件音效文件夹下的文件复制到备份临时文件夹中
                            DirectoryInfo di = new DirectoryInfo("SoftwareAudio");
                            // GetFiles lists only top-level files, so subfolders are not backed
                            // up. A missing folder throws DirectoryNotFoundException and ends the
                            // backup at this point.
                            FileInfo[] files = di.GetFiles();
                            int num = files.Count();
                            int j = 1;
                            for (int i = 0; i < num; i++)
                            {
                                // The busy text shows a 1-based count; for 3 files it reads (1/3),
                                // (2/3), (3/3).
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaibeifen")} ({j}/{num})";
                                File.Copy(files[i].FullName, $"{tempSoftWareAudioPath}\\{files[i].Name}", true);
                                j++;
                            }

                            //将语音识别动作文件夹下的文件复制到备份临时文件夹中
                            di = new DirectoryInfo("SpeechRecognAction");
                            files = di.GetFiles();
                            num = files.Count();
                            j = 1;
                            for (int i = 0; i < num; i++)
                            {
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaibeifen")} ({j}/{num})";
                                File.Copy(files[i].FullName, $"{tempAIAudioPath}\\{files[i].Name}", true);
                                j++;
                            }

                            //将录音文件夹中的文件复制到备份临时文件夹中
                            di = new DirectoryInfo(Global.ConfigInfo.RecordPath);
                            // The record folder comes from configuration, so its location can
                            // differ between installs, while the two audio folders are fixed
                            // relative paths.
                            files = di.GetFiles();
                            num = files.Count();
                            j = 1;
                            for (int i = 0; i < num; i++)
                            {
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaibeifen")} ({j}/{num})";
                                File.Copy(files[i].FullName, $"{tempRecordPath}\\{files[i].Name}", true);
                                j++;
                            }

                            // UTF8 encoding keeps non-ASCII file names intact in the archive.
                            using (ZipFile zip = new ZipFile(Encoding.UTF8))
                            {
                                // In DotNetZip, Password applies to entries added after it is set,
                                // so it must be assigned before the AddFile and AddDirectory
                                // calls.
                                zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
                                // An empty directory path in the archive puts the database at the
                                // root.
                                zip.AddFile(tempDbPath, "");
                                zip.AddDirectory(tempRecordPath, "record");
                                zip.AddDirectory(tempAIAudioPath, "aiaudio");
                                zip.AddDirectory(tempSoftWareAudioPath, "softwareaudio");
                                zip.Save(savePath);
                            }

                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchulinshishuju");
                            // The temporary folder is removed only on success. After a failure it
                            // stays until the next backup deletes it at the start.
                            Directory.Delete(tempDir, true);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("beifenchenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                            });
                        }
                        catch (Exception ex)
                        {
                            // Failures are only logged here; the user gets no dialog and sees the
                            // busy overlay close.
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            Global.IsBusy = false;
                        }
                    });
                }
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// Restores a backup zip after the user picks it and confirms. It extracts into a temporary
        /// folder and checks each entry path. It then replaces the database and records, copies the
        /// audio files in, and restarts the application.
        /// </summary>
        private void DataReduction()
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "ZIP file|*.zip";
                bool? blResult = ofd.ShowDialog();
                if (blResult == true)
                {
                    // The confirmation runs on the calling thread, before any data is touched;
                    // anything but OK leaves everything as it is.
                    MessageBoxResult blResult2 = DialogWindow.ShowMessage(CommonExcute.GetStringByName("huanyuanhoudangqianruanjianshujujianghuibeifugaiquedinghuanyuanma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Question);
                    if (blResult2 == MessageBoxResult.OK)
                    {
                        // ofd is captured by the task, and its FileName is read on the background
                        // thread after the dialog has closed.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuanyuan");
                                string dbDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                string currDbPath = $"{dbDir}\\SmartPhoneBoxApp.db";                               
                                string resourceName = ofd.FileName;
                                string resroueDir = "Temp\\DataReduction";
                                // A fresh extraction folder means ExtractAll never meets files
                                // left from an earlier restore.
                                if (Directory.Exists(resroueDir))
                                {
                                    Directory.Delete(resroueDir, true);
                                }
                                Directory.CreateDirectory(resroueDir);
                                string zipDbPath = $"{resroueDir}\\SmartPhoneBoxApp.db";
                                string zipRecordPath = $"{resroueDir}\\record";
                                string zipAIAudioPath = $"{resroueDir}\\aiaudio";
                                string zipSoftWareAudioPath = $"{resroueDir}\\softwareaudio";
                                using (ZipFile zip = ZipFile.Read(resourceName))
                                {
                                    try
                                    {
                                        zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
                                        // The trailing separator makes the prefix check below
                                        // match only paths inside the folder. A sibling such as
                                        // Temp\DataReductionX would not pass the check.
                                        string extractRoot = Path.GetFullPath(resroueDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                        foreach (ZipEntry entry in zip)
                                        {
                                            // GetFullPath resolves any .. parts of the entry name,
                                            // so the check runs on the real target path.
                                            string entryTarget = Path.GetFullPath(Path.Combine(extractRoot, entry.FileName));
                                            // A single bad entry aborts before anything is
                                            // extracted, because all entries are checked before
                                            // ExtractAll.
                                            if (!entryTarget.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                                            {
                                                throw new InvalidDataException($"Zip entry [{entry.FileName}] is outside the extraction folder");
                                            }
                                        }
                                        // A wrong password or a damaged archive throws here and
                                        // lands in the catch below.
                                        zip.ExtractAll(resroueDir);
                                    }
                                    catch(Exception ex)
                                    {
                                        CommonExcute.WriteException(ex);
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushujubuzhengque"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                        });
                                        // Returning here leaves the current database and audio
                                        // files untouched, because all deletions come later.
                                        return;
                                    }
                                }

                                //删除数据库
                                File.Delete(currDbPath);

                                //清除录音文件
                                var recordfiles = new DirectoryInfo(Global.ConfigInfo.RecordPath).GetFiles().ToList();
                                // The current database has been deleted just above. If the archive
                                // has no SmartPhoneBoxApp.db at its root, the copy further down
                                // throws, and the outer catch only logs it.
                                int num = recordfiles.Count;
                                int j = 1;
                                foreach (var recordFile in recordfiles)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishanchulishiluyin")} ({j}/{num})";
                                    // Each record file gets three delete attempts, one second
                                    // apart. If all three fail, the file stays and the loop moves
                                    // on without an error.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        try
                                        {
                                            recordFile.Delete();
                                            break;
                                        }
                                        catch
                                        {
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    j++;
                                }

                                //复制零时文件到实际目录中
                                //复制数据库
                                File.Copy(zipDbPath, currDbPath, true);

                                //复制语音识别文件
                                var ai = new DirectoryInfo(zipAIAudioPath).GetFiles().ToList();
                                // Unlike the records, the speech recognition and software audio
                                // folders are not cleared first. Restored files overwrite
                                // same-named files, and other files stay.
                                num = ai.Count;
                                j = 1;
                                foreach (var a in ai)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaihuanyuan")} ({j}/{num})";
                                    // The target is a relative path, resolved against the current
                                    // directory, and it must already exist for File.Copy to
                                    // succeed.
                                    File.Copy(a.FullName, $"SpeechRecognAction\\{a.Name}", true);
                                    j++;
                                }

                                //复制语音软件文件
                                var software = new DirectoryInfo(zipSoftWareAudioPath).GetFiles().ToList();
                                num = software.Count;
                                j = 1;
                                foreach (var s in software)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaihuanyuan")} ({j}/{num})";
                                    File.Copy(s.FullName, $"SoftwareAudio\\{s.Name}", true);
                                    j++;
                                }

                                //复制录音文件
                                var record = new DirectoryInfo(zipRecordPath).GetFiles().ToList();
                                num = record.Count;
                                j = 1;
                                foreach (var r in record)
                                {
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaihuanyuan")} ({j}/{num})";
                                    // Records go back into the configured RecordPath, which may
                                    // differ from the one in use when the backup was made.
                                    File.Copy(r.FullName, $"{Global.ConfigInfo.RecordPath}\\{r.Name}", true);
                                    j++;
                                }

                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishanchulinshishuju");
                                Directory.Delete(resroueDir, true);

                                // Invoke blocks until the user closes the dialog, so the restart
                                // happens only afterwards.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huanyuanchenggongchongqiruanjianhoushengxiao"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                                });

                                // The new process is started before ExitSystem, so the application
                                // comes back up with the restored data.
                                System.Diagnostics.Process.Start($"{Environment.CurrentDirectory}\\SmartPhoneBoxApp.exe");
                                CommonExcute.ExitSystem("AutoRepairViewModel.DataReduction");
                            }
                            catch (Exception ex)
                            {
                                // If something fails after the deletions, the data can be left
                                // partly restored; this catch only logs.
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                Global.IsBusy = false;
                            }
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
        /// Turns on WebSocketEnable in the global configuration and saves it, tells the user, then
        /// restarts the application. It runs on the calling thread, not in a task.
        /// </summary>
        private void WebSocketRepair()
        {
            try
            {
                LocalConfig config = Global.ConfigInfo;
                config.WebSocketEnable = true;
                // The change is written through Config.UpdateConfigSet, so it is still there in
                // the process started below.
                Config.UpdateConfigSet(config);
                DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufuwanchengchongqiruanjianhoushengxiao"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Information);
                System.Diagnostics.Process.Start($"{Environment.CurrentDirectory}\\SmartPhoneBoxApp.exe");
                CommonExcute.ExitSystem("AutoRepairViewModel.WebSocketRepair");
            }
            catch (Exception ex) { CommonExcute.WriteException(ex); }
        }

        /// <summary>
        /// Switches the modem's network mode by sending an AT command. modelType 0 uses the QCFG
        /// nwscanmode form and 1 uses MODODR, with myType as the value. On success it saves the new
        /// mode per CCID in the devicenettype table.
        /// </summary>
        private void ChangeNet(string myType,int modelType = 0)
        {
            //如果网络状态不同则进行切换网络
            if (Global.DeviceInfo.NetType != myType)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiqiehuanwangluo");
                        Thread.Sleep(100);
                        string strResult = string.Empty;
                        string atContent = string.Empty;
                        // For a modelType other than 0 or 1, atContent keeps its initial value and
                        // is still sent.
                        if (modelType == 0)
                        {
                            atContent = $"AT+QCFG=\"nwscanmode\",{myType}";
                        }
                        else if (modelType == 1)
                        {
                            atContent = $"AT+MODODR={myType}";
                        }
                        // Up to three attempts, one second apart. The pause also runs after the
                        // last failed attempt, before the result is checked.
                        for (int i = 0; i < 3; i++)
                        {
                            // Holding RealTimeState.SDKLock keeps this command from interleaving
                            // with other SDK calls that take the same lock.
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},atContent)");
                                var ptr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, atContent);
                                // The reply is copied into a managed string before
                                // SmartPhoneBoxSDK.Free releases the native buffer, so the pointer
                                // is not used after it is freed.
                                strResult = Marshal.PtrToStringAnsi(ptr);
                                SmartPhoneBoxSDK.Free(ptr);
                                CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{strResult}]");
                            }
                            // Success is any reply containing "ok" in any case; for example, a
                            // reply of OK on its own line passes.
                            if (string.IsNullOrWhiteSpace(strResult) == false && strResult.ToLower().Contains("ok"))
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }
                        if (string.IsNullOrWhiteSpace(strResult) == false && strResult.ToLower().Contains("ok"))
                        {
                            Global.DeviceInfo.NetType = myType;
                            // Single quotes are doubled so the values fit inside SQL string
                            // literals; O'Neil becomes O''Neil.
                            string sqlCcid = Global.DeviceInfo.CCID?.Replace("'", "''");
                            string sqlNetType = myType?.Replace("'", "''");
                            //有记录则更新，无记录则添加
                            string strSql = string.Empty;
                            // The devicename column holds the CCID. A row is updated if it exists
                            // and inserted otherwise, so there is at most one write per switch.
                            strSql = $"select * from devicenettype where devicename = '{sqlCcid}'";
                            if (SQLiteCommon.GetDataTableBySql(strSql).Rows.Count > 0)
                            {
                                strSql = $"update devicenettype set nettype = '{sqlNetType}' where devicename = '{sqlCcid}'";
                                CommonExcute.WriteLog($"update devicenettype [{Global.DeviceInfo.CCID}] [{myType}]");
                            }
                            else
                            {
                                strSql = $"insert into devicenettype(devicename,nettype) values('{sqlCcid}','{sqlNetType}')";
                                CommonExcute.WriteLog($"insert devicenettype [{Global.DeviceInfo.CCID}] [{myType}]");
                            }
                            SQLiteCommon.ExecuteSql(strSql);
                        }
                        else
                        {
                            // On failure, the error dialog is shown on the UI thread, and Init is
                            // called after the user closes it; NetType stays unchanged.
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiehuanshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            });
                            Init();
                        }
                        // Any failure in the switch or the database write is logged by the catch
                        // below, and the finally always clears IsBusy.
                        Thread.Sleep(100);
                    }
                    catch (Exception ex) { CommonExcute.WriteException(ex); }
                    finally { Global.IsBusy = false; }
                });
            }
        }
    }
}
