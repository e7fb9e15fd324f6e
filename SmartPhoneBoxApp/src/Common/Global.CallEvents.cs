using NAudio.Wave;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// SDK回调：设备上报的通话状态、按键、短信、调试信息和断开
    /// </summary>
    public partial class Global
    {
        /// <summary>
        /// 设备消息回调(DeviceNotifyCallBack_Multi)。pMsg 指向与 msgType 对应的结构，只在回调期间有效，
        /// 所以先读出，再交给设备自己的队列按顺序处理
        /// </summary>
        private static void DeviceReturnMessage(string deviceIndex, byte msgType, ref IntPtr pMsg)
        {
            try
            {
                IntPtr msg = pMsg;
                DeviceInfo device = DeviceList.FirstOrDefault(t => t.deviceName == deviceIndex);
                switch ((REPORT_CMD_E)msgType)
                {
                    case REPORT_CMD_E.CMD_REPORT_CALL_OUTGOING:
                    case REPORT_CMD_E.CMD_REPORT_CALL_RINGBACK:
                    case REPORT_CMD_E.CMD_REPORT_CALL_INCOMING:
                    case REPORT_CMD_E.CMD_REPORT_CALL_CONNECTED:
                    case REPORT_CMD_E.CMD_REPORT_CALL_HANGUP:
                    case REPORT_CMD_E.CMD_REPORT_CALL_IDLE:
                        // The number is read here, not inside the queued task, because the task
                        // runs later. A null pointer gives a null number, which NewCall replaces
                        // with OutNumber for outgoing calls.
                        string number = msg == IntPtr.Zero ? null : ((CallInfo_t)Marshal.PtrToStructure(msg, typeof(CallInfo_t))).number;
                        // The cast assumes REPORT_CMD_E and CMDCallState use the same numbers for
                        // these six messages, because CallStateChanged switches on CMDCallState
                        // values.
                        CMDCallState state = (CMDCallState)msgType;
                        // Call states go through the device's own queue so each device handles
                        // them in arrival order. An unknown deviceIndex leaves device null, and
                        // the event is dropped.
                        device?.streamTask.AddTask(() => CallStateChanged(device, state, number));
                        break;
                    case REPORT_CMD_E.CMD_REPORT_CALL_DTMF:
                        string key = msg == IntPtr.Zero ? string.Empty : ((char)Marshal.ReadByte(msg)).ToString();
                        device?.streamTask.AddTask(() => DtmfReceived(device, key));
                        break;
                    case REPORT_CMD_E.CMD_REPORT_NEW_SMS_INCOMING:
                        CommonExcute.WriteLog($"[{deviceIndex}] 收到新短信");
                        // SMS reading runs on the thread pool rather than the device queue. A null
                        // device only refreshes the unread count.
                        Task.Factory.StartNew(() => ReadNewSMS(device));
                        break;
                    case REPORT_CMD_E.CMD_REPORT_TRACE:
                        TraceReport_t trace = (TraceReport_t)Marshal.PtrToStructure(msg, typeof(TraceReport_t));
                        CommonExcute.WriteLog($"[{deviceIndex}] Trace [{_get_trace_mod_string((TRACE_MOD_E)trace.mod_id)}] [{_get_trace_level_string((TRACE_LEVEL_E)trace.level)}] {trace.content}");
                        break;
                    case REPORT_CMD_E.CMD_CONTROL_BOOTUP_STATE_REPORT:
                        // Boot state and signal are only kept for the currently selected device.
                        // Reports from other devices are read and discarded.
                        if (device != null && device == DeviceInfo)
                        {
                            DeviceBootUpState = (BOOTUP_STATE_E)Marshal.ReadByte(msg);
                        }
                        break;
                    case REPORT_CMD_E.CMD_QUERY_SIGNAL_STRENGTH_LEVEL:
                        Signallevel signal = (Signallevel)Marshal.PtrToStructure(msg, typeof(Signallevel));
                        if (device != null && device == DeviceInfo)
                        {
                            // level[0] is SIM1 and level[1] is SIM2.
                            Sim1GignalValue = signal.level[0];
                            Sim2GignalValue = signal.level[1];
                        }
                        break;
                    case REPORT_CMD_E.CMD_CONTROL_SIM_CB_UPDATE_STATE:
                        if (device != null)
                        {
                            device.CBState = ((SIMCBState)Marshal.PtrToStructure(msg, typeof(SIMCBState))).state;
                        }
                        break;
                    case REPORT_CMD_E.CMD_REPORT_LAST_CALL_RECORD:
                        CallRecord_t record = (CallRecord_t)Marshal.PtrToStructure(msg, typeof(CallRecord_t));
                        CommonExcute.WriteLog($"[{deviceIndex}] LastCallRecord [{CommonExcute.ObjectToString(record)}]");
                        SendWsState(ReturnType.CallRecordLast, deviceIndex, record);
                        break;
                    case REPORT_CMD_E.CMD_REPORT_DEVICE_DISCONNECTED_REPORT:
                        CommonExcute.WriteLog($"[{deviceIndex}] 设备断开");
                        if (device != null)
                        {
                            DeviceUnConnection(device, phoneNoticeList.FirstOrDefault(t => t.deviceInfo == device));
                        }
                        break;
                    default:
                        CommonExcute.WriteLog($"[{deviceIndex}] DeviceReturnMessage msgType = [{msgType}]");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so none leaves this SDK callback.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 通话状态变化：更新设备状态和界面，并在接通、挂机时启停铃声、放音、录音、AI和写通话记录
        /// </summary>
        private static void CallStateChanged(DeviceInfo excuteDeviceInfo, CMDCallState state, string number)
        {
            try
            {
                DeviceCallState callState = DeviceCallStateList.FirstOrDefault(t => t.deviceInfo?.deviceName == excuteDeviceInfo.deviceName);
                AutoCallState autoCall = AutoCallList.FirstOrDefault(t => t.deviceInfo?.deviceName == excuteDeviceInfo.deviceName);
                //自动修复的拨号测试(AutoRepairViewModel.DialTest)等待的结果：接通为1，未接通为0
                CallRepairModel repair = CallRepairList.FirstOrDefault(t => t.deviceName == excuteDeviceInfo.deviceName);
                // inCall is taken before the switch overwrites deviceWorkState. The hangup branch
                // relies on it so that the second HANGUP/IDLE report, which arrives with the state
                // already HANGUP, does not end the call a second time.
                bool inCall = excuteDeviceInfo.deviceWorkState != DeivceWorkState.IDLE && excuteDeviceInfo.deviceWorkState != DeivceWorkState.HANGUP;
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 通话状态 [{state}] number=[{number}] 原状态[{excuteDeviceInfo.deviceWorkState}]");
                // Every report is pushed, including repeats that return early below.
                SendWsState(ReturnType.RealTimeState, excuteDeviceInfo.deviceName, new { state = (int)state, number });
                string stateName = null;
                switch (state)
                {
                    case CMDCallState.CMD_CONTROL_CALL_OUTGOING:
                        NewCall(excuteDeviceInfo, callState, number, true);
                        excuteDeviceInfo.deviceWorkState = DeivceWorkState.OUTGOING;
                        stateName = "zhengzaihuchu";
                        if (AISetStateInfo.AIEnable && AISetStateInfo.RecognCallFront == true)
                        {
                            Task.Factory.StartNew(() => SpeechRecognStart(excuteDeviceInfo));
                        }
                        if (ConfigInfo.OutCallNoticeEnable == true)
                        {
                            ScreenPopupManage.ScreenPopup(excuteDeviceInfo.deviceIndex, excuteDeviceInfo.PhoneNumber);
                        }
                        break;
                    case CMDCallState.CMD_CONTROL_CALL_RINGBACK:
                        excuteDeviceInfo.deviceWorkState = DeivceWorkState.RINGBACK;
                        stateName = "zhenlingzhong";
                        break;
                    case CMDCallState.CMD_CONTROL_CALL_INCOMING:
                        // A repeated INCOMING report is ignored. Otherwise NewCall would reset
                        // this call's data and the popup and ring audio would start again.
                        if (excuteDeviceInfo.deviceWorkState == DeivceWorkState.INCOMING)
                        {
                            return;
                        }
                        NewCall(excuteDeviceInfo, callState, number, false);
                        excuteDeviceInfo.deviceWorkState = DeivceWorkState.INCOMING;
                        stateName = "huru";
                        // This check must follow NewCall, which sets PhoneNumber. A blacklisted
                        // caller is hung up before any ring audio, popup or auto answer.
                        if (IsHmdNumber(excuteDeviceInfo.PhoneNumber, true))
                        {
                            CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 黑名单来电挂断 [{excuteDeviceInfo.PhoneNumber}]");
                            CommonExcute.CommHangUp(excuteDeviceInfo);
                            break;
                        }
                        if (ConfigInfo.IsInCallAudioEnable == true)
                        {
                            InCallAudioStart(excuteDeviceInfo);
                        }
                        if (ConfigInfo.InCallNoticeEnable == true)
                        {
                            ScreenPopupManage.ScreenPopup(excuteDeviceInfo.deviceIndex, excuteDeviceInfo.PhoneNumber);
                        }
                        // Auto answer takes precedence. The message feature only starts when auto
                        // answer is off.
                        if (ConfigInfo.IsInCallAutoAnswer == true)
                        {
                            Task.Factory.StartNew(() => CommonExcute.CommAnswer(excuteDeviceInfo));
                        }
                        else if (ConfigInfo.PhoneMessageEnable == true)
                        {
                            PhoneMessageStart(excuteDeviceInfo);
                        }
                        break;
                    case CMDCallState.CMD_CONTROL_CALL_CONNECTED:
                        // A repeated CONNECTED report is ignored so that recording, playback and
                        // the talk timer are not started twice.
                        if (excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                        {
                            return;
                        }
                        excuteDeviceInfo.deviceWorkState = DeivceWorkState.CONNECTED;
                        stateName = "tonghuazhong";
                        if (repair != null)
                        {
                            repair.type = 1;
                            repair.isReturn = true;
                        }
                        CallConnected(excuteDeviceInfo, callState, autoCall);
                        break;
                    default:
                        // Only HANGUP and IDLE reach this branch, because DeviceReturnMessage
                        // forwards just the six call states.
                        excuteDeviceInfo.deviceWorkState = state == CMDCallState.CMD_CONTROL_CALL_HANGUP ? DeivceWorkState.HANGUP : DeivceWorkState.IDLE;
                        stateName = state == CMDCallState.CMD_CONTROL_CALL_HANGUP ? "guaduan" : "kongxian";
                        //挂机会上报两次，只处理通话中的那一次
                        if (inCall)
                        {
                            // A result of 1 already set on connect is kept. Only a call that never
                            // connected reports 0 at hangup.
                            if (repair != null && !repair.isReturn)
                            {
                                repair.type = 0;
                                repair.isReturn = true;
                            }
                            CallEnded(excuteDeviceInfo, callState, autoCall);
                        }
                        break;
                }
                // When a branch returns early, the view is not updated. Without a call state row,
                // the view is never updated.
                if (callState != null)
                {
                    callState.state = CommonExcute.GetStringByName(stateName);
                    UpdateCallStateView(excuteDeviceInfo, callState);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 新通话开始(呼出或呼入)时重置本次通话的数据
        /// </summary>
        private static void NewCall(DeviceInfo excuteDeviceInfo, DeviceCallState callState, string number, bool isPhoneOut)
        {
            excuteDeviceInfo.IsPhoneOut = isPhoneOut;
            // An outgoing report with a blank number falls back to OutNumber. Incoming calls keep
            // whatever was reported, including null.
            excuteDeviceInfo.PhoneNumber = string.IsNullOrWhiteSpace(number) && isPhoneOut ? excuteDeviceInfo.OutNumber : number;
            // This format must stay identical to the one CallEnded writes to calllog.answertime.
            // UpdateCallLogRemark finds the row by comparing answertime with this dialTime string.
            excuteDeviceInfo.dialTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            excuteDeviceInfo.IsBusy = true;
            excuteDeviceInfo.isTransfer = false;
            // A TalkID assigned beforehand is kept. Otherwise a new GUID is used in "N" form, 32
            // hex digits without hyphens.
            excuteDeviceInfo.ConstTalkID = string.IsNullOrWhiteSpace(excuteDeviceInfo.TalkID) ? Guid.NewGuid().ToString("N") : excuteDeviceInfo.TalkID;
            excuteDeviceInfo.WebAutoRecordErrorType = 0;
            excuteDeviceInfo.AIDialogResult = string.Empty;
            excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
            excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
            excuteDeviceInfo.CallRecognSignList = new List<string>();
            // Each device keeps exactly one entry, for the current call, and null entries are
            // dropped at the same time. CallEnded and DtmfReceived look it up by device name.
            SaveCallLogInfoList.RemoveAll(t => t == null || t.devicename == excuteDeviceInfo.deviceName);
            SaveCallLogInfoList.Add(new SaveCallLogInfo() { devicename = excuteDeviceInfo.deviceName, deviceInfo = excuteDeviceInfo });
            if (callState != null)
            {
                StopTalkTimer(callState);
                callState.type = CommonExcute.GetStringByName(isPhoneOut ? "huchu" : "huru");
                callState.phone = excuteDeviceInfo.PhoneNumber;
                callState.startTime = string.Empty;
                callState.talkTime = 0;
                callState.isCall = false;
            }
        }

        /// <summary>
        /// 通话接通
        /// </summary>
        private static void CallConnected(DeviceInfo excuteDeviceInfo, DeviceCallState callState, AutoCallState autoCall)
        {
            if (callState != null)
            {
                callState.isCall = true;
                callState.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                StartTalkTimer(excuteDeviceInfo, callState);
            }
            if (!excuteDeviceInfo.IsPhoneOut)
            {
                InCallAudioStop(excuteDeviceInfo);
            }
            Task.Factory.StartNew(() => SetVolume(excuteDeviceInfo, true));
            // RealTimeState.SDKLock serialises this SDK call with other SDK calls. WS devices are
            // not switched to the headset.
            if (ConfigInfo.IsMonitor == true && !CommonExcute.IsWsDevice(excuteDeviceInfo))
            {
                lock (RealTimeState.SDKLock)
                {
                    CommonExcute.WriteLog($"Send SetAudioEnable_Channel_To_Headset_Multi({excuteDeviceInfo.deviceName},1)");
                    bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(excuteDeviceInfo.deviceName, 1);
                    CommonExcute.WriteLog("Return SetAudioEnable_Channel_To_Headset_Multi " + ret);
                }
            }
            // Recording needs both the configured flag and IsCallOutRecord/IsCallInRecord for the
            // call's direction.
            if ((excuteDeviceInfo.IsPhoneOut && ConfigInfo.OutCallRecord == true && IsCallOutRecord) || (!excuteDeviceInfo.IsPhoneOut && ConfigInfo.InCallRecord == true && IsCallInRecord))
            {
                NewRecordStart(excuteDeviceInfo, excuteDeviceInfo.PhoneNumber, excuteDeviceInfo.IsPhoneOut);
            }
            WebAutoNewRecordStart(excuteDeviceInfo, excuteDeviceInfo.PhoneNumber, excuteDeviceInfo.IsPhoneOut);
            if (!excuteDeviceInfo.IsPhoneOut && ConfigInfo.IsInCallPlayEnable == true)
            {
                InCallPlayStart(excuteDeviceInfo);
            }
            if (excuteDeviceInfo.IsPhoneOut && ConfigInfo.IsOutCallAudioEnable == true)
            {
                OutCallAudioStart(excuteDeviceInfo);
            }
            if (autoCall != null && autoCall.isStartAutoCall && IVRWaitTimeExcute(autoCall))
            {
                IVRMaxTimeExcute(autoCall, excuteDeviceInfo);
                WaitHangUp(autoCall);
            }
            //接通后的AI识别：从主流程开始
            if ((AISetStateInfo.AIEnable && AISetStateInfo.RecognCallLast == true) || WebAIConfigInfo?.Enable == true)
            {
                Task.Factory.StartNew(() =>
                {
                    SpeechRecognStart(excuteDeviceInfo);
                    // A main action for the call's direction is preferred, with any main action as
                    // the fallback.
                    SpeechRegcognAction mainAction = CurrSpeechRegcognActionList.FirstOrDefault(t => t.ismainaction && (excuteDeviceInfo.IsPhoneOut ? t.iscallout : t.iscallin))
                        ?? CurrSpeechRegcognActionList.FirstOrDefault(t => t.ismainaction);
                    if (AISetStateInfo.AIEnable && excuteDeviceInfo.AIRunEnable && mainAction != null)
                    {
                        excuteDeviceInfo.MainActionName = mainAction.name;
                        PlaySpeechRegcognActionAudio(excuteDeviceInfo, mainAction.name, false, true, false, false, true);
                    }
                });
            }
            else if (excuteDeviceInfo.AIRunEnable)
            {
                SpeechRecognStop(excuteDeviceInfo);
            }
            PhoneNotice notice = phoneNoticeList.FirstOrDefault(t => t.deviceInfo == excuteDeviceInfo);
            if (notice != null)
            {
                notice.viewModel.AnswerEnable = false;
                // Invoke runs the view model call on the UI thread and blocks this queue until it
                // finishes.
                Application.Current.Dispatcher.Invoke(() => notice.viewModel.CallStart());
            }
        }

        /// <summary>
        /// 通话结束：停止所有放音、录音和识别，写通话记录并上传
        /// </summary>
        private static void CallEnded(DeviceInfo excuteDeviceInfo, DeviceCallState callState, AutoCallState autoCall)
        {
            DateTime endTime = DateTime.Now;
            // If dialTime does not parse, the call start falls back to the end time, giving a
            // ringtime of 0.
            DateTime startTime = CommonExcute.StringIsDateTime(excuteDeviceInfo.dialTime) ? Convert.ToDateTime(excuteDeviceInfo.dialTime) : endTime;
            bool answered = callState != null && callState.isCall;
            // Times are taken as dial start, answer and end. For example, dialled 10:00:00,
            // answered 10:00:12 and ended 10:02:00 gives ringtime 12 and talktime 108. An
            // unanswered call gets talktime "0" and a ringtime from dial to end.
            DateTime answerTime = answered ? Convert.ToDateTime(callState.startTime) : endTime;
            if (callState != null)
            {
                StopTalkTimer(callState);
                callState.isCall = false;
            }
            InCallAudioStop(excuteDeviceInfo, true);
            InCallPlayStop(excuteDeviceInfo);
            OutCallAudioStop(excuteDeviceInfo);
            if (excuteDeviceInfo.isTransfer)
            {
                ArtificialRingStop(excuteDeviceInfo);
                TransferAudioStop(excuteDeviceInfo);
            }
            SpeechRecognStop(excuteDeviceInfo);
            NewRecordStop(excuteDeviceInfo);
            WebAutoNewRecordStop(excuteDeviceInfo);
            Task.Factory.StartNew(() => SetVolume(excuteDeviceInfo));

            // An empty SaveCallLogInfo stands in when no entry exists, so the row gets default
            // transfer, dtmf and record fields.
            SaveCallLogInfo saveInfo = SaveCallLogInfoList.FirstOrDefault(t => t?.devicename == excuteDeviceInfo.deviceName) ?? new SaveCallLogInfo();
            string number = excuteDeviceInfo.PhoneNumber ?? string.Empty;
            // The hangup SMS needs a number and content. HangUpSMSLast applies to answered calls,
            // HangUpSMSFront to unanswered ones.
            if (!string.IsNullOrWhiteSpace(number) && !string.IsNullOrWhiteSpace(ConfigInfo.HangUpSMSContent)
                && ((answered && ConfigInfo.HangUpSMSLast == true) || (!answered && ConfigInfo.HangUpSMSFront == true)))
            {
                Task.Factory.StartNew(() => CommonExcute.SendSMS(excuteDeviceInfo, number, ConfigInfo.HangUpSMSContent));
            }
            CallType callType = excuteDeviceInfo.IsPhoneOut ? (answered ? CallType.CallOut : CallType.CallOutWithNoAnswer) : (answered ? CallType.CallIn : CallType.CallInMissed);
            CallLogRow row = new CallLogRow()
            {
                devicename = excuteDeviceInfo.deviceName,
                number = number,
                ccid = excuteDeviceInfo.CCID,
                type = ((int)callType).ToString(),
                answertime = startTime.ToString("yyyy-MM-dd HH:mm:ss"),
                talktime = answered ? ((int)(endTime - answerTime).TotalSeconds).ToString() : "0",
                ringtime = ((int)(answerTime - startTime).TotalSeconds).ToString(),
                transfertype = saveInfo.isTransfer ? "1" : "0",
                dtmf = saveInfo.dtmf,
                //挂机关键词的结果优先，否则按本次通话的识别标记取识别标记设置中的分类
                airesult = saveInfo.airesult ?? (excuteDeviceInfo.CallRecognSignList?.Count > 0 ? CommonExcute.GetCategoryBySign(excuteDeviceInfo.CallRecognSignList) : null),
                isrecord = string.IsNullOrWhiteSpace(saveInfo.recordpath) ? "0" : "1",
                recordpath = saveInfo.recordpath,
                remark = saveInfo.remark,
                userid = LoginUser?.ID ?? 0,
                aidialogresult = excuteDeviceInfo.AIDialogResult,
                localnumber = ViewModelLocator.CMSIMStateVM.CCIDPhoneNumberList?.FirstOrDefault(t => t.ccid == excuteDeviceInfo.CCID)?.phonenumber
            };
            InsertRow(row);
            if (excuteDeviceInfo.IsPhoneOut && !string.IsNullOrWhiteSpace(number))
            {
                UpdateContactsDialState(row);
            }
            foreach (AIAnswerInfoModel item in excuteDeviceInfo.AIAnswerInfoList ?? new List<AIAnswerInfoModel>())
            {
                // The AI answers are tied to their call by number and answertime joined without a
                // separator.
                InsertRow(new AIAnswerRow() { aianswerid = row.number + row.answertime, type = item.type, starttime = item.starttime, content = item.content, audiofile = item.audiofile, startts = item.startts, endts = item.endts });
            }
            //未识别的话术记入本地 aiunrecordlog，由未识别记录查询页面读取
            foreach (UnRecordLogModel item in excuteDeviceInfo.UnRecordLogList ?? new List<UnRecordLogModel>())
            {
                SQLiteCommon.ExecuteSql("insert into aiunrecordlog(datetime,phone,unrecordmsg) values(@datetime,@phone,@msg)", new SQLiteParameter("@datetime", endTime.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SQLiteParameter("@phone", number), new SQLiteParameter("@msg", $"[{item.ActionName}]\r\n{item.UnRecordMsg}"));
            }
            AddCloudTalkTime(new CallLogRecord() { ccid = row.ccid, talktime = row.talktime });
            CallRecord callRecord = new CallRecord()
            {
                type = excuteDeviceInfo.IsPhoneOut ? 0 : 1,
                state = answered ? 2 : 0,
                number = number,
                starttime = row.answertime,
                answertime = answered ? answerTime.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty,
                endtime = endTime.ToString("yyyy-MM-dd HH:mm:ss")
            };
            WebAutoUploadlog(excuteDeviceInfo, callRecord, excuteDeviceInfo.ConstTalkID, excuteDeviceInfo.NewWebRecordPath, excuteDeviceInfo.WebExtraPara, excuteDeviceInfo.WebAutoRecordErrorType);
            SendWsState(ReturnType.CallRecord, excuteDeviceInfo.deviceName, row);

            if (autoCall != null)
            {
                autoCall.isCalling = false;
            }
            excuteDeviceInfo.isTransfer = false;
            excuteDeviceInfo.IsBusy = false;
            excuteDeviceInfo.TalkID = null;
            //空闲时没有当前号码（手动轮询按此判断是否通话中）
            excuteDeviceInfo.PhoneNumber = null;
            excuteDeviceInfo.LastCallTime = endTime;
            PhoneNotice notice = phoneNoticeList.FirstOrDefault(t => t.deviceInfo == excuteDeviceInfo);
            if (notice != null)
            {
                Application.Current.Dispatcher.Invoke(() => notice.viewModel.CallStop());
            }
            // Counts and the home call log are refreshed only after the row is inserted.
            InitSIMCallMinuteCount();
            ViewModelLocator.HomeVM.GetCallLog();
        }

        /// <summary>
        /// 按键：转人工键、挂机键
        /// </summary>
        private static void DtmfReceived(DeviceInfo excuteDeviceInfo, string key)
        {
            try
            {
                CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] DTMF [{key}]");
                SaveCallLogInfo saveInfo = SaveCallLogInfoList.FirstOrDefault(t => t?.devicename == excuteDeviceInfo.deviceName);
                if (saveInfo != null)
                {
                    // Every key pressed during the call accumulates here and is written to
                    // calllog.dtmf at hangup.
                    saveInfo.dtmf += key;
                }
                SendWsState(ReturnType.DTMF, excuteDeviceInfo.deviceName, key);
                // The transfer key is checked first, so if it equals HangUpDTMF the key transfers
                // instead of hanging up.
                if (!string.IsNullOrWhiteSpace(key) && key == ConfigInfo.TransferKey)
                {
                    PhoneNotice notice = phoneNoticeList.FirstOrDefault(t => t.deviceInfo == excuteDeviceInfo);
                    // The first other device marked isTransfer is used as the transfer target.
                    DeviceInfo transferDevice = DeviceList.FirstOrDefault(t => t.isTransfer && t != excuteDeviceInfo);
                    if (IsASConnected && PeripheralStateInfo.asisenable)
                    {
                        if (transferDevice != null)
                        {
                            ExcuteProcessAndMonitor(excuteDeviceInfo, notice, transferDevice);
                        }
                        else
                        {
                            TransferArtificial(excuteDeviceInfo);
                            ExcutePlayAISwitch(excuteDeviceInfo, notice);
                        }
                    }
                    else
                    {
                        TransferArtificial(excuteDeviceInfo);
                    }
                }
                else if (ConfigInfo.IsHangUpDTMFEnable == true && key == ConfigInfo.HangUpDTMF)
                {
                    int duration = 0;
                    if (!string.IsNullOrWhiteSpace(ConfigInfo.HangupPlayFile))
                    {
                        // Outgoing audio is stopped so the hangup prompt does not play over it.
                        OutCallAudioStop(excuteDeviceInfo);
                        CommonExcute.PlayAudioByDeviceInfo(excuteDeviceInfo, $"{"SoftwareAudio"}\\{ConfigInfo.HangupPlayFile}", ref duration);
                    }
                    // When there is no hangup file, duration stays 0 and the call hangs up at
                    // once. While sleeping, this device's queued call states wait.
                    Thread.Sleep(duration);
                    CommonExcute.CommHangUp(excuteDeviceInfo);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 留言：来电等待设定秒数未接则自动接听，放留言提示音并录音，到留言时长后挂机
        /// </summary>
        private static void PhoneMessageStart(DeviceInfo excuteDeviceInfo)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // If a value does not parse, it becomes 0: no wait before answering, and no
                    // message time after the prompt.
                    int.TryParse(ConfigInfo.PhoneMessageWaitTime, out int waitTime);
                    int.TryParse(ConfigInfo.PhoneMessageTime, out int messageTime);
                    // The wait is polled once a second and ends early once the call leaves
                    // INCOMING, answered or hung up.
                    for (int i = 0; i < waitTime && excuteDeviceInfo.deviceWorkState == DeivceWorkState.INCOMING; i++)
                    {
                        Thread.Sleep(1000);
                    }
                    if (excuteDeviceInfo.deviceWorkState != DeivceWorkState.INCOMING || !CommonExcute.CommAnswer(excuteDeviceInfo))
                    {
                        return;
                    }
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 自动接听留言");
                    excuteDeviceInfo.IsPhoneMessageAutoAnswer = true;
                    // This waits at most 10 × 500 ms = 5 s for CONNECTED and records anyway if it
                    // never arrives.
                    for (int i = 0; i < 10 && excuteDeviceInfo.deviceWorkState != DeivceWorkState.CONNECTED; i++)
                    {
                        Thread.Sleep(500);
                    }
                    NewRecordStart(excuteDeviceInfo, excuteDeviceInfo.PhoneNumber, false);
                    int duration = 0;
                    CommonExcute.PlayAudioByDeviceInfo(excuteDeviceInfo, $"{"SoftwareAudio"}\\{ConfigInfo.PhoneMessageFileName}", ref duration);
                    Thread.Sleep(duration);
                    for (int i = 0; i < messageTime && excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED; i++)
                    {
                        Thread.Sleep(1000);
                    }
                    // The call is only hung up if the caller is still connected when the message
                    // time runs out.
                    if (excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                    {
                        CommonExcute.CommHangUp(excuteDeviceInfo);
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // This runs on every exit, including the early return before the flag was set.
                    excuteDeviceInfo.IsPhoneMessageAutoAnswer = false;
                }
            });
        }

        /// <summary>
        /// 设备新短信：读入本地并刷新未读数
        /// </summary>
        private static void ReadNewSMS(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (excuteDeviceInfo != null)
                {
                    ViewModelLocator.SMSManageVM.ReadDevice(excuteDeviceInfo);
                }
                UpdateNewSMS();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 通话计时(界面线程的计时器)
        /// </summary>
        private static void StartTalkTimer(DeviceInfo excuteDeviceInfo, DeviceCallState callState)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The previous timer is stopped first so that two timers never tick the same
                // talkTime. Creating it inside Invoke makes Tick run on the UI thread.
                callState.Timer?.Stop();
                callState.Timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
                callState.Timer.Tick += (s, a) =>
                {
                    // talkTime counts seconds, one per tick.
                    callState.talkTime++;
                    UpdateCallStateView(excuteDeviceInfo, callState);
                };
                callState.Timer.Start();
            });
        }

        private static void StopTalkTimer(DeviceCallState callState)
        {
            if (callState.Timer != null)
            {
                Application.Current.Dispatcher.Invoke(() => callState.Timer.Stop());
            }
        }

        /// <summary>
        /// 把设备的通话状态显示到当前设备和一体机的通道上
        /// </summary>
        private static void UpdateCallStateView(DeviceInfo excuteDeviceInfo, DeviceCallState callState)
        {
            if (DeviceInfo?.deviceName == excuteDeviceInfo.deviceName)
            {
                DeviceCallStateInfo = callState;
            }
            // When the MC41 is not connected, or the device is AS04, only the current device view
            // is updated.
            if (!MC41Connected || excuteDeviceInfo.deviceType == DeviceType.AS04)
            {
                return;
            }
            // Channels 0 to 3 map to MC1 to MC4. Any other value updates no channel.
            switch (excuteDeviceInfo.Channels)
            {
                case 0:
                    MC1Type = callState.type; MC1Phone = callState.phone; MC1State = callState.state; MC1StartTime = callState.startTime; MC1TalkTime = callState.talkTime;
                    break;
                case 1:
                    MC2Type = callState.type; MC2Phone = callState.phone; MC2State = callState.state; MC2StartTime = callState.startTime; MC2TalkTime = callState.talkTime;
                    break;
                case 2:
                    MC3Type = callState.type; MC3Phone = callState.phone; MC3State = callState.state; MC3StartTime = callState.startTime; MC3TalkTime = callState.talkTime;
                    break;
                case 3:
                    MC4Type = callState.type; MC4Phone = callState.phone; MC4State = callState.state; MC4StartTime = callState.startTime; MC4TalkTime = callState.talkTime;
                    break;
            }
        }

        /// <summary>
        /// WebSocket服务开启时推送给所有客户端
        /// </summary>
        private static void SendWsState(ReturnType type, string deviceName, object data)
        {
            if (ConfigInfo.WebSocketEnable == true)
            {
                ServerExcute.SendAllClientMsg(CommonExcute.ObjectToString(new ServerResult() { type = type.ToString(), devicename = deviceName, dynamicdata = data }));
            }
        }

        /// <summary>
        /// 单机版写本地SQLite，网络版写服务器，值都以参数传入
        /// </summary>
        private static void InsertRow<T>(T row)
        {
            try
            {
                if (ProgramType == PType.LAN)
                {
                    LanDBCommon.Insert(row);
                    return;
                }
                var props = typeof(T).GetProperties();
                // The table name comes from TableAttribute. A type without one throws here, and
                // the exception is logged below.
                string table = typeof(T).GetCustomAttributes(typeof(TableAttribute), false).Cast<TableAttribute>().First().Name;
                // Every public property becomes a column with the same name, and null values are
                // sent as DBNull.
                string sql = $"insert into {table}({string.Join(",", props.Select(p => p.Name))}) values({string.Join(",", props.Select(p => "@" + p.Name))})";
                SQLiteCommon.ExecuteSql(sql, props.Select(p => new SQLiteParameter("@" + p.Name, p.GetValue(row) ?? DBNull.Value)).ToArray());
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 单机版在本地SQLite、网络版在服务器执行，值都以参数传入(键带@)
        /// </summary>
        public static void ExecuteRowSql(string sql, Dictionary<string, object> values)
        {
            try
            {
                if (ProgramType == PType.LAN)
                {
                    LanDBCommon.ExecuteSql(sql, values);
                    return;
                }
                // Keys are used as parameter names as given, so they must include the @.
                SQLiteCommon.ExecuteSql(sql, values.Select(t => new SQLiteParameter(t.Key, t.Value ?? DBNull.Value)).ToArray());
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 挂机后在弹屏填写的备注：通话记录已在挂机时写入，改写这次通话的那一条
        /// </summary>
        public static void UpdateCallLogRemark(DeviceInfo excuteDeviceInfo, string number, string remark)
        {
            // The row is matched on the device's current dialTime, so this only hits the ended
            // call until the next NewCall on the device replaces dialTime.
            ExecuteRowSql("update calllog set remark = @remark where devicename = @devicename and number = @number and answertime = @answertime",
                new Dictionary<string, object> { { "@remark", remark }, { "@devicename", excuteDeviceInfo.deviceName }, { "@number", number ?? string.Empty }, { "@answertime", excuteDeviceInfo.dialTime } });
        }

        /// <summary>
        /// 呼出挂机后同联系人页"更新拨打信息"一样更新该号码联系人的拨打状态、接通状态和时间，开启自动分组时移到已拨打组(-2)
        /// </summary>
        private static void UpdateContactsDialState(CallLogRow row)
        {
            // Talked is "1" for any talktime other than "0". With IsAutoGroup the contact also
            // moves to group -2.
            ExecuteRowSql($"update contactsinfo set dialstate = '1', talkstate = @talkstate, dialtime = @dialtime{(ConfigInfo.IsAutoGroup == true ? ", groupid = -2" : "")} where phone = @phone",
                new Dictionary<string, object> { { "@talkstate", row.talktime == "0" ? "0" : "1" }, { "@dialtime", row.answertime }, { "@phone", row.number } });
        }

        [Table(Name = "calllog")]
        private class CallLogRow
        {
            [Column] public string devicename { get; set; }
            [Column] public string number { get; set; }
            [Column] public string ccid { get; set; }
            [Column] public string type { get; set; }
            [Column] public string answertime { get; set; }
            [Column] public string talktime { get; set; }
            [Column] public string ringtime { get; set; }
            [Column] public string transfertype { get; set; }
            [Column] public string dtmf { get; set; }
            [Column] public string airesult { get; set; }
            [Column] public string isrecord { get; set; }
            [Column] public string recordpath { get; set; }
            [Column] public string remark { get; set; }
            [Column] public int userid { get; set; }
            [Column] public string aidialogresult { get; set; }
            [Column] public string localnumber { get; set; }
        }

        [Table(Name = "aianswerinfo")]
        private class AIAnswerRow
        {
            [Column] public string aianswerid { get; set; }
            [Column] public string type { get; set; }
            [Column] public string starttime { get; set; }
            [Column] public string content { get; set; }
            [Column] public string audiofile { get; set; }
            [Column] public string startts { get; set; }
            [Column] public string endts { get; set; }
        }
    }
}
