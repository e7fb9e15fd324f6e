using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 本地 WebSocket 服务的指令（由 CommonExcute 同名方法转来），应答为 CommandResponse，
    /// data 为 ResultState，内容放在 dynamicdata
    /// </summary>
    public partial class ServerExcute
    {
        /// <summary>
        /// Every command reply goes through here so the client can match it by cid and
        /// invoke_command; devicename is null when arguments are missing.
        /// </summary>
        private static void Reply(WebSocketEcho clientApp, ClientResult clientResult, bool state, string message = null, object content = null)
        {
            clientApp.SendMessage(CommonExcute.ObjectToString(new ServerResult()
            {
                type = ReturnType.CommandResponse.ToString(),
                devicename = clientResult.arguments?.devicename,
                message = message,
                data = new ResultState() { invoke_command = clientResult.command, cid = clientResult.cid, state = state },
                dynamicdata = content
            }));
        }

        /// <summary>
        /// 已连接设备的完整信息
        /// </summary>
        internal static void GetDeviceFulInfo(WebSocketEcho clientApp, ClientResult clientResult)
        {
            // This checks the global connection flag, not a named device.
            if (!DeviceConnectedCheck(clientApp, clientResult))
            {
                return;
            }
            string name = clientResult.arguments?.devicename;
            // Works on a copy of DeviceList. A blank devicename returns every connected device,
            // and a name that matches none returns an empty list with state still true.
            Reply(clientApp, clientResult, true, null, Global.DeviceList.ToList().Where(t => string.IsNullOrWhiteSpace(name) || t.deviceName == name).Select(t => new
            {
                devicename = t.deviceName,
                devicetype = t.deviceType.ToString(),
                state = t.deviceWorkState.ToString(),
                ccid = t.CCID,
                simservice = t.SIMServiceName,
                phonenumber = t.PhoneNumber,
                enable = t.DeviceEnable,
                model = t.productInfo.model_name,
                hwversion = t.productInfo.hw_version,
                swversion = t.productInfo.sw_version
            }).ToList());
        }

        /// <summary>
        /// 已连接设备的设备名列表
        /// </summary>
        internal static void GetConnectCodes(WebSocketEcho clientApp, ClientResult clientResult)
        {
            Reply(clientApp, clientResult, true, null, Global.DeviceList.ToList().Select(t => t.deviceName).ToList());
        }

        /// <summary>
        /// 打开设备：未连接时重新查找设备，最多等30秒
        /// </summary>
        internal static void OpenDevice(WebSocketEcho clientApp, ClientResult clientResult)
        {
            DeviceInfo deviceInfo = null;
            // isOpen is false because the device does not have to be connected yet; only the name
            // is checked.
            if (!DeviceNameCheck(clientApp, clientResult, ref deviceInfo, false))
            {
                return;
            }
            string name = clientResult.arguments.devicename;
            // A search starts only when the device is missing and no search is already running, so
            // repeated OpenDevice calls do not start parallel searches.
            if (!Global.DeviceList.Any(t => t.deviceName == name) && !Global.IsOpenDeviceing)
            {
                Global.OpenDevice();
            }
            // Polls once a second for at most 30 × 1000 ms = 30 s, and blocks the handling task
            // for that time.
            for (int i = 0; i < 30 && !Global.DeviceList.Any(t => t.deviceName == name); i++)
            {
                Thread.Sleep(1000);
            }
            bool isOpen = Global.DeviceList.Any(t => t.deviceName == name);
            Reply(clientApp, clientResult, isOpen, isOpen ? null : $"{name} is not open");
        }

        /// <summary>
        /// 关闭设备（接口关闭，断开时不记录断开前状态）；断开回调把设备移出设备列表
        /// </summary>
        internal static void CloseDevice(WebSocketEcho clientApp, ClientResult clientResult)
        {
            DeviceInfo deviceInfo = null;
            if (!DeviceNameCheck(clientApp, clientResult, ref deviceInfo))
            {
                return;
            }
            // Set before closing so the disconnect callback sees an API close and skips saving the
            // pre-disconnect state.
            deviceInfo.IsAPICloseConnect = true;
            if (!CommonExcute.IsWsDevice(deviceInfo))
            {
                // SDK calls are serialized under SDKLock, the same lock SendDTMF takes below.
                lock (RealTimeState.SDKLock)
                {
                    CommonExcute.WriteLog($"Send CloseDevice_Multi({deviceInfo.deviceName})");
                    SmartPhoneBoxSDK.CloseDevice_Multi(deviceInfo.deviceName);
                    CommonExcute.WriteLog("Return CloseDevice_Multi");
                }
            }
            else
            {
                // A Ws device closes the shared WsMT7688 connection rather than one found by name;
                // if it is null nothing is closed, but the reply below still reports success.
                Global.WsMT7688?.Close();
            }
            // Replies without waiting for the disconnect callback.
            Reply(clientApp, clientResult, true);
        }

        /// <summary>
        /// 申请令牌：后续的 SendPasswordCode、SendDataCode、SendCancelCode 须带上该令牌
        /// </summary>
        internal static void SendRequestCode(WebSocketEcho clientApp, ClientResult clientResult)
        {
            DeviceInfo deviceInfo = null;
            if (!DeviceNameCheck(clientApp, clientResult, ref deviceInfo))
            {
                return;
            }
            lock (DevicePasswordLock)
            {
                // A new token replaces any unused earlier one, so only the latest request is
                // valid. The "N" format gives 32 hex digits with no hyphens.
                deviceInfo.WsDeviceEnableToken = Guid.NewGuid().ToString("N");
                Reply(clientApp, clientResult, true, null, deviceInfo.WsDeviceEnableToken);
            }
        }

        /// <summary>
        /// 禁用设备：password 为之后重新启用所需的密码
        /// </summary>
        internal static void SendPasswordCode(WebSocketEcho clientApp, ClientResult clientResult)
        {
            CodeExcute(clientApp, clientResult, deviceInfo =>
            {
                // An empty password is refused here, because SendCancelCode accepts any value when
                // no password is stored.
                if (string.IsNullOrEmpty(clientResult.arguments.password))
                {
                    return "password is null";
                }
                deviceInfo.TempDeivceEnablePassword = clientResult.arguments.password;
                deviceInfo.DeviceEnable = false;
                return null;
            });
        }

        /// <summary>
        /// 设置外呼密码：之后通过本服务外呼须带上该密码，为空则取消
        /// </summary>
        internal static void SendDataCode(WebSocketEcho clientApp, ClientResult clientResult)
        {
            CodeExcute(clientApp, clientResult, deviceInfo =>
            {
                // Null or empty clears the dial password, and Dial then needs none.
                deviceInfo.TempDeviceDialPassword = clientResult.arguments.password;
                return null;
            });
        }

        /// <summary>
        /// 取消禁用：password 须与禁用时的密码相同
        /// </summary>
        internal static void SendCancelCode(WebSocketEcho clientApp, ClientResult clientResult)
        {
            CodeExcute(clientApp, clientResult, deviceInfo =>
            {
                // With no stored password, any value, including none, re-enables the device.
                if (!string.IsNullOrEmpty(deviceInfo.TempDeivceEnablePassword) && deviceInfo.TempDeivceEnablePassword != clientResult.arguments.password)
                {
                    return "password error";
                }
                deviceInfo.TempDeivceEnablePassword = null;
                deviceInfo.DeviceEnable = true;
                return null;
            });
        }

        /// <summary>
        /// 校验设备与令牌后执行，令牌用一次即作废；excute 返回错误信息，null 为成功
        /// </summary>
        private static void CodeExcute(WebSocketEcho clientApp, ClientResult clientResult, Func<DeviceInfo, string> excute)
        {
            DeviceInfo deviceInfo = null;
            if (!DeviceNameCheck(clientApp, clientResult, ref deviceInfo))
            {
                return;
            }
            lock (DevicePasswordLock)
            {
                // This is the default, so a token mismatch is reported as "token error" and excute
                // is never run.
                string error = "token error";
                // An empty stored token never matches, so SendRequestCode must come first.
                if (!string.IsNullOrEmpty(deviceInfo.WsDeviceEnableToken) && deviceInfo.WsDeviceEnableToken == clientResult.arguments.token)
                {
                    // Cleared before excute runs, so the token is spent even when excute returns
                    // an error such as "password is null".
                    deviceInfo.WsDeviceEnableToken = null;
                    error = excute(deviceInfo);
                }
                CommonExcute.WriteLog($"[{deviceInfo.deviceName}] {clientResult.command} {error ?? "ok"}");
                // The reply is sent inside the lock, so it cannot interleave with a concurrent
                // SendRequestCode for the same token.
                Reply(clientApp, clientResult, error == null, error);
            }
        }

        /// <summary>
        /// 其他指令交给设备执行：Dial、HangUp、Answer、SendSMS、SendDTMF
        /// </summary>
        internal static void Operation(WebSocketEcho clientApp, ClientResult clientResult)
        {
            DeviceInfo deviceInfo = null;
            // The global connection check comes first; a failing check has already sent its own
            // reply.
            if (!DeviceConnectedCheck(clientApp, clientResult) || !DeviceNameCheck(clientApp, clientResult, ref deviceInfo))
            {
                return;
            }
            string number = clientResult.arguments.number;
            string content = clientResult.arguments.content;
            bool state = false;
            string message = null;
            switch (clientResult.command)
            {
                case "Dial":
                    // The dial password applies only when one was set through SendDataCode.
                    if (!string.IsNullOrEmpty(deviceInfo.TempDeviceDialPassword) && deviceInfo.TempDeviceDialPassword != clientResult.arguments.password)
                    {
                        message = "password error";
                        break;
                    }
                    // Required by the ref parameter of CommDial; its value is not used here.
                    int timeCount = 0;
                    //服务请求不在本机弹提示框，未通过检查直接应答false
                    state = CommonExcute.CheckDeviceEnable(deviceInfo, false) && CommonExcute.CommDial(deviceInfo, number, ref timeCount, false, false);
                    break;
                case "HangUp":
                    state = CommonExcute.CommHangUp(deviceInfo);
                    break;
                case "Answer":
                    state = CommonExcute.CommAnswer(deviceInfo);
                    break;
                case "SendSMS":
                    // A blank number or empty content gives false with no message. SendSMS's
                    // result is not checked, so true means the message was handed over, not
                    // delivered.
                    state = !string.IsNullOrWhiteSpace(number) && !string.IsNullOrEmpty(content) && CommonExcute.CheckDeviceEnable(deviceInfo, false);
                    if (state)
                    {
                        CommonExcute.SendSMS(deviceInfo, number, content);
                    }
                    break;
                case "SendDTMF":
                    state = !string.IsNullOrEmpty(content);
                    if (state && CommonExcute.IsWsDevice(deviceInfo))
                    {
                        state = WsCommonExcute.Ws_SendDTMF(content);
                    }
                    else if (state)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            // Each character is sent as its ASCII byte, e.g. "12#" sends 0x31,
                            // 0x32, 0x23, and non-ASCII characters become '?'. With &=, one failed
                            // key turns the reply false, but the remaining keys are still sent.
                            foreach (byte key in Encoding.ASCII.GetBytes(content))
                            {
                                state &= SmartPhoneBoxSDK.SendDTMF_Multi(deviceInfo.deviceName, key);
                            }
                        }
                    }
                    break;
                default:
                    // Commands that no case above handles end here with state false.
                    message = $"{clientResult.command} is not supported";
                    break;
            }
            Reply(clientApp, clientResult, state, message);
        }
    }
}
