/*
 * Wraps an FTP server at a fixed address and port with the calls the app needs: login with a
 * server version check, delete, upload, download and a directory listing. Every operation builds
 * its URL with GetFTPUrl, builds a request with CreateFtpWebRequest and reads the reply through
 * GetFtpResponse. GetFtpResponse turns a WebException into null, which each caller reports as
 * false or an empty list. Login must run first, because it is the only place that creates the
 * credential the later requests send. Failures are written through CommonExcute instead of being
 * thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace SmartPhoneBoxApp.Common
{
    public class FTPCommon
    {
        /// <summary>
        /// Connection settings, set only by the public constructor and read by GetFTPUrl and Login.
        /// </summary>
        private IPAddress ip;
        private int port;
        private string username;
        private string password;
        /// <summary>
        /// Created lazily by Login from username and password, then reused by every request. Until
        /// Login has run, requests carry null Credentials.
        /// </summary>
        private NetworkCredential networkCredential;
        /// <summary>
        /// Set after the first login whose version check passes, so later logins skip both the
        /// version log line and the check.
        /// </summary>
        private bool isWriteServerVersion;

        /// <summary>
        /// Login clears this at its start and sets it only when an exception escapes. A null
        /// response leaves it false, so callers can tell a thrown failure from a refused request.
        /// </summary>
        public bool isRepair;


        /// <summary>
        /// Private, so an instance always comes with an address, port and login.
        /// </summary>
        private FTPCommon()
        {

        }
        public FTPCommon(IPAddress ip, int port, string username, string password)
        {
            this.ip = ip;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// 写入日志（不执行任何写入，始终返回true）
        /// </summary>
        /// <param name="log">日志内容</param>
        public bool WriteLog(string log)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return true;
        }

        /// <summary>
        /// FTP登录
        /// </summary>
        /// <returns></returns>
        public bool Login()
        {
            // The listing of the fixed path below is read as the server's version, and its first
            // line decides whether the login is accepted.
            try
            {
                isRepair = false;
                string uri = GetFTPUrl() + "/DIY_NULL";
                // The credential is built once and kept, so changing username or password
                // afterwards has no effect on an instance that has already logged in.
                if (networkCredential == null)
                {
                    networkCredential = new NetworkCredential(username, password);
                }
                FtpWebRequest ftp = CreateFtpWebRequest(uri, System.Net.WebRequestMethods.Ftp.ListDirectoryDetails);
                using (FtpWebResponse response = GetFtpResponse(ftp))
                {
                    if (response == null)
                    {
                        CommonExcute.WriteLog($"FTP Login response = null url = {uri}");
                        return false;
                    }
                    string[] ftpdir = null;
                    using (Stream reponseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(reponseStream, Encoding.Default))
                        {
                            string data = reader.ReadToEnd();
                            // Splitting on each character of NewLine with empty entries removed
                            // handles both "\r\n" and bare "\n" endings without leaving blank
                            // lines.
                            ftpdir = data.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        }
                    }
                    // Split never returns null, so this branch is only a guard. Later checks
                    // already handle an empty array.
                    if (ftpdir == null)
                    {
                        ftpdir = new string[1];
                    }

                    if (!isWriteServerVersion)
                    {
                        CommonExcute.WriteLog("FTP Login Sccess Server Version : " + string.Join("", ftpdir) );
                     
                        if (ftpdir.Count() > 0 && !string.IsNullOrWhiteSpace(ftpdir[0]) && ftpdir[0].Split(new char[] { '.' }).Count() == 4
                            && new Version("22.9.7.1") > new Version(ftpdir[0]))
                        {
                            // The message box is shown through the WPF dispatcher, since Login may
                            // run off the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("fuwuqibanben")} : [{ftpdir[0]}]\r\n{CommonExcute.GetStringByName("fuwuqizuidiyaoqiubanben")} :[{"22.9.7.1"}] {CommonExcute.GetStringByName("jujuedenglu")}",
                                CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                            });
                            CommonExcute.WriteLog($"服务器最低版本要求[{"22.9.7.1"}],拒绝登陆");
                            return false;
                        }

                        isWriteServerVersion = true;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                isRepair = true;
                return false;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool DeleteFile(string fileName)
        {
            try
            {
                string uri = string.Format("{0}/{1}", GetFTPUrl(), fileName);
                FtpWebRequest ftp = CreateFtpWebRequest(uri, System.Net.WebRequestMethods.Ftp.DeleteFile);
                // GetFtpResponse turns a WebException into null, so here null means the delete
                // request failed and is reported as false, while a received response returns true.
                var res = GetFtpResponse(ftp);
                if (res == null)
                {
                    CommonExcute.WriteLog("FTP DeleteFile response = null");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool UploadFile(string fileName, string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                string uri = string.Format("{0}/{1}", GetFTPUrl(), fileName);
                FtpWebRequest ftp = CreateFtpWebRequest(uri, System.Net.WebRequestMethods.Ftp.UploadFile);
                // The file's byte length is announced before the request stream is opened.
                ftp.ContentLength = fileInfo.Length;

                var buffLength = 8196;
                byte[] buff = new byte[buffLength];

                FileStream fs = fileInfo.OpenRead();
                Stream ftpStream = ftp.GetRequestStream();

                // Copies the file in chunks of up to 8196 bytes until Read returns 0 at end of
                // file. For example, a 20000-byte file goes as 8196, 8196 and 3608 bytes.
                int contentLen = fs.Read(buff, 0, buffLength);
                while (contentLen != 0)
                {
                    ftpStream.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                // The transfer completes when the request stream is closed. Errors raised there
                // propagate to the catch and turn the result into false.
                ftpStream.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="savepath"></param>
        public bool DownloadFile(string fileName, string savepath)
        {
            try
            {
                string uri = string.Format("{0}/{1}", GetFTPUrl(), fileName);
                FtpWebRequest ftp = CreateFtpWebRequest(uri, System.Net.WebRequestMethods.Ftp.DownloadFile);
                FtpWebResponse response = GetFtpResponse(ftp);
                if (response != null)
                {
                    Stream ftpStream = response.GetResponseStream();
                    // File.Create overwrites any existing file at savepath.
                    FileStream outputStream = File.Create(savepath);
                    var buffLength = 8196;
                    byte[] buff = new byte[buffLength];

                    // Starting at 1 makes the loop run at least once. The last pass reads 0 bytes
                    // and writes nothing, which ends the loop.
                    int contentLen = 1;
                    while (contentLen != 0)
                    {
                        contentLen = ftpStream.Read(buff, 0, buffLength);
                        outputStream.Write(buff, 0, contentLen);
                    }

                    ftpStream.Close();
                    outputStream.Close();
                    return true;
                }
                else
                {
                    CommonExcute.WriteLog("FTP DownloadFile response = null");
                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        public List<string> GetFileList(string fileName)
        {
            List<string> list = new List<string>();
            try
            {
                // No slash is inserted, so fileName is joined directly onto the fixed prefix.
                string uri = GetFTPUrl() + "/DIY_FIND" + fileName;
                FtpWebRequest ftp = CreateFtpWebRequest(uri, System.Net.WebRequestMethods.Ftp.ListDirectoryDetails);
                using (FtpWebResponse response = GetFtpResponse(ftp))
                {
                    if (response != null)
                    {
                        using (Stream reponseStream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(reponseStream, Encoding.Default))
                            {
                                string data = reader.ReadToEnd();
                                // Lines are split the same way as in Login. Blank lines are
                                // dropped, which keeps the data[0] checks below within range.
                                string[] ftpdir = data.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries); ;
                                int len = 0;

                                #region 表头
                                // The first line ending in "." gives the name column. len is set
                                // to that line's length minus 2, the position just before its last
                                // character. For example, a 40-character line ending in " ." gives
                                // len 38, so names start at index 39. If no line ends in ".", len
                                // stays 0.
                                for (int i = 0; i < ftpdir.Length; i++)
                                {
                                    if (ftpdir[i].EndsWith("."))
                                    {
                                        len = ftpdir[i].Length - 2;
                                        break;
                                    }
                                }
                                #endregion
                                #region 目录

                                // This first pass collects only directories, each with the
                                // "[<dir>]" prefix. Directories therefore come before files in the
                                // result.
                                for (int j = 0; j < ftpdir.Length; j++)
                                {
                                    data = ftpdir[j];
                                    // A tab-separated line takes its name after the last tab.
                                    // Otherwise the name starts after the column from len. Lines
                                    // no longer than len carry no name and are skipped.
                                    int index = data.LastIndexOf('\t');
                                    if (-1 == index)
                                    {
                                        if (len < data.Length)
                                        {
                                            index = len;
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                    }
                                    string name = data.Substring(index + 1);
                                    if (name == "." || name == "..")
                                    {
                                        continue;
                                    }
                                    // A leading 'd' matches Unix-style listings and "<dir>"
                                    // matches Windows-style ones. Either marks a directory.
                                    if (data[0] == 'd' || data.ToLower().Contains("<dir>"))
                                    {
                                        list.Add("[<dir>]" + name);
                                    }
                                }
                                #endregion

                                #region 文件

                                // The second pass repeats the same parsing but keeps only entries
                                // that are not directories, adding them without a prefix.
                                for (int j = 0; j < ftpdir.Length; j++)
                                {
                                    data = ftpdir[j];
                                    int index = data.LastIndexOf('\t');
                                    if (-1 == index)
                                    {
                                        if (len < data.Length)
                                        {
                                            index = len;
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                    }
                                    string name = data.Substring(index + 1);
                                    if (name == "." || name == "..")
                                    {
                                        continue;
                                    }
                                    if (data[0] == 'd' || data.ToLower().Contains("<dir>"))//是目录就过滤掉
                                    {
                                        continue;
                                    }
                                    list.Add(name);


                                }
                                #endregion
                            }
                        }
                        // Every failure path also returns the list, empty or partly filled, so
                        // callers cannot tell a failed request from an empty directory.
                        return list;
                    }
                    else
                    {
                        CommonExcute.WriteLog("FTP GetFileList response = null");
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return list;
            }
        }

        private FtpWebRequest CreateFtpWebRequest(string uri, string requestMethod)
        {
            // The cast holds because the URL built by GetFTPUrl always uses the ftp scheme.
            FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(uri);
            ftp.Credentials = networkCredential;
            // With KeepAlive off, the control connection closes after each request. Every call
            // therefore logs in to the server again with the stored credential.
            ftp.KeepAlive = false;
            // Binary mode transfers file bytes unchanged, with no conversion of line endings.
            ftp.UseBinary = true;
            ftp.Method = requestMethod;
            return ftp;
        }

        private FtpWebResponse GetFtpResponse(FtpWebRequest request)
        {
            try
            {
                // Only WebException is caught here. Any other exception reaches the calling
                // method's own catch.
                return (FtpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                CommonExcute.WriteException(ex);
                return null;
            }
        }

        private string GetFTPUrl()
        {
            return string.Format("ftp://{0}:{1}", ip.ToString(), port.ToString());
        }
    }
}
