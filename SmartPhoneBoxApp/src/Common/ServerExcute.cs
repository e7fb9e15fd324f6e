/*
 * Runs a WebSocket endpoint on the configured port and sends each client message to a handler
 * picked by its command name. Each handler and check replies through the client with a
 * ServerResult that echoes the command and cid. The shared check helpers return false after
 * sending a failed ResultState, and callers are expected to stop on false. The class also
 * broadcasts a message to every client in the static clientList, and it downloads update packages
 * into TempDown\SoftwareDown. Downloads try HTTP first and fall back to OSS when the HTTP path
 * yields no file. All fields are static except wssv, so their state is shared across threads and
 * instances.
 */
using Aliyun.OSS;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using SmartPhoneBoxApp.Common.MySqlModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.IO;
using System.Net;
using WebSocketSharp.Server;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 接收设备端基础功能：云端消息接收
    /// </summary>
    public partial class ServerExcute
    {
        /// <summary>
        /// 服务端点
        /// </summary>
        private WebSocketServer wssv = null;


        /// <summary>
        /// Ws Client List
        /// </summary>
        public static List<WebSocketEcho> clientList = new List<WebSocketEcho>();

        /// <summary>
        /// 用于播放录音流
        /// </summary>
        private static WaveOut output;
        /// <summary>
        /// 录音设备
        /// </summary>
        private static WaveInEvent wavIn;

        static AudioFileReader waveReader;

        /// <summary>
        /// 录音文件路径
        /// </summary>
        static string recordFilePath;

        /// <summary>
        /// 设备唯一标识
        /// </summary>
        static string deviceName;
        /// <summary>
        /// 录音存储
        /// </summary>
        private static WaveFileWriter writer;

        /// <summary>
        /// 同时只能有一个录音线程
        /// </summary>
        static object RecordLock = new object();
        static object RePushLock = new object();
        /// <summary>
        ///  谨防程序误操作，没结束录音就开始录音
        /// </summary>
        static object RecordCheckLock = new object();

        static object DevicePasswordLock = new object();

        /// <summary>
        /// 启动websocket服务
        /// </summary>
        public bool StartServer()
        {
            // Any failure is logged and reported as false, and RealTimeState.ServerIsRunning is
            // left unchanged in that case.
            try
            {


                //初始化服务端点并设定监听端口
                LocalConfig configSet = Config.GetConfigSet();
                // configSet.Point is parsed with Convert.ToInt32, so a non-numeric value throws
                // and ends in the catch. IPAddress.Any accepts connections on every local
                // interface.
                wssv = new WebSocketServer(System.Net.IPAddress.Any, Convert.ToInt32(configSet.Point));
                //指定EchoWebSocket服务
                wssv.AddWebSocketService<WebSocketEcho>("/api");
                //启动服务端点
                wssv.Start();
                // The running flag is set only after Start returns, so it never shows true for a
                // server that failed to start.
                RealTimeState.ServerIsRunning = true;
                CommonExcute.WriteLog("服务启动成功");
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 关闭websocket服务
        /// </summary>
        public bool StopServer()
        {
            try
            {
                //关闭服务端点
                this.wssv?.Stop(WebSocketSharp.CloseStatusCode.ServerError, "Server Close");
                RealTimeState.ServerIsRunning = false;
                CommonExcute.WriteLog("服务关闭成功");
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 内网 数据处理
        /// </summary>
        /// <param name="msg"></param>
        public static void DataHandle(WebSocketEcho clientApp, string msg)
        {
            // Each message is handled on its own task, so DataHandle returns at once. Two messages
            // from one client may run at the same time and finish in any order. Errors are only
            // logged, and the client gets no reply for them.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A message that deserializes to null is dropped without any response.
                    ClientResult clientResult = CommonExcute.JsonToObject<ClientResult>(msg);
                    //判断指令类型，安卓设备相关指令，传递到具体的设备中
                    if (clientResult != null)
                    {
                        // Command names are matched exactly and case-sensitively. A null or
                        // unrecognised command, such as "opendevice", falls through to the default
                        // case and goes to CommonExcute.Operation.
                        switch (clientResult.command)
                        {
                            case "GetDeviceFulInfo":
                                CommonExcute.GetDeviceFulInfo(clientApp, clientResult);
                                break;
                            case "OpenDevice":
                                CommonExcute.OpenDevice(clientApp, clientResult);
                                break;
                            case "CloseDevice":
                                CommonExcute.CloseDevice(clientApp, clientResult);
                                break;
                            case "GetConnectCodes":
                                CommonExcute.GetConnectCodes(clientApp, clientResult);
                                break;
                            case "SendPasswordCode":
                                CommonExcute.SendPasswordCode(clientApp, clientResult);
                                break;
                            case "SendRequestCode":
                                CommonExcute.SendRequestCode(clientApp, clientResult);
                                break;
                            case "SendDataCode":
                                CommonExcute.SendDataCode(clientApp, clientResult);
                                break;
                            case "SendCancelCode":
                                CommonExcute.SendCancelCode(clientApp, clientResult);
                                break;
                            default:
                                CommonExcute.Operation(clientApp, clientResult);
                                break;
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
        /// 确认设备端已启动并完成服务连接
        /// 检查设备端
        /// </summary>
        /// <param name="clientResult"></param>
        static bool DeviceNameCheck(WebSocketEcho clientApp, ClientResult clientResult, ref DeviceInfo deviceInfo, bool isOpen = true)
        {
            try
            {
                // This single failed ResultState is reused by every rejection below. Its cid and
                // invoke_command let the client match the reply to its request.
                ResultState resultState = new ResultState() { invoke_command = clientResult.command, cid = clientResult.cid, state = false };
                //判断设备端是否在线
                if (clientResult.arguments != null)
                {
                    // The checks run in a fixed order. A missing arguments object gives "arguments
                    // is null". A blank devicename gives "deviceName is null". When isOpen is
                    // true, a name absent from Global.DeviceList gives "<name> is not open".
                    if (string.IsNullOrWhiteSpace(clientResult.arguments.devicename))
                    {
                        clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                        {
                            data = resultState,
                            type = ReturnType.CommandResponse.ToString(),
                            message = "deviceName is null"
                        }
                        ));
                        return false;
                    }
                    else
                    {
                        if (isOpen)
                        {
                            //判断设备端是否处于连接状态
                            if (Global.DeviceList.Any(t => t.deviceName == clientResult.arguments.devicename))
                            {
                                // If DeviceList holds duplicate names, the first match is used.
                                // Only this branch writes the ref deviceInfo.
                                deviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == clientResult.arguments.devicename);
                            }
                            else
                            {
                                clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                                {
                                    data = resultState,
                                    type = ReturnType.CommandResponse.ToString(),
                                    message = $"{clientResult.arguments.devicename} is not open"
                                }
                                ));
                                return false;
                            }
                        }
                        else
                            deviceName = clientResult.arguments.devicename;

                        // Every accepted request reaches this call before true is returned. For
                        // example, isOpen true and devicename "A" present in DeviceList sets
                        // deviceInfo to that entry and passes "A" here.
                        CommonExcute.DeviceUseFunctionInfoCheck(isOpen ? deviceInfo?.deviceName : deviceName, 3);
                        return true;
                    }
                }
                else
                {
                    clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                    {
                        data = resultState,
                        type = ReturnType.CommandResponse.ToString(),
                        message = "arguments is null"
                    }
                ));

                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Rejects the request when Global.IsDeviceConnected is false, replying with a failed
        /// ResultState that carries the request's command and cid. An exception while replying is
        /// logged and also gives false.
        /// </summary>
        static bool DeviceConnectedCheck(WebSocketEcho clientApp, ClientResult clientResult)
        {
            try
            {
                if (!Global.IsDeviceConnected)
                {
                    ResultState resultState = new ResultState() { invoke_command = clientResult.command, cid = clientResult.cid, state = false };
                    clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                    {
                        data = resultState,
                        type = ReturnType.CommandResponse.ToString(),
                        message = "device is not connected."
                    }
                    ));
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
        /// Same pattern as DeviceConnectedCheck, but gated on Global.IsCBConnected with the "cb is
        /// not connected." message.
        /// </summary>
        static bool CBConnectedCheck(WebSocketEcho clientApp, ClientResult clientResult)
        {
            try
            {
                if (!Global.IsCBConnected)
                {
                    ResultState resultState = new ResultState() { invoke_command = clientResult.command, cid = clientResult.cid, state = false };
                    clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                    {
                        data = resultState,
                        type = ReturnType.CommandResponse.ToString(),
                        message = "cb is not connected."
                    }
                    ));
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
        /// Same pattern as DeviceConnectedCheck, but gated on Global.IsASConnected with the "as is
        /// not connected." message.
        /// </summary>
        static bool ASConnectedCheck(WebSocketEcho clientApp, ClientResult clientResult)
        {
            try
            {
                if (!Global.IsASConnected)
                {
                    ResultState resultState = new ResultState() { invoke_command = clientResult.command, cid = clientResult.cid, state = false };
                    clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
                    {
                        data = resultState,
                        type = ReturnType.CommandResponse.ToString(),
                        message = "as is not connected."
                    }
                    ));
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
        /// 发送所有客户端信息
        /// </summary>
        /// <param name="msg"></param>
        public static void SendAllClientMsg(string msg)
        {
            // The broadcast is queued through CommonTask.AddTask, so the caller does not wait for
            // any send. If clientList changes while the loop runs, the List enumerator throws.
            // That exception is logged, and the clients not yet reached get nothing.
            CommonTask.AddTask(() =>
            {
                try
                {
                    foreach (var item in clientList)
                    {
                        // Each client's send runs on its own task, so a slow client does not hold
                        // up the rest. foreach gives every iteration a fresh item, so each task
                        // sends to its own client.
                        Task.Factory.StartNew(() =>
                        {
                            item.SendMessage(msg);
                        });
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }
        /// <summary>
        /// 升级
        /// 资源的下载
        /// </summary>
        /// <param name="Type">0：默认方式 1：阿里云OSS</param>
        public static bool StartUpdate(int type, SmartPhoneBoxApp.Common.MySqlModel.UpdateInfo updateInfoModel, ref string downloadFileName)
        {
            bool flag = false;
            try
            {
                // The download folder is created if needed and then emptied before any download.
                // Files that cannot be deleted are skipped silently, so an earlier file may
                // remain.
                Directory.CreateDirectory("TempDown\\SoftwareDown");
                DirectoryInfo FilesDir = new DirectoryInfo("TempDown\\SoftwareDown");
                foreach (var item in FilesDir.GetFiles())
                {
                    try
                    {
                        item.Delete();
                    }
                    catch (Exception)
                    {
                        ;
                    }
                }
                // The output is cleared first, so every failure path hands back an empty name
                // together with false.
                downloadFileName = string.Empty;
                // For type 0, HTTP is tried first. An empty name from Download triggers a
                // recursive call with type 1, which empties the folder again and downloads from
                // OSS. Any type other than 0 or 1 matches neither branch and returns false.
                if (type == 0)
                {
                    downloadFileName = Download(updateInfoModel.DownloadUrl);
                    if (string.IsNullOrWhiteSpace(downloadFileName))
                    {
                        flag = StartUpdate(1, updateInfoModel, ref downloadFileName);
                    }
                    else
                        flag = true;

                }
                else if (type == 1)
                {
                    var client = new OssClient("oss-cn-qingdao.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
                    long fileSize = 0;
                    // GetObject throws if the object cannot be fetched. The catch below turns that
                    // into a false result.
                    var result = client.GetObject("smartphonebox", updateInfoModel.AliyunOssFileName);
                    int Part = (int)result.ContentLength / 100;
                    // Only the last path segment is kept, first after '/' and then after '\'. For
                    // example, "release/v2\app.zip" becomes "v2\app.zip" and then "app.zip". The
                    // trimmed name is written back into the caller's updateInfoModel.
                    updateInfoModel.AliyunOssFileName = updateInfoModel.AliyunOssFileName.Split('/')[updateInfoModel.AliyunOssFileName.Split('/').Count() - 1];
                    updateInfoModel.AliyunOssFileName = updateInfoModel.AliyunOssFileName.Split('\\')[updateInfoModel.AliyunOssFileName.Split('\\').Count() - 1];
                    string fileNamePath = "TempDown\\SoftwareDown\\" + updateInfoModel.AliyunOssFileName;
                    // File.Create replaces any file of the same name.
                    using (FileStream fs = File.Create(fileNamePath))
                    {
                        using (Stream stream = result.Content)
                        {
                            int length = 2048;
                            byte[] buf = new byte[2048];
                            // The copy uses 2048-byte chunks and ends when Read returns 0, which
                            // marks the end of the response.
                            while ((length = stream.Read(buf, 0, buf.Length)) > 0)
                            {
                                fs.Write(buf, 0, length);
                                fileSize += length;
                            }
                            // Success and the file path are recorded only after the whole stream
                            // has been copied. An exception during the copy leaves flag false and
                            // downloadFileName empty.
                            flag = true;
                            downloadFileName = fileNamePath;
                            CommonExcute.WriteLog("阿里云Oss下载完成");
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return flag;

        }

        /// <summary>
        /// 文件的下载
        /// </summary>
        /// <param name="downloadUrl">下载地址</param>
        /// <returns></returns>
        static string Download(string downloadUrl)
        {
            try
            {
                //下载的文件名
                string fileName = string.Empty;
                //打开网络连接
                HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(downloadUrl);
                // The request is sent with the method text "Get".
                myRequest.Method = "Get";
                //取得网络响应
                WebResponse myResponse = myRequest.GetResponse();
                DateTime time = DateTime.Now;

                //通过响应头获取要下载文件的大小
                long fileSize;
                // If the Content-Length header is missing or not numeric, TryParse leaves fileSize
                // at 0.
                long.TryParse(myResponse.Headers.Get("Content-Length"), out fileSize);
                using (Stream stream = myResponse.GetResponseStream())
                {
                    // With no Content-Disposition header, the local name is the last segment of
                    // the URL. Otherwise the "attachment; filename=" prefix and all quotes are
                    // removed and Path.GetFileName keeps the last segment. For example,
                    // attachment; filename="pkg.zip" is saved as TempDown\SoftwareDown\pkg.zip.
                    if (string.IsNullOrEmpty(myResponse.Headers["Content-Disposition"]))
                    {
                        fileName = "TempDown\\SoftwareDown\\" + Path.GetFileName(downloadUrl);
                    }
                    else
                    {
                        fileName = "TempDown\\SoftwareDown\\" + Path.GetFileName(myResponse.Headers["Content-Disposition"].Replace("attachment; filename=", string.Empty).Replace("\"", string.Empty));
                    }
                    int Part = (int)myResponse.ContentLength / 100;
                    //创建本地文件写入流
                    using (FileStream fs = File.Create(fileName))
                    {
                        int length = 2048;
                        byte[] buf = new byte[2048];
                        //使用流读取内容到Buf字节数组中
                        while ((length = stream.Read(buf, 0, buf.Length)) > 0)
                        {
                            //将读到的内容，通过FileStream文件写入流写到刚才打开的文件中去
                            fs.Write(buf, 0, length);
                            fileSize += length;
                        }
                        CommonExcute.WriteLog($"香港服务器 升级文件下载完成");
                    }
                }

                // The returned path is relative to the working directory. Any exception returns
                // "", which StartUpdate reads as a failed HTTP download and answers with the OSS
                // attempt.
                return fileName;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return "";
            }
        }
    }
}
