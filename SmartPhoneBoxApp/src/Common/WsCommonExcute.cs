using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using WebSocketSharp;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 通过 WebSocket 连接的设备（MT7688，Global.WsMT7688）的指令。
    /// 发送 {command, cid, arguments{devicename, ...}}，设备以 CommandResponse 应答
    /// （data 为 ResultState{invoke_command, cid, state}，内容在 dynamicdata），
    /// Global 收到后放入 WsResultList，这里按 cid 取。
    /// </summary>
    public static class WsCommonExcute
    {
        /// <summary>
        /// Shared by every caller. Interlocked keeps each cid distinct across threads, and the
        /// first cid sent is "1".
        /// </summary>
        private static int cidIndex;

        /// <summary>
        /// 发送指令并等待应答，超时或未连接返回 null
        /// </summary>
        private static ServerResult Send(string command, object arguments = null, int timeoutSeconds = 10)
        {
            try
            {
                WebSocket ws = Global.WsMT7688;
                // Nothing is sent when the socket is missing or not open, so callers see the same
                // null as a timeout.
                if (ws == null || ws.ReadyState != WebSocketState.Open)
                {
                    CommonExcute.WebWriteLog($"{command} 设备未连接");
                    return null;
                }
                // Interlocked.Increment wraps past int.MaxValue to negative numbers instead of
                // throwing, so cids stay unique within one run until the wrap.
                string cid = Interlocked.Increment(ref cidIndex).ToString();
                JObject args = arguments == null ? new JObject() : JObject.FromObject(arguments);
                // devicename is always overwritten here. It is the first WebSocket device in
                // DeviceList, or null when there is none.
                args["devicename"] = Global.DeviceList.FirstOrDefault(t => CommonExcute.IsWsDevice(t))?.deviceName;
                string msg = CommonExcute.ObjectToString(new { command, cid, arguments = args });
                // Only the first 500 characters are logged, so Base64 audio uploads do not flood
                // the log.
                CommonExcute.WebWriteLog($"Send {(msg.Length > 500 ? msg.Substring(0, 500) + "..." : msg)}");
                ws.Send(msg);
                // The loop polls every 100 ms, so it runs timeoutSeconds * 10 times. The default
                // of 10 s gives 100 polls and 60 s gives 600. Scan time adds to the real wait.
                for (int i = 0; i < timeoutSeconds * 10; i++)
                {
                    // 列表由接收线程在锁内追加，应答取出后移除
                    ServerResult result;
                    lock (Global.WsResultList)
                    {
                        // Only a CommandResponse whose data.cid equals this request's cid matches.
                        // Replies for other requests stay in the list for their own waiters.
                        result = Global.WsResultList.FirstOrDefault(t => t != null && t.type == ReturnType.CommandResponse.ToString() && Data(t)?["cid"]?.ToString() == cid);
                        // The reply is removed inside the same lock, so two waiters can never take
                        // the same reply.
                        Global.WsResultList.Remove(result);
                    }
                    if (result != null)
                    {
                        CommonExcute.WebWriteLog($"Return {command} state=[{State(result)}] message=[{result.message}]");
                        return result;
                    }
                    Thread.Sleep(100);
                }
                CommonExcute.WebWriteLog($"{command} 应答超时");
            }
            catch (Exception ex)
            {
                // A thrown exception ends up as null, just like a timeout or a closed socket.
                ex.WriteException();
            }
            return null;
        }

        private static JObject Data(ServerResult result)
        {
            // data that is not a JSON object gives null, and State then treats the reply as a
            // failure.
            return result.data == null ? null : JToken.FromObject(result.data) as JObject;
        }

        private static bool State(ServerResult result)
        {
            JToken state = result == null ? null : Data(result)?["state"];
            // Only a JSON boolean true counts as success. A string "true" or the number 1 is read
            // as failure.
            return state != null && state.Type == JTokenType.Boolean && state.Value<bool>();
        }

        private static T Content<T>(ServerResult result)
        {
            try
            {
                // dynamicdata is read only when state is true. A conversion error is logged and
                // returns default(T).
                return State(result) && result.dynamicdata != null ? JToken.FromObject(result.dynamicdata).ToObject<T>() : default(T);
            }
            catch (Exception ex)
            {
                ex.WriteException();
                return default(T);
            }
        }

        public static string Ws_AT(string atCommand)
        {
            // Never returns null: a failed or empty reply gives an empty string.
            return Content<string>(Send("AT", new { content = atCommand })) ?? string.Empty;
        }

        public static bool Ws_Dial(string number)
        {
            return State(Send("Dial", new { number }));
        }

        public static bool Ws_Answer()
        {
            return State(Send("Answer"));
        }

        public static bool Ws_HangUp()
        {
            return State(Send("HangUp"));
        }

        public static bool Ws_SendDTMF(string input)
        {
            return State(Send("SendDTMF", new { content = input }));
        }

        public static bool Ws_SendSMS(string phone, string content)
        {
            return State(Send("SendSMS", new { number = phone, content }));
        }

        public static bool Ws_ReStart()
        {
            return State(Send("ReStart"));
        }

        public static ProductInfo Ws_GetDeviceInfo()
        {
            return Content<ProductInfo>(Send("GetDeviceInfo"));
        }

        public static SignalLevelState Ws_GetSign()
        {
            return Content<SignalLevelState>(Send("GetSign"));
        }

        public static CCIDState Ws_GetCCID()
        {
            return Content<CCIDState>(Send("GetCCID"));
        }

        /// <summary>
        /// 在设备上播放其放音文件
        /// </summary>
        public static bool Ws_StartPlayAudio(string fileName)
        {
            return State(Send("StartPlayAudio", new { filename = fileName }));
        }

        public static bool Ws_StopPlayAudio()
        {
            return State(Send("StopPlayAudio"));
        }

        /// <summary>
        /// 本地（耳机）到通话通道的音频开关，同 SDK 的 SetAudioEnable_Headset_to_Channel_Multi
        /// </summary>
        public static bool Ws_SetLocalToRemote(bool enable)
        {
            // The flag goes over the wire as 1 or 0, the same values the SDK's int enable takes.
            return State(Send("SetLocalToRemote", new { enable = enable ? 1 : 0 }));
        }

        /// <summary>
        /// 通话通道到本地（耳机）的音频开关，同 SDK 的 SetAudioEnable_Channel_To_Headset_Multi
        /// </summary>
        public static bool Ws_SetRemoteToLocal(bool enable)
        {
            return State(Send("SetRemoteToLocal", new { enable = enable ? 1 : 0 }));
        }

        /// <summary>
        /// 设备上的放音文件名，逗号分隔
        /// </summary>
        public static string Ws_GetPlayFile()
        {
            // Returns null on timeout, failure or missing content. The result is not an empty
            // list.
            return Content<string>(Send("GetPlayFile"));
        }

        /// <summary>
        /// 设备上的录音文件名，逗号分隔
        /// </summary>
        public static string Ws_GetRecordFile()
        {
            return Content<string>(Send("GetRecordFile"));
        }

        public static bool Ws_DeletePlayFile(string fileName)
        {
            return State(Send("DeletePlayFile", new { filename = fileName }));
        }

        public static bool Ws_DeleteRecordFile(string fileName)
        {
            return State(Send("DeleteRecordFile", new { filename = fileName }));
        }

        /// <summary>
        /// 上传放音文件（内容 Base64）
        /// </summary>
        public static bool Ws_SendPlayAudio(string fileName, string filePath)
        {
            try
            {
                // The whole file is read into memory and sent as one Base64 message with a 60 s
                // timeout. A missing or unreadable file returns false through the catch.
                return State(Send("SendPlayAudio", new { filename = fileName, content = Convert.ToBase64String(File.ReadAllBytes(filePath)) }, 60));
            }
            catch (Exception ex)
            {
                ex.WriteException();
                return false;
            }
        }

        /// <summary>
        /// 下载录音文件（应答内容 Base64）保存到 savePath
        /// </summary>
        public static bool Ws_RecvRecordAudio(string fileName, string savePath)
        {
            try
            {
                string content = Content<string>(Send("RecvRecordAudio", new { filename = fileName }, 60));
                // An empty or failed reply returns false, and no file is created.
                if (string.IsNullOrEmpty(content))
                {
                    return false;
                }
                // Overwrites any existing file at savePath. Content that is not valid Base64
                // throws FormatException, which the catch turns into false.
                File.WriteAllBytes(savePath, Convert.FromBase64String(content));
                return true;
            }
            catch (Exception ex)
            {
                ex.WriteException();
                return false;
            }
        }
    }
}
