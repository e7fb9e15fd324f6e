/*
 * Moves a call on a device with an audio switch from automated prompts to a human operator, and
 * each step runs on a background task. ExcutePlayAISwitch stops the device's transfer prompt, its
 * artificial ring and any audio still playing on it. It then selects the switch channel whose
 * configured interface name matches the device, routes the headset to that channel and marks the
 * call notice as manual. ExcutePlayAISwitch takes no turn: it runs for whichever device it is
 * given. ExcuteProcessAndMonitor instead queues a device for its turn. It counts down the
 * configured wait and calls TransferArtificial as soon as no device in Global.DeviceList is
 * transferring. If the wait runs out, it plays a failure prompt and hangs up. Both methods read
 * the shared Global.PeripheralStateInfo settings and hold RealTimeState.SDKLock around their SDK
 * calls.
 */
using SmartPhoneBoxApp.View;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Media;
using WpfUIKit.Controls;
using static SmartPhoneBoxApp.Common.Global;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        #region ExcutePlayAISwitch 停止提示音频并切换到人工通道
        /// <summary>
        /// 停止提示音频并切换到人工通道
        /// </summary>
        /// <param name="model">转接人工的设备</param>
        /// <param name="nowPhoneNotice">当前通话提醒窗口</param>
        /// <returns></returns>
        public static Task ExcutePlayAISwitch(DeviceInfo model, SmartPhoneBoxApp.View.PhoneNotice nowPhoneNotice)
        {
            // The whole sequence runs on a background task, so the caller gets a Task back at
            // once. The caller must wait on it to know when the channel switch and state updates
            // are done. An exception thrown inside ends the task and is stored in it rather than
            // reaching the caller directly.
            return Task.Factory.StartNew(() =>
            {
                #region 停止提示音频并切换到人工通道
                #region 停止输出音频

                // The three stop calls run unconditionally, even for an idle or hung-up device.
                // The channel switching below is guarded by call state.
                TransferAudioStop(model);
                ArtificialRingStop(model);
                CommonExcute.StopAudioByDeviceInfo(model);
                #endregion
                #region 切换通道
                // isSwitch holds the SDK's answer only for the log and nothing later reads it. It
                // stays false when no interface name matches.
                bool isSwitch = false;
                // Switching applies only when the audio switch is connected and enabled and the
                // call is still live. A device in IDLE or HANGUP skips this block.
                if (Global.IsASConnected && Global.PeripheralStateInfo.asisenable
                    && model.deviceWorkState != DeivceWorkState.IDLE
                    && model.deviceWorkState != DeivceWorkState.HANGUP)
                {
                    #region 把远端的音频切换出来
                    // The device name is compared with the three configured interface names in
                    // order, so if a name were configured twice the first match wins. Interface
                    // one maps to channel 0, two to 1 and three to 2.
                    if (Global.PeripheralStateInfo.interfaceone == model.deviceName) // 通道1
                    {
                        CommonExcute.WriteLog(string.Format("Send AudioSwich_SetCurChannel(0)"));
                        isSwitch = SmartPhoneBoxSDK.AudioSwich_SetCurChannel(0);
                        // CurrASState is set to the requested channel whether or not the SDK call
                        // returned true. It reflects the last request, not a confirmed hardware
                        // state.
                        CurrASState = 0;

                        CommonExcute.WriteLog("Return AudioSwich_SetCurChannel " + isSwitch);
                    }
                    else if (Global.PeripheralStateInfo.interfacetwo == model.deviceName) // 通道2
                    {
                        CommonExcute.WriteLog(string.Format("Send AudioSwich_SetCurChannel(1)"));

                        isSwitch = SmartPhoneBoxSDK.AudioSwich_SetCurChannel(1);
                        CurrASState = 1;

                        CommonExcute.WriteLog("Return AudioSwich_SetCurChannel " + isSwitch);
                    }
                    else if (Global.PeripheralStateInfo.interfacethree == model.deviceName) // 通道3
                    {
                        CommonExcute.WriteLog(string.Format("Send AudioSwich_SetCurChannel(2)"));
                        isSwitch = SmartPhoneBoxSDK.AudioSwich_SetCurChannel(2);
                        CurrASState = 2;

                        CommonExcute.WriteLog("Return AudioSwich_SetCurChannel " + isSwitch);
                    }
                    else
                    {
                        // With no matching interface, no channel is selected and CurrASState keeps
                        // its previous value. The rest of the method still runs.
                        CommonExcute.WriteLog(string.Format("[{0}] 没有设置通道,转接人工无法切换通道", model.deviceName));
                    }
                    #endregion
                }
                #endregion

                #region 切换音频-避免通话时话术冲突2
                // This headset routing has no connection or call-state guard, so it runs even when
                // the audio switch is off or the call has already ended.
                if (!CommonExcute.IsWsDevice(model))
                {
                    #region 本地服务端,切换音频
                    // The native call is made under SDKLock, the same lock ExcuteProcessAndMonitor
                    // takes before hanging up, so it cannot overlap with other SDK calls that lock
                    // this object.
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},1)", model.deviceName));
                        // The device name and the value 1 are passed through as given, and the
                        // result is only logged.
                        var ret = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(model.deviceName, 1);
                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + ret);
                    }
                    #endregion
                }
                else
                {
                    #region 远端服务端,还是要切换到本地服务端
                    // For devices that IsWsDevice reports true for, no local SDK call is made and
                    // Ws_SetLocalToRemote(true) is called instead.
                    WsCommonExcute.Ws_SetLocalToRemote(true);
                    #endregion
                }
                #endregion

                #region 当通话中状态时
                // The device state is read again here. A call that hung up during the switching
                // above keeps its old label, and with no notice window passed in, no label is
                // touched.
                if (nowPhoneNotice != null
                    && model.deviceWorkState != DeivceWorkState.IDLE
                    && model.deviceWorkState != DeivceWorkState.HANGUP)
                {
                    // The label text comes from the localized string named rengongmoshi.
                    nowPhoneNotice.viewModel.TransferState = CommonExcute.GetStringByName("rengongmoshi");
                }
                #endregion

                #region 开启AI
                // TaskID is reset to "0" under the same three conditions as the channel switch,
                // checked again at this point.
                if (Global.PeripheralStateInfo.asisenable
                    && Global.IsASConnected
                    && model.deviceWorkState != DeivceWorkState.IDLE
                    && model.deviceWorkState != DeivceWorkState.HANGUP)
                {
                    model.TaskID = "0";
                }
                #endregion
                #endregion
            });
        }
        #endregion

        #region ExcuteProcessAndMonitor 执行过程实时监控等待转人工操作
        /// <summary>
        /// 执行过程实时监控等待转人工操作
        /// </summary>
        /// <param name="model">等待转接人工的设备</param>
        /// <param name="nowPhoneNotice">当前通话提醒窗口</param>
        /// <param name="model1">正在转接人工的设备</param>
        /// <param name="notWait"></param>
        /// <param name="isForce"></param>
        /// <returns></returns>
        public static Task ExcuteProcessAndMonitor(DeviceInfo model, SmartPhoneBoxApp.View.PhoneNotice nowPhoneNotice, DeviceInfo model1, bool notWait = false, bool isForce = false)
        {
            // Runs on a background task. A caller that does not wait on it lets the countdown, the
            // hand-off or the hang-up happen later on its own.
            return Task.Factory.StartNew(() =>
            {
                #region 执行过程实时监控等待转人工操作
                // Without a connected and enabled audio switch nothing is waited for or played;
                // only the log line in the else branch is written.
                if (Global.IsASConnected && Global.PeripheralStateInfo.asisenable)
                {
                    int waittime = 0;
                    string fileName = "";

                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.waittime))
                    {
                        // waittime is the number of one-second passes through the loop below. An
                        // empty or whitespace setting leaves it at 0. A value Convert.ToInt32
                        // cannot parse throws inside the task and ends it before the waiting
                        // prompt starts.
                        waittime = Convert.ToInt32(Global.PeripheralStateInfo.waittime);
                    }
                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.waittransferaudio))
                    {
                        // The waiting prompt starts on its own task so the countdown below runs
                        // while it plays. That task is not awaited, so it may still be starting
                        // when the loop makes its first check.
                        Task.Factory.StartNew(() =>
                        {
                            // 播放等待转接提示音频
                            OutCallAudioStop(model);
                            int duration = 0;
                            // The path is relative to the SoftwareAudio folder. For example, a
                            // setting of wait.wav gives SoftwareAudio\wait.wav.
                            fileName = string.Format("{0}\\{1}", "SoftwareAudio", Global.PeripheralStateInfo.waittransferaudio);
                            CommonExcute.PlayAudioByDeviceInfo(model, fileName, ref duration);
                        });
                    }

                    // Each pass shows the remaining seconds, sleeps one second, then checks. With
                    // waittime 3 the label shows [3s], [2s], [1s] and the log counts 1, 2, 3. With
                    // waittime 0 the loop is skipped and the timeout path below runs at once.
                    for (int i = 0; i < waittime; i++)
                    {
                        if (nowPhoneNotice != null)
                        {
                            nowPhoneNotice.viewModel.TransferState = string.Format("{0}[{1}s]", CommonExcute.GetStringByName("dengdaizhuanjie"), waittime - i);
                        }
                        Thread.Sleep(1000);
                        CommonExcute.WriteLog(string.Format("[{0}] 等待转接人工[{1}]", model.deviceName, i + 1));
                        // The device keeps waiting only while it is not itself transferring and
                        // its call is still live. Otherwise the task returns with no timeout
                        // prompt and no hang-up.
                        if (model.isTransfer == false && model.deviceWorkState != DeivceWorkState.HANGUP && model.deviceWorkState != DeivceWorkState.IDLE)
                        {
                            // model1 is overwritten with the first device that is currently
                            // transferring, so it no longer holds the argument. When the loop ran
                            // at least once, the timeout log below prints this last value.
                            model1 = Global.DeviceList.FirstOrDefault(t => t.isTransfer == true);
                            if (model1 == null)
                            {
                                CommonExcute.StopAudioByDeviceInfo(model);
                                // Only when no device in Global.DeviceList is transferring does
                                // this device's audio stop and the hand-off go through
                                // TransferArtificial. notWait and isForce are passed on unchanged,
                                // and the task then ends.
                                TransferArtificial(model, notWait, isForce);
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // This point is reached only when a device was transferring at every check, or
                    // when the wait was 0. The call-log entry for this device is looked up by
                    // device name, created and added if absent, and then given the configured
                    // remark.
                    SaveCallLogInfo callog = Global.SaveCallLogInfoList.FirstOrDefault(t => t.devicename == model.deviceName);
                    if (callog == null)
                    {
                        callog = new SaveCallLogInfo() { devicename = model.deviceName };
                        Global.SaveCallLogInfoList.Add(callog);
                    }
                    callog.remark = Global.PeripheralStateInfo.remark;

                    CommonExcute.WriteLog(string.Format("[{0}] 转接人工 [{1}]已超过等待转接时间无法转接 WaitTime = [{2}]", model1.deviceName, model.deviceName, waittime));
                    int duration1 = 0;
                    // duration1 is filled by PlayAudioByDeviceInfo and later passed to
                    // Thread.Sleep, which takes milliseconds. With no failure prompt configured it
                    // stays 0 and the hang-up follows at once.
                    if (!string.IsNullOrWhiteSpace(Global.PeripheralStateInfo.waittransfererroraudio))
                    {
                        fileName = string.Format("{0}\\{1}", "SoftwareAudio", Global.PeripheralStateInfo.waittransfererroraudio);
                        CommonExcute.PlayAudioByDeviceInfo(model, fileName, ref duration1);

                    }
                    if (nowPhoneNotice != null)
                    {
                        nowPhoneNotice.viewModel.TransferState = string.Empty;
                    }
                    // Sleeping for the prompt's duration lets the failure message play out before
                    // the line is hung up. The countdown label has already been cleared by this
                    // point.
                    Thread.Sleep(duration1);
                    // The hang-up takes the same SDKLock as the headset routing in
                    // ExcutePlayAISwitch.
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.CommHangUp(model);
                    }
                }
                else
                {
                    // This branch only writes the log: no audio is played, no label changes and
                    // there is no hang-up.
                    CommonExcute.WriteLog(string.Format("[{0}] 正在人工 [{1}]无法转接", model1.deviceName, model.deviceName));
                }
                #endregion
            });
        }
        #endregion
    }
}
