/*
 * Moves a device through its chain of speech-recognition actions and loads the SQLite tables those
 * actions depend on. The jump helpers look up an action in CurrSpeechRegcognActionList, by name or
 * by binding name, and pass it to ActionExcute. GotoAction can first wait whole seconds while the
 * device stays on the same action. StartTimeOutCheck and StopTimeOutCheck manage a per-device
 * thread held in DeviceInfo.ActionWaitThread; that thread waits the shortest matching wait time
 * and then starts a fallback action if the device has not moved on. The Init methods fill shared
 * static lists from database rows, and none of the methods lets an exception reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Data;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// 进入下个主流程发送入口Action
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void GoToNextMainAction(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // The lookup runs only when the device has an AI main action name. A candidate
                // must match on bindingname and also have isaimainaction set, so an ordinary
                // action with the same binding name is skipped. If several qualify, the first in
                // list order wins.
                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.AIMainActionName))
                {
                    var actionModel = CurrSpeechRegcognActionList.FirstOrDefault(t => t.bindingname == excuteDeviceInfo.AIMainActionName && t.isaimainaction);
                    if (actionModel != null)
                    {
                        CommonExcute.WriteLog($"跳转下个AI主流程Action [{excuteDeviceInfo.CurrActionName}]->[{actionModel.name}]");
                        // The empty string and false are the same arguments the other jump helpers
                        // pass. Only the timeout path passes true.
                        ActionExcute(excuteDeviceInfo, actionModel, "", false);
                    }
                    else
                    {
                        CommonExcute.WriteLog($"跳转下个AI主流程Action CurrAction [{excuteDeviceInfo.CurrActionName}] MainAction[{excuteDeviceInfo.AIMainActionName}] 失败,原因 actionModel = null");
                    }
                }
                else
                {
                    CommonExcute.WriteLog($"跳转下个AI主流程Action失败,原因 mainActionName = null");
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 跳转到上次主流程触发Action
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void GoToLastMainAction(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // This uses MainActionName rather than AIMainActionName, and the lookup compares
                // the action's name, not its bindingname.
                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.MainActionName))
                {
                    CommonExcute.WriteLog($"跳转到上次主流程触发Action [{excuteDeviceInfo.CurrActionName}]->[{excuteDeviceInfo.MainActionName}]");
                    // If no action has that name, FirstOrDefault yields null and that null is what
                    // ActionExcute receives.
                    ActionExcute(excuteDeviceInfo, CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == excuteDeviceInfo.MainActionName), "", false);
                }
                else
                {
                    CommonExcute.WriteLog($"跳转上次主流程触发Action失败,原因 mainActionName = null");
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 跳转Action
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="actionModel"></param>
        private static void GotoAction(DeviceInfo excuteDeviceInfo, SpeechRegcognAction actionModel)
        {
            try
            {
                // gotowait is text, and Convert.ToInt32 throws on non-numeric text. That exception
                // is logged by the catch below and no jump happens. A value of "3" gives up to
                // three one-second sleeps, and before each one the device must still be on
                // actionModel.name. Zero or a negative number skips the wait entirely.
                if (!string.IsNullOrWhiteSpace(actionModel.gotowait))
                {
                    int waitSec = Convert.ToInt32(actionModel.gotowait);
                    for (int i = 0; i < waitSec; i++)
                    {
                        // Once another action has become current, the pending jump is abandoned,
                        // so a late jump cannot override a newer step.
                        if (excuteDeviceInfo.CurrActionName == actionModel.name)
                        {
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            CommonExcute.WriteLog($"跳转Action等待过程中取消,当前bindingname=[{excuteDeviceInfo.CurrActionName}],等待bindingname=[{actionModel.name}]");
                            return;
                        }
                    }
                }


                // The target is the first action whose name equals GoTo. A blank or unknown GoTo
                // only produces the failure log below.
                var action = CurrSpeechRegcognActionList.FirstOrDefault(t => t.name == actionModel.GoTo);
                if (action != null)
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 语音识别Action 跳转-->[{actionModel.GoTo}]");
                    ActionExcute(excuteDeviceInfo, action, "", false);
                }
                else
                {
                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 语音识别Action 跳转匹配失败 GoTo-->[{actionModel.GoTo}]");
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 终止超时判断
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        private static void StopTimeOutCheck(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                // Aborting the stored thread cancels a pending timeout jump. If none was ever
                // started, the null-conditional call does nothing. The field keeps its reference
                // afterwards.
                excuteDeviceInfo.ActionWaitThread?.Abort();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 开始超时判断
        /// </summary>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="actionName"></param>
        private static void StartTimeOutCheck(DeviceInfo excuteDeviceInfo, string actionName)
        {
            try
            {
                // The previous timeout thread for this device is aborted first, so a new check
                // replaces the old one instead of running beside it.
                excuteDeviceInfo.ActionWaitThread?.Abort();
                // The new wait starts only if the device is still on actionName. For a stale
                // request, the call just cancels the old wait.
                if (excuteDeviceInfo.CurrActionName == actionName)
                {
                    // The lambda captures the device and the action name. ActionTimeOutThread
                    // takes the device as object and tests its type before use.
                    excuteDeviceInfo.ActionWaitThread = new Thread(() => ActionTimeOutThread(excuteDeviceInfo, actionName));
                    excuteDeviceInfo.ActionWaitThread.Start();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 动作机器人超时线程
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="actionName"></param>
        private static void ActionTimeOutThread(object obj, string actionName)
        {
            try
            {
                if (obj is DeviceInfo excuteDeviceInfo)
                {
                    // Candidates are the actions with a non-blank waittime, narrowed to those
                    // bound to the current action or bound to nothing. Unbound ones act as a
                    // fallback for every action.
                    var safeList = CurrSpeechRegcognActionList.Where(t => !string.IsNullOrWhiteSpace(t.waittime))?.ToList();
                    safeList = safeList.Where(t => t.bindingname == excuteDeviceInfo.CurrActionName || string.IsNullOrWhiteSpace(t.bindingname)).ToList();
                    SpeechRegcognAction excuteModel = new SpeechRegcognAction();
                    if (safeList.Count > 0)
                    {
                        // Take a bound action with waittime "10" and an unbound one with "5". The
                        // minimum is 5, so only the unbound action survives and is chosen. If both
                        // had "5", the bound one wins at the next step. The filter compares
                        // strings, so "05" does not equal "5" and would be dropped. A non-numeric
                        // waittime throws here, and the empty catch below ends the thread with no
                        // timeout.
                        int minWait = safeList.Min(t => Convert.ToInt32(t.waittime));
                        safeList = safeList.Where(t => t.waittime == minWait.ToString())?.ToList();
                        excuteModel = safeList.FirstOrDefault(t => t.bindingname == excuteDeviceInfo.CurrActionName);
                        if (excuteModel == null)
                        {
                            excuteModel = safeList.FirstOrDefault(t => string.IsNullOrWhiteSpace(t.bindingname));
                        }
                        // Nothing is left when every entry at the minimum failed the text
                        // comparison. The thread then ends without logging.
                        if (excuteModel == null) return;
                        CommonExcute.WriteLog($"检测到需要等待超时Action ExcuteModel = [{CommonExcute.ObjectToString(excuteModel)}]");
                        // The wait lasts waittime seconds in one-second steps. It stops early as
                        // soon as the device's current action differs from the one this check was
                        // started for.
                        for (int i = 0; i < Convert.ToInt32(excuteModel.waittime); i++)
                        {
                            if (excuteDeviceInfo.CurrActionName != actionName)
                                break;
                            Thread.Sleep(1000);
                        }
                        // The fallback fires only if the device is still on the same action and AI
                        // running is enabled. It runs on its own task so this thread can finish at
                        // once. It is the one caller here that passes true to ActionExcute.
                        if (excuteDeviceInfo.CurrActionName == actionName && excuteDeviceInfo.AIRunEnable)
                        {
                            CommonExcute.WriteLog($"超时跳转Action CurrActionName=[{excuteDeviceInfo.CurrActionName}] ExcuteModel = [{CommonExcute.ObjectToString(excuteModel)}]");
                            Task.Factory.StartNew(() =>
                            {
                                ActionExcute(excuteDeviceInfo, excuteModel, "", true);
                            });
                        }
                    }
                    else
                    {
                        CommonExcute.WriteLog($"没有检测到需要等待超时Action CurrActionName = [{excuteDeviceInfo.CurrActionName}]");
                    }
                }
                else
                {
                    CommonExcute.WriteLog($"等待超时Action ExcuteDeviceInfo = NULL");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads every row of recognsign into id/name models and then replaces RecognSignList. A
        /// null table gives an empty list. A bad row throws before the assignment, so the previous
        /// list stays in place.
        /// </summary>
        public static void InitRecognSign()
        {
            try
            {
                string sql = string.Empty;
                DataTable recognSignTable = new DataTable();
                List<RecognSignModel> resultList = new List<RecognSignModel>();
                sql = "select * from recognsign";
                recognSignTable = SQLiteCommon.GetDataTableBySql(sql);
                if (recognSignTable != null)
                {
                    foreach (DataRow dr in recognSignTable.Rows)
                    {
                        RecognSignModel recognSignModel = new RecognSignModel();
                        recognSignModel.id = Convert.ToInt32(dr["id"]);
                        recognSignModel.name = dr["name"].ToString();
                        resultList.Add(recognSignModel);
                    }
                }
                RecognSignList = resultList;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// Fills RecognSignDetailList from recognsigndetails. Each detail points to its sign
        /// through signid, and min and max are kept as strings without parsing. As with
        /// InitRecognSign, the list is replaced only after every row converts.
        /// </summary>
        public static void InitRecognSignDetail()
        {
            try
            {
                List<RecognSignDetailModel> resultList = new List<RecognSignDetailModel>();
                string sql = "select * from recognsigndetails";
                var dt = SQLiteCommon.GetDataTableBySql(sql);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        RecognSignDetailModel recognSignDetailModel = new RecognSignDetailModel();
                        recognSignDetailModel.id = Convert.ToInt32(dr["id"]);
                        recognSignDetailModel.signid = Convert.ToInt32(dr["signid"]);
                        recognSignDetailModel.name = dr["name"].ToString();
                        recognSignDetailModel.min = dr["min"].ToString();
                        recognSignDetailModel.max = dr["max"].ToString();
                        resultList.Add(recognSignDetailModel);
                    }
                }
                RecognSignDetailList = resultList;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 初始化海外坐席Action最大次数等配置
        /// </summary>
        public static void InitHsbActionMaxCount()
        {
            try
            {
                // Loading happens only while the list is empty. Once it holds entries, later calls
                // do nothing. If the table returns no rows, the list stays empty and the next call
                // queries again.
                if (HsbActionMaxCountList.Count == 0)
                {
                    string sql = $"select * from actionmaxcount";
                    DataTable dt = HsbSQLite.GetDataTableBySql(sql);
                    List<ActionMaxCountModel> resultList = new List<ActionMaxCountModel>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        ActionMaxCountModel model = new ActionMaxCountModel();
                        model.id = Convert.ToInt32(dr["id"]);
                        model.actionname = dr["actionname"].ToString();
                        model.maxcount = Convert.ToInt32(dr["maxcount"]);
                        model.maxgoto = dr["maxgoto"].ToString();
                        resultList.Add(model);
                    }
                    // The row named "SystemQuestionCount" is taken out of the per-action list and
                    // kept on its own. If it is missing, a fresh model is used instead, so after
                    // this block HsbQuestionLastMaxCountModel is not null.
                    HsbQuestionLastMaxCountModel = resultList.FirstOrDefault(t => t.actionname == "SystemQuestionCount");
                    if (HsbQuestionLastMaxCountModel != null)
                    {
                        resultList.Remove(HsbQuestionLastMaxCountModel);
                    }
                    else
                    {
                        HsbQuestionLastMaxCountModel = new ActionMaxCountModel();
                    }
                    HsbActionMaxCountList = resultList;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 初始化海外坐席语音识别Action列表
        /// </summary>
        public static void InitHsbSpeechRecognList()
        {
            try
            {
                // The query runs only while HsbSpeechRegcognActionList is empty. It reads the same
                // table as InitSpeechRecognList, but through HsbSQLite, and it also sets
                // isaimainaction, isgotonextmainaction, isquestionaction and audiototext.
                if (HsbSpeechRegcognActionList.Count == 0)
                {
                    string sql = string.Empty;
                    sql = $"select * from speechrecognaction";
                    DataTable actionTable = HsbSQLite.GetDataTableBySql(sql);
                    List<SpeechRegcognAction> resultList = new List<SpeechRegcognAction>();
                    if (actionTable != null && actionTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in actionTable.Rows)
                        {
                            SpeechRegcognAction model = new SpeechRegcognAction();
                            model.id = Convert.ToInt32(dr["id"]);
                            // Each text column passes through CommonExcute.StringDecrypt with
                            // AISetStateInfo.ActionPassword, while id, the boolean columns and
                            // audiototext are read as stored.
                            model.name = CommonExcute.StringDecrypt(dr["name"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.bindingname = CommonExcute.StringDecrypt(dr["bindingname"].ToString(), AISetStateInfo.ActionPassword, false);
                            // Carriage returns are removed and line feeds become commas, so a
                            // keyword cell of "a\r\nb" becomes "a,b".
                            model.keyword = CommonExcute.StringDecrypt(dr["keyword"].ToString(), AISetStateInfo.ActionPassword, false).Replace("\r", "").Replace("\n", ",");
                            model.audiofile = CommonExcute.StringDecrypt(dr["audiofile"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.smscontent = CommonExcute.StringDecrypt(dr["smscontent"].ToString(), AISetStateInfo.ActionPassword, false);
                            // Convert.ToBoolean accepts only "True" or "False" in any letter case.
                            // An empty or other value throws, which aborts the whole load and
                            // leaves the list as it was.
                            model.ishangup = Convert.ToBoolean(dr["ishangup"].ToString());
                            model.istransfer = Convert.ToBoolean(dr["istransfer"].ToString());
                            model.GoTo = CommonExcute.StringDecrypt(dr["goto"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.gotowait = CommonExcute.StringDecrypt(dr["gotowait"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.waittime = CommonExcute.StringDecrypt(dr["waittime"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.identtype = CommonExcute.StringDecrypt(dr["identtype"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.isunrecogn = Convert.ToBoolean(dr["isunrecogn"].ToString());
                            model.isgotolastaction = Convert.ToBoolean(dr["isgotolastaction"].ToString());
                            model.isrecognany = Convert.ToBoolean(dr["isrecognany"].ToString());
                            model.iscallin = Convert.ToBoolean(dr["iscallin"].ToString());
                            model.iscallout = Convert.ToBoolean(dr["iscallout"].ToString());
                            model.ismainaction = Convert.ToBoolean(dr["ismainaction"].ToString());
                            // These three flags use a lower-case comparison instead, so any value
                            // other than "true", including empty, becomes false rather than
                            // throwing.
                            model.isaimainaction = dr["isaimainaction"].ToString().ToLower() == "true" ? true : false;
                            model.isgotonextmainaction = dr["isgotonextmainaction"].ToString().ToLower() == "true" ? true : false;
                            model.isquestionaction = dr["isquestionaction"].ToString().ToLower() == "true" ? true : false;
                            model.audiototext = dr["audiototext"].ToString();
                            resultList.Add(model);
                        }
                    }
                    HsbSpeechRegcognActionList = resultList;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 初始化骚谍电话优先级配置列表
        /// </summary>
        public static void InitDialFirstList()
        {
            try
            {
                // The list is replaced with an empty one before the query runs, and there is no
                // emptiness guard, so each call reloads it. A failure partway through leaves the
                // list empty or partly filled.
                DialFirstList = new List<DialFirstModel>();
                string sql = string.Format("select * from dialfirst");
                DataTable dt = SQLiteCommon.GetDataTableBySql(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    DialFirstModel model = new DialFirstModel();
                    model.id = Convert.ToInt32(dr["id"]);
                    model.devicename = dr["devicename"].ToString();
                    model.first = dr["first"].ToString();
                    DialFirstList.Add(model);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }

        /// <summary>
        /// 初始化语音识别Action列表
        /// </summary>
        public static void InitSpeechRecognList()
        {
            try
            {
                // Loads SpeechRegcognActionList only once, while it is empty, from the
                // SQLiteCommon database. Unlike the Hsb loader it does not set isaimainaction,
                // isgotonextmainaction, isquestionaction or audiototext.
                if (SpeechRegcognActionList.Count == 0)
                {
                    string sql = string.Empty;
                    sql = $"select * from speechrecognaction";
                    DataTable actionTable = SQLiteCommon.GetDataTableBySql(sql);
                    List<SpeechRegcognAction> resultList = new List<SpeechRegcognAction>();
                    if (actionTable != null && actionTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in actionTable.Rows)
                        {
                            SpeechRegcognAction model = new SpeechRegcognAction();
                            model.id = Convert.ToInt32(dr["id"]);
                            model.name = CommonExcute.StringDecrypt(dr["name"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.bindingname = CommonExcute.StringDecrypt(dr["bindingname"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.keyword = CommonExcute.StringDecrypt(dr["keyword"].ToString(), AISetStateInfo.ActionPassword, false).Replace("\r", "").Replace("\n", ",");
                            model.audiofile = CommonExcute.StringDecrypt(dr["audiofile"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.smscontent = CommonExcute.StringDecrypt(dr["smscontent"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.ishangup = Convert.ToBoolean(dr["ishangup"].ToString());
                            model.istransfer = Convert.ToBoolean(dr["istransfer"].ToString());
                            model.GoTo = CommonExcute.StringDecrypt(dr["goto"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.gotowait = CommonExcute.StringDecrypt(dr["gotowait"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.waittime = CommonExcute.StringDecrypt(dr["waittime"].ToString(), AISetStateInfo.ActionPassword, false);
                            model.identtype = CommonExcute.StringDecrypt(dr["identtype"].ToString(), AISetStateInfo.ActionPassword, false);
                            // The boolean columns follow the same rule as the Hsb loader: one
                            // unparseable cell throws, and no list is assigned on that call.
                            model.isunrecogn = Convert.ToBoolean(dr["isunrecogn"].ToString());
                            model.isgotolastaction = Convert.ToBoolean(dr["isgotolastaction"].ToString());
                            model.isrecognany = Convert.ToBoolean(dr["isrecognany"].ToString());
                            model.iscallin = Convert.ToBoolean(dr["iscallin"].ToString());
                            model.iscallout = Convert.ToBoolean(dr["iscallout"].ToString());
                            model.ismainaction = Convert.ToBoolean(dr["ismainaction"].ToString());
                            resultList.Add(model);
                        }
                    }
                    // The list is assigned even when the table was null or empty. An empty result
                    // therefore leaves the count at zero, and the next call tries the query again.
                    SpeechRegcognActionList = resultList;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, null);
            }
        }
    }
}
