/*
 * Turns speech-recognition results for each phone device into logged dialogue records and scripted
 * call actions. notifyResule takes each recognized sentence under AIRecordLock, forwards it over
 * WebSocket when that is enabled, and adds it to the help text and the device's answer timeline.
 * It then either hangs up an outgoing or ringing call on a configured keyword, or, on a connected
 * call, picks a script action by keyword and hands it to ActionExcute. ActionExcute updates the
 * device's current and main action names and applies the question and per-action repeat limits. It
 * then sends any SMS, plays the action's audio file and, once playback time has passed, runs the
 * follow-up hang-up, transfer, jump or timeout restart. Text that matches no action is kept per
 * action name by AddUnRecordMsg.
 */
using ZENVIVEL.Data;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using WebSocketSharp;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// 语音识别结果通知
        /// </summary>
        /// <param name="resultModel"></param>
        public static void notifyResule(ResultModel resultModel)
        {
            // Any exception in the whole handling is only logged; that result is then dropped and
            // the caller sees no error.
            try
            {
                // All devices share this one lock, so results are handled one at a time. A wait in
                // ActionExcute that runs inside it also delays results from every other device.
                lock (AIRecordLock)
                {
                    // Empty or whitespace-only results are ignored completely: they are neither
                    // sent, logged nor matched.
                    if (!string.IsNullOrWhiteSpace(resultModel.resultMsg))
                    {
                        if (ConfigInfo.WebSocketEnable == true)
                        {
                            // The WebSocket send is queued as a separate task, so a slow or
                            // failing socket does not hold up the matching below.
                            CommonTask.AddTask(() =>
                            {
                                WebSocketHelper.SendWebSocket(resultModel);
                            });
                        }

                        // The call-log entry is matched by substring, so a device name that is
                        // contained in another device's name can pick the wrong entry. This entry
                        // later receives the hang-up state.
                        SaveCallLogInfo model = SaveCallLogInfoList.FirstOrDefault(t => t.devicename.Contains(resultModel.deviceName));

                        // The device is matched by substring of its name in the same way. If no
                        // device matches, all AI handling below is skipped, but the line is still
                        // logged.
                        var currDeviceInfo = DeviceList.FirstOrDefault(t => t.deviceName.Contains(resultModel.deviceName));

                        string resultMsg = string.Format("[{0}]语音识别结果:{1} IsEndResult={2} Time={3} Phone={4}",
                          resultModel.deviceName, resultModel.resultMsg, resultModel.isEndResult, resultModel.sentenceTime, currDeviceInfo?.PhoneNumber);

                        // New lines are put in front of HelpResult, so the newest result comes
                        // first. Partial results are added only in the DoubleAXBVersion mode.
                        if (resultModel.isEndResult == 1 || ConfigInfo.DoubleAXBVersion == true)
                            HelpResult = resultMsg + "\r\n" + HelpResult;

                        CommonExcute.WriteLog(resultMsg);
                        // Reads AISetStateInfo once into a local so the enable check below uses a
                        // single snapshot.
                        var AISetModel = AISetStateInfo;
                        if (AISetModel.AIEnable == true)
                        {
                            if (currDeviceInfo != null)
                            {
                                // Offset in milliseconds taken off the end timestamp for each
                                // AIType: "0"→1000, "1"→-500, "2"→0, "3"→-500, any other
                                // value→1000. For example, with AIType "1" and 12.3 s since
                                // recording began, endts = 12300 - (-500) = 12800.
                                int diffTime = AIType == "0" ? 1000 : (AIType == "1" ? -500 : (AIType == "2" ? 0 : (AIType == "3" ? -500 : 1000)));
                                #region 获取语音识别结果与答复开始时间节点
                                // A partial result (isEndResult 0) only marks when the user began
                                // speaking. A final result (1) closes the sentence and records it
                                // in the timeline.
                                if (resultModel.isEndResult == 0)
                                {
                                    // Keeps the wall-clock time of the first partial result. Later
                                    // partials leave it alone until a final result clears it.
                                    if (string.IsNullOrWhiteSpace(currDeviceInfo.AIResultStatTime))
                                        currDeviceInfo.AIResultStatTime = DateTime.Now.ToString("HH:mm:ss");
                                }
                                else if (resultModel.isEndResult == 1)
                                {
                                    // The offset between recording start and AI start is computed
                                    // only once per device, while it is still 0. It is kept only
                                    // when the gap is under 100 s. For example, if recording
                                    // started 2.5 s after AI start, it stores 2500.
                                    if (currDeviceInfo.AITimeDiffRecordTime == 0)
                                    {
                                        if (Math.Abs((currDeviceInfo.RecordStartTime - currDeviceInfo.AIStartTime).TotalSeconds) < 100)
                                            currDeviceInfo.AITimeDiffRecordTime = (int)((currDeviceInfo.RecordStartTime - currDeviceInfo.AIStartTime).TotalSeconds * 1000);
                                    }

                                    // Covers a final result that arrives with no partial before
                                    // it, so starttime is never empty.
                                    if (string.IsNullOrWhiteSpace(currDeviceInfo.AIResultStatTime))
                                        currDeviceInfo.AIResultStatTime = DateTime.Now.ToString("HH:mm:ss");

                                    // Type "0" marks a user sentence in the timeline; ActionExcute
                                    // adds type "1" entries for played AI audio. startts moves the
                                    // recognizer's sentence time onto the recording clock. For
                                    // example, sentenceTime 8000 with an offset of 2500 gives
                                    // 5500.
                                    var AIResultInfo = new AIAnswerInfoModel()
                                    {
                                        content = resultModel.resultMsg,
                                        type = "0",
                                        starttime = currDeviceInfo.AIResultStatTime,
                                        startts = (resultModel.sentenceTime - currDeviceInfo.AITimeDiffRecordTime).ToString(),
                                        endts = ((int)((DateTime.Now - currDeviceInfo.RecordStartTime).TotalSeconds * 1000d - diffTime)).ToString(),
                                    };
                                    // Cleared so the next sentence takes a new start time from its
                                    // own first partial result.
                                    currDeviceInfo.AIResultStatTime = string.Empty;
                                    // Nothing is recorded here if the list has not been created
                                    // yet; ActionExcute creates it on its first audio playback.
                                    currDeviceInfo.AIAnswerInfoList?.Add(AIResultInfo);
                                }
                                #endregion

                                #region 语音识别完成后触发
                                #region 语音识别开始中
                                // While an action triggered earlier still holds the lock, partial
                                // results cannot trigger another one. Final results pass through
                                // and release the lock just below.
                                if (currDeviceInfo.RecognExcuteLock == true && resultModel.isEndResult == 0)
                                    return;
                                #endregion

                                #region 结束后解锁
                                if (resultModel.isEndResult == 1)
                                {
                                    if (currDeviceInfo.RecognExcuteLock == true)
                                    {
                                        currDeviceInfo.RecognExcuteLock = false;
                                        CommonExcute.WriteLog(string.Format("[{0}] AIRecordExcuteLock = False", currDeviceInfo.deviceName));
                                    }
                                }
                                #endregion

                                #region 流程是否可进行识别处理
                                // When the device's current script step is a hang-up action, the
                                // call is ending, so no further recognition-driven action is
                                // started.
                                if (!string.IsNullOrWhiteSpace(currDeviceInfo.CurrActionName))
                                {
                                    var currAction = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == currDeviceInfo.CurrActionName);
                                    if (currAction != null && currAction.ishangup == true)
                                    {
                                        CommonExcute.WriteLog(string.Format("[{0}] 当前流程[{1}]为挂断流程，停止执行后续触发", currDeviceInfo.deviceName, currDeviceInfo.CurrActionName));
                                        return;
                                    }
                                }
                                #endregion

                                #region 语音识别触发挂断
                                // Before the call is answered (outgoing or ringback), only hang-up
                                // keywords are checked. Once it is CONNECTED, the script actions
                                // are used instead. In any other state, nothing is triggered.
                                if (currDeviceInfo.deviceWorkState == DeivceWorkState.OUTGOING || currDeviceInfo.deviceWorkState == DeivceWorkState.RINGBACK)
                                {
                                    // An entry matches when any of its comma-separated keywords
                                    // occurs in the result. The comma-split below also breaks ties.
                                    List<HangupPara> hangupPara = Config.GetHangupPara().Where(t => t.content.Split(',').Any(k => !string.IsNullOrEmpty(k) && resultModel.resultMsg.Contains(k))).ToList();
                                    if (hangupPara.Count > 0)
                                    {
                                        HangupPara HCPmodel;

                                        // With several matching entries, each entry is scored by
                                        // its longest keyword found in the result, and the longest
                                        // overall wins. For example, result "no thanks bye" with
                                        // A="no,bye" and B="no thanks": A scores "bye", B scores
                                        // "no thanks", so B is chosen.
                                        if (hangupPara.Count == 1)
                                            HCPmodel = hangupPara.FirstOrDefault();
                                        else
                                        {
                                            List<string> maxList = new List<string>();
                                            foreach (var item in hangupPara)
                                            {
                                                List<string> itemList = new List<string>();
                                                var ccc = item.content.Split(',');
                                                foreach (var kwitem in ccc)
                                                {
                                                    if (resultModel.resultMsg.Contains(kwitem))
                                                        itemList.Add(kwitem);
                                                }
                                                // Among keywords of equal length, FirstOrDefault
                                                // keeps the first one listed.
                                                maxList.Add(itemList.FirstOrDefault(l => l.Length == itemList.Max(t => t.Length)));
                                            }

                                            string actionStr = maxList.FirstOrDefault(l => l.Length == maxList.Max(t => t.Length));
                                            // The winning entry is found by substring search over
                                            // the whole content string. If keywords are shared
                                            // between entries, the first entry containing the
                                            // string is taken.
                                            HCPmodel = hangupPara.FirstOrDefault(t => t.content.Contains(actionStr));
                                        }

                                        // Stores the matched entry's state as the AI result in the
                                        // call log before hanging up.
                                        model.airesult = HCPmodel.state;
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别动作-->挂机", currDeviceInfo.deviceName));
                                        CommonExcute.WriteLog(string.Format("[{0}] AIRecordExcuteLock = True", currDeviceInfo.deviceName));
                                        CommonExcute.CommHangUp(currDeviceInfo);
                                    }
                                }
                                #endregion

                                #region 坐席处理
                                else if (currDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                                {
                                    // This match runs the other way from the hang-up check: an
                                    // action is a candidate when its keyword string contains the
                                    // whole recognized text. Actions with empty keywords are never
                                    // candidates.
                                    var RecognActionModel = CurrSpeechRegcognActionList.Where(t => !string.IsNullOrWhiteSpace(t.keyword) && t.keyword.Contains(resultModel.resultMsg));
                                    if (RecognActionModel.Count() > 0)
                                    {
                                        SpeechRegcognAction RecognAction = new SpeechRegcognAction();
                                        // A single candidate is used directly. Several candidates
                                        // go through the same longest-keyword scoring as the
                                        // hang-up keywords.
                                        if (RecognActionModel.Count() == 1)
                                            RecognAction = RecognActionModel.FirstOrDefault();
                                        else
                                        {
                                            List<string> maxList = new List<string>();
                                            foreach (var item in RecognActionModel)
                                            {
                                                List<string> itemList = new List<string>();
                                                var ccc = item.keyword.Split(',');
                                                foreach (var kwitem in ccc)
                                                {
                                                    if (resultModel.resultMsg.Contains(kwitem))
                                                        itemList.Add(kwitem);
                                                }
                                                // Candidates with no keyword found inside the result
                                                // add no score, so maxList can end up empty.
                                                if (itemList.Count > 0)
                                                    maxList.Add(itemList.FirstOrDefault(l => l.Length == itemList.Max(t => t.Length)));
                                            }

                                            // When no keyword of any candidate occurs in the
                                            // result, the full result text is used to narrow the
                                            // candidates instead.
                                            string actionStr = maxList.FirstOrDefault(l => l.Length == maxList.Max(t => t.Length)) ?? resultModel.resultMsg;
                                            // If several candidates still remain after narrowing,
                                            // one with a bindingname is preferred; otherwise the
                                            // first is taken.
                                            RecognActionModel = RecognActionModel.Where(t => t.keyword.Contains(actionStr));
                                            if (RecognActionModel.Count() > 1)
                                            {
                                                RecognAction = RecognActionModel.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t.bindingname));
                                                if (RecognAction == null)
                                                    RecognAction = RecognActionModel.FirstOrDefault();
                                            }
                                            else
                                                RecognAction = RecognActionModel.FirstOrDefault(t => t.keyword.Contains(actionStr));
                                        }
                                        if (RecognAction != null)
                                        {
                                            CommonExcute.WriteLog(string.Format("[{2}]语音识别响应动作实体匹配成功 audio = {0} sms={1}", RecognAction.audiofile, RecognAction.smscontent, currDeviceInfo.deviceName));
                                            currDeviceInfo.RecognExcuteLock = true;
                                            ActionExcute(currDeviceInfo, RecognAction, resultModel.resultMsg, true);
                                        }
                                        else
                                        {
                                            CommonExcute.WriteLog(string.Format("[{0}]语音识别响应动作实体匹配失败", currDeviceInfo.deviceName));
                                        }
                                    }
                                    else
                                    {
                                        // With no keyword candidate, the action named as the
                                        // device's current step is used. Failing that, an unbound
                                        // action flagged isrecognany (accept any answer) is used.
                                        var cmRegcognAction = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == currDeviceInfo.CurrActionName);
                                        if (cmRegcognAction == null)
                                            cmRegcognAction = CurrSpeechRegcognActionList.FirstOrDefault(t => string.IsNullOrWhiteSpace(t.bindingname) && t.isrecognany);
                                        if (cmRegcognAction != null)
                                        {
                                            currDeviceInfo.RecognExcuteLock = true;
                                            CommonExcute.WriteLog(string.Format("[{0}] AIRecordExcuteLock = True", currDeviceInfo.deviceName));
                                            ActionExcute(currDeviceInfo, cmRegcognAction, resultModel.resultMsg, true);
                                        }
                                        else
                                        {
                                            // The unmatched-speech handling runs only for final
                                            // results; partial results with no match do nothing.
                                            if (resultModel.isEndResult == 1)
                                            {
                                                // This branch runs only if no bound action's
                                                // bindingname contains the result. It looks for an
                                                // isunrecogn action tied to the current step, and
                                                // falls back to an unbound isunrecogn action.
                                                if (!CurrSpeechRegcognActionList.Any(t => !string.IsNullOrWhiteSpace(t.bindingname) && t.bindingname.Contains(resultModel.resultMsg)))
                                                {
                                                    var UnrecognAction = CurrSpeechRegcognActionList.FirstOrDefault(t => t.isunrecogn && t.name == currDeviceInfo.CurrActionName);
                                                    if (UnrecognAction == null)
                                                        UnrecognAction = CurrSpeechRegcognActionList.FirstOrDefault(t => t.isunrecogn && string.IsNullOrWhiteSpace(t.bindingname));
                                                    if (UnrecognAction != null)
                                                    {
                                                        CommonExcute.WriteLog(string.Format("[{2}]识别结果无匹配,执行设定Action [{0}]->[{1}]", currDeviceInfo.CurrActionName, UnrecognAction.name, currDeviceInfo.deviceName));
                                                        ActionExcute(currDeviceInfo, UnrecognAction, resultModel.resultMsg, true);
                                                    }
                                                    else
                                                    {
                                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别响应动作实体没有匹配[{1}] 1", currDeviceInfo.deviceName, currDeviceInfo.CurrActionName));
                                                    }
                                                }
                                                else
                                                {
                                                    // The text matches some bound action's bindingname
                                                    // but none was selected. The device is moved back to
                                                    // its main step and that step's audio is replayed
                                                    // off this thread.
                                                    if (currDeviceInfo.CurrActionName != currDeviceInfo.MainActionName)
                                                    {
                                                        CommonExcute.WriteLog(string.Format("[{2}]识别结果无匹配,回到主Action识别 [{0}]->[{1}]", currDeviceInfo.CurrActionName, currDeviceInfo.MainActionName, currDeviceInfo.deviceName));
                                                        currDeviceInfo.CurrActionName = currDeviceInfo.MainActionName;
                                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                        {
                                                            var cmAction = MainActionList.FirstOrDefault(t => t.maname == currDeviceInfo.MainActionName);
                                                            PlaySpeechRegcognActionAudio(currDeviceInfo, cmAction.maname, false, true, false, false, false);
                                                        });
                                                        // Returns so that speech sent back to the main step
                                                        // is not logged as unrecognized.
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别响应动作实体没有匹配[{1}] 2", currDeviceInfo.deviceName, currDeviceInfo.CurrActionName));
                                                    }
                                                }

                                                // Text that reaches this point is stored against the
                                                // step it was heard in.
                                                AddUnRecordMsg(currDeviceInfo, currDeviceInfo.CurrActionName, resultModel.resultMsg);
                                            }
                                        }
                                    }
                                }
                                #endregion
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 添加未识别到的话术
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="UnRecordMsg"></param>
        static void AddUnRecordMsg(DeviceInfo excuteDeviceInfo, string ActionName, string UnRecordMsg)
        {
            // Any failure while recording is only logged.
            try
            {
                // When the device has no list, the text is silently not recorded.
                if (excuteDeviceInfo.UnRecordLogList != null)
                {
                    // One entry exists per action name. Later texts are appended as new lines, so
                    // "a" then "b" gives "a\r\nb\r\n".
                    var model = excuteDeviceInfo.UnRecordLogList.FirstOrDefault(t => t.ActionName == ActionName);
                    if (model != null)
                        model.UnRecordMsg += string.Format("{0}\r\n", UnRecordMsg);
                    else
                    {
                        model = new UnRecordLogModel();
                        model.ActionName = ActionName;
                        model.UnRecordMsg = UnRecordMsg + "\r\n";
                        excuteDeviceInfo.UnRecordLogList.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 执行动作模块
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="actionModel"></param>
        /// <param name="resultMsg"></param>
        /// <param name="isWait"></param>
        static void ActionExcute(DeviceInfo excuteDeviceInfo, SpeechRegcognAction actionModel, string resultMsg = "", bool isWait = true)
        {
            // Any failure aborts the rest of the action and is only logged. A non-numeric
            // ActionWaitTime, for example, throws at Convert.ToInt32 and stops the action before
            // anything plays.
            try
            {
                // Shows the selected action's name on the on-screen notice for this device, if one
                // is open.
                var disPhoneNotice = phoneNoticeList.FirstOrDefault(t => t.viewModel.DeviceName == excuteDeviceInfo.deviceName);
                if (disPhoneNotice != null)
                    disPhoneNotice.viewModel.AIContent = string.Format("[{0}]", actionModel.name);
                if (!string.IsNullOrWhiteSpace(resultMsg))
                {
                    // Adds the user's words to the dialogue transcript before the AI reply that
                    // the audio step may append.
                    excuteDeviceInfo.AIDialogResult += string.Format("用户  ({0})：\r\n\t{1}\r\n", DateTime.Now.ToString("HH:mm:ss"), resultMsg);
                }

                // The previous step's timeout check is stopped first. Each follow-up path below
                // either starts a new one or moves to another step.
                StopTimeOutCheck(excuteDeviceInfo);

                // This delay blocks the calling thread for ActionWaitTime seconds. Redirects
                // caused by repeat limits pass isWait false and skip it.
                if (isWait == true && !string.IsNullOrWhiteSpace(AISetStateInfo.ActionWaitTime))
                {
                    int num = Convert.ToInt32(AISetStateInfo.ActionWaitTime);
                    if (num > 0)
                    {
                        CommonExcute.WriteLog(string.Format("话术触发延时等待：[{0}]", num));
                        Thread.Sleep(num * 1000);
                    }
                }

                #region 其它处理
                // Each identtype an action carries is appended, so repeated actions add duplicate
                // entries.
                if (!string.IsNullOrWhiteSpace(actionModel.identtype))
                {
                    excuteDeviceInfo.CallRecognSignList.Add(actionModel.identtype);
                }
                if (!string.IsNullOrWhiteSpace(actionModel.name))
                {
                    // A named action becomes the current step. The ismainaction and isaimainaction
                    // flags also make it the target for returning to the main step.
                    excuteDeviceInfo.CurrActionName = actionModel.name;
                    if (actionModel.ismainaction == true)
                        excuteDeviceInfo.MainActionName = actionModel.name;
                    if (actionModel.isaimainaction == true)
                        excuteDeviceInfo.AIMainActionName = actionModel.name;
                }
                #endregion

                #region 问题库计数是否超出输出 
                // A limit of 0 or less turns off the question counter. The counter is a single
                // shared field, not kept per device.
                if (HsbQuestionLastMaxCountModel.maxcount > 0)
                {
                    // Counts consecutive question actions; any other action resets it. With
                    // maxcount 2, the third question in a row makes the count 3, which is greater
                    // than 2, so the redirect runs.
                    if (actionModel.isquestionaction == true)
                        AIQuestionLastCount++;
                    else
                        AIQuestionLastCount = 0;

                    if (AIQuestionLastCount > HsbQuestionLastMaxCountModel.maxcount)
                    {
                        // The two "SystemGoTo..." values are commands: return to the main step, or
                        // move to the next main step. Any other value is taken as the name of an
                        // action to jump to.
                        if (HsbQuestionLastMaxCountModel.maxgoto == "SystemGoToMain")
                        {
                            CommonExcute.WriteLog("问题库次数超出限制,回到主流程");
                            // After these two commands the current action still plays normally
                            // below; only a named jump ends this call.
                            GoToLastMainAction(excuteDeviceInfo);
                        }
                        else if (HsbQuestionLastMaxCountModel.maxgoto == "SystemGoToNextMain")
                        {
                            CommonExcute.WriteLog("问题库次数超出限制,跳转到下一个主流程");
                            GoToNextMainAction(excuteDeviceInfo);
                        }
                        else
                        {
                            var maxActionModel1 = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == HsbQuestionLastMaxCountModel.maxgoto);
                            if (maxActionModel1 != null)
                            {
                                CommonExcute.WebWriteLog(string.Format("问题库次数超出限制,跳转流程[{0}]", HsbQuestionLastMaxCountModel.maxgoto));
                                // Runs the target action in place of this one, with no wait and no
                                // user text. That run is again counted against both limits.
                                ActionExcute(excuteDeviceInfo, maxActionModel1, "", false);
                                return;
                            }
                            else
                            {
                                CommonExcute.WebWriteLog(string.Format("问题库次数超出限制,跳转流程[{0}]失败,原因：没有找到流程[{1}]", HsbQuestionLastMaxCountModel.maxgoto, HsbQuestionLastMaxCountModel.maxgoto));
                            }
                        }
                    }
                }
                #endregion

                #region 流程计数是否超出输出 
                // Per-action repeat limit. ActionCountList counts every executed action by name,
                // but only when at least one limit is configured.
                if (CurrActionMaxCountList.Count > 0)
                {
                    var model = ActionCountList.FirstOrDefault(t => t.actionname == actionModel.name);
                    if (model != null)
                        model.count += 1;
                    else
                    {
                        model = new ActionCountModel();
                        model.count = 1;
                        model.actionname = actionModel.name;
                        ActionCountList.Add(model);
                    }

                    ActionMaxCountModel maxModel = CurrActionMaxCountList.FirstOrDefault(t => t.actionname == model.actionname);
                    if (maxModel != null)
                    {
                        // The redirect fires once the count goes past maxcount. For example, with
                        // maxcount 2 the third run of that action jumps to maxgoto instead.
                        if (maxModel.maxcount < model.count)
                        {
                            var maxActionModel = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == maxModel.maxgoto);
                            if (maxActionModel != null)
                            {
                                CommonExcute.WebWriteLog(string.Format("流程[{0}]次数超出限制,跳转流程[{1}]", actionModel.name, maxModel.maxgoto));
                                ActionExcute(excuteDeviceInfo, maxActionModel, "", false);
                                return;
                            }
                            else
                            {
                                CommonExcute.WebWriteLog(string.Format("流程[{0}]次数超出限制,跳转流程[{1}]失败,原因：没有找到流程[{1}]", actionModel.name, maxModel.maxgoto));
                            }
                        }
                    }
                }
                #endregion

                #region 动作执行
                CommonExcute.WriteLog(string.Format("执行语音识别响应动作 model=[{0}]", CommonExcute.ObjectToString(actionModel)));
                // 发送短信
                if (!string.IsNullOrWhiteSpace(actionModel.smscontent))
                {
                    // The SMS is sent only while the box is connected and the device has a phone
                    // number. It is sent on a background task so the audio starts without waiting
                    // for it, and send errors are only logged.
                    if (IsDeviceConnected == true)
                    {
                        if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.PhoneNumber))
                        {
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    CommonExcute.WriteLog("语音识别发送短信");
                                    CommonExcute.SendSMS(excuteDeviceInfo, excuteDeviceInfo.PhoneNumber, actionModel.smscontent);
                                }
                                catch (Exception ex)
                                {
                                    CommonExcute.WriteException(ex);
                                }
                            });
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(actionModel.audiofile))
                {
                    // The audio path is relative to the working directory, under a folder numbered
                    // by the device's AIUseIndex.
                    string file = string.Format("{0}\\{1}", "SpeechRecognAction" + excuteDeviceInfo.AIUseIndex, actionModel.audiofile);

                    List<string> devicenames = new List<string>();
                    // Lists the output devices' product names so the device's OutAudioName can be
                    // found by case-insensitive substring. If none matches, output device 0 is
                    // used.
                    for (int i = 0; i < WaveOut.DeviceCount; i++)
                    {
                        var capabilities = WaveOut.GetCapabilities(i);
                        devicenames.Add(capabilities.ProductName);
                    }
                    int outIndex = 0;
                    if (devicenames.Any(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())))
                    {
                        outIndex = devicenames.IndexOf(devicenames.FirstOrDefault(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())));
                    }

                    if (System.IO.File.Exists(file))
                    {
                        // Any audio still playing on this device is stopped before the reader is
                        // replaced.
                        OutCallAudioStop(excuteDeviceInfo);

                        // The player object is reused between actions; a new file reader is opened
                        // for each action.
                        if (excuteDeviceInfo.WaveOutOpposite == null)
                            excuteDeviceInfo.WaveOutOpposite = new WaveOut();
                        excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(file);
                        excuteDeviceInfo.WaveOutOpposite.DeviceNumber = outIndex;
                        excuteDeviceInfo.WaveOutOpposite.Init(excuteDeviceInfo.AudioFileReaderOpposite);

                        CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},0)", excuteDeviceInfo.deviceName));
                        // The SDK result is only logged; playback goes ahead even when the call
                        // returns false.
                        bool bSuccess = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(excuteDeviceInfo.deviceName, 0);
                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + bSuccess.ToString());

                        // The follow-up waits out the clip length plus 500 ms on a background
                        // task.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Captures the step name so the follow-up can be dropped if
                                // another action has taken over the device during playback.
                                string actionName = excuteDeviceInfo.CurrActionName;
                                CommonExcute.WriteLog(string.Format("Thread Sleep({0})", ((int)excuteDeviceInfo.AudioFileReaderOpposite.TotalTime.TotalSeconds * 1000) + 500));
                                // The clip length is cut to whole seconds before it is scaled, so
                                // a 3.7 s clip waits 3 × 1000 + 500 = 3500 ms.
                                Thread.Sleep((int)excuteDeviceInfo.AudioFileReaderOpposite.TotalTime.TotalSeconds * 1000 + 500);
                                if (actionName == excuteDeviceInfo.CurrActionName)
                                {
                                    // On this path a hang-up ends the follow-up, so no transfer or
                                    // jump happens after it.
                                    if (actionModel.ishangup == true)
                                    {
                                        CommonExcute.WriteLog("语音识别挂机");
                                        CommonExcute.CommHangUp(excuteDeviceInfo);
                                        return;
                                    }
                                    if (actionModel.istransfer == true)
                                    {
                                        CommonExcute.WriteLog("语音识别-->转接人工");
                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                        {
                                            TransferArtificial(excuteDeviceInfo);
                                        });
                                    }
                                    // The jump flags are honoured here as on the other paths;
                                    // without any of them the step restarts its timeout.
                                    if (!string.IsNullOrWhiteSpace(actionModel.GoTo))
                                    {
                                        GotoAction(excuteDeviceInfo, actionModel);
                                    }
                                    else if (actionModel.isgotolastaction == true)
                                        GoToLastMainAction(excuteDeviceInfo);
                                    else if (actionModel.isgotonextmainaction == true)
                                        GoToNextMainAction(excuteDeviceInfo);
                                    else
                                        StartTimeOutCheck(excuteDeviceInfo, actionModel.name);
                                }
                            }
                            catch { }
                        });

                        // When playback stops, the reader is disposed and cleared. The follow-up
                        // task has already read TotalTime before sleeping.
                        excuteDeviceInfo.WaveOutOpposite.PlaybackStopped += (s, a) =>
                        {
                            try
                            {
                                excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                                excuteDeviceInfo.AudioFileReaderOpposite = null;
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                        };

                        excuteDeviceInfo.WaveOutOpposite.Play();
                        CommonExcute.WriteLog(string.Format("[{0}] 语音识别播放语音开始 [{1}] [{2}]", excuteDeviceInfo.deviceName, outIndex, file));
                        // Only actions with a text version of their audio add an AI line to the
                        // transcript.
                        if (!string.IsNullOrWhiteSpace(actionModel.audiototext))
                            excuteDeviceInfo.AIDialogResult += string.Format("AI     ({0})：\r\n\t{1}\r\n", DateTime.Now.ToString("HH:mm:ss"), actionModel.audiototext);

                        // Type "1" marks an AI reply in the same timeline that notifyResule fills
                        // with type "0" user sentences.
                        var AIResultInfo = new AIAnswerInfoModel()
                        {
                            content = actionModel.audiototext,
                            audiofile = actionModel.audiofile,
                            starttime = DateTime.Now.ToString("HH:mm:ss"),
                            type = "1"
                        };
                        if (excuteDeviceInfo.AIAnswerInfoList == null)
                            excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                        excuteDeviceInfo.AIAnswerInfoList.Add(AIResultInfo);

                        // Returns at once; the follow-up steps for this action run later from the
                        // background task.
                        return;
                    }
                    else
                    {
                        // When the audio file is missing, the follow-up runs at once instead of
                        // after playback. A hang-up still ends the method before any transfer or
                        // jump.
                        CommonExcute.WriteLog("没有找到语音识别播放文件 " + file);
                        if (actionModel.ishangup == true)
                        {
                            CommonExcute.WriteLog("语音识别-->挂机");
                            CommonExcute.CommHangUp(excuteDeviceInfo);
                            return;
                        }
                        if (actionModel.istransfer == true)
                        {
                            CommonExcute.WriteLog("语音识别-->转接人工");
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                             {
                                 TransferArtificial(excuteDeviceInfo);
                             });
                        }
                        if (!string.IsNullOrWhiteSpace(actionModel.GoTo))
                        {
                            GotoAction(excuteDeviceInfo, actionModel);
                        }
                        else if (actionModel.isgotolastaction == true)
                            GoToLastMainAction(excuteDeviceInfo);
                        else if (actionModel.isgotonextmainaction == true)
                            GoToNextMainAction(excuteDeviceInfo);
                        else
                            StartTimeOutCheck(excuteDeviceInfo, actionModel.name);
                    }
                }
                else
                {
                    // Without audio, the transfer is started before the hang-up. The hang-up does
                    // not return here, so the jump or timeout restart below still runs after it.
                    if (actionModel.istransfer == true)
                    {
                        CommonExcute.WriteLog("语音识别-->转接人工");
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            TransferArtificial(excuteDeviceInfo);
                        });
                    }
                    if (actionModel.ishangup == true)
                    {
                        CommonExcute.WriteLog("语音识别-->挂机");
                        CommonExcute.CommHangUp(excuteDeviceInfo);
                    }

                    if (!string.IsNullOrWhiteSpace(actionModel.GoTo))
                    {
                        GotoAction(excuteDeviceInfo, actionModel);
                    }
                    else if (actionModel.isgotolastaction == true)
                        GoToLastMainAction(excuteDeviceInfo);
                    else if (actionModel.isgotonextmainaction == true)
                        GoToNextMainAction(excuteDeviceInfo);
                    else
                        StartTimeOutCheck(excuteDeviceInfo, actionModel.name);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors from SMS setup, audio setup or the follow-up choice are only logged; any
                // state already changed above stays as it is.
                CommonExcute.WriteException(ex);
            }
        }
    }
}
