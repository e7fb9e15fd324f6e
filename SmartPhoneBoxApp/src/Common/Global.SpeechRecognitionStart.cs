/*
 * Starts live speech recognition for one device: under RealTimeState.AISetLock it finds the
 * configured capture card by name, opens a stereo NAudio recorder, connects to a recognition back
 * end chosen by an AIType code, and streams one channel of the audio to it. The recorder, the
 * sockets or SDK objects and the run flags all live on the DeviceInfo, and the recorder's
 * DataAvailable handlers read them at send time. Message handlers parse replies and pass
 * recognised text to notifyResule. Static state such as AlyRightRecordDataLength, ActionCountList
 * and AIType is shared by every device. Whether recording starts before or after the connection
 * differs by branch.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SmartPhoneBoxApp.Common;
using NPOI.HSSF.UserModel;
using YTNlsCommonSDKDotNet;
using System;
using System.Collections.Generic;
using NAudio.Wave;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Management;
namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// Starts speech recognition for one device, choosing the path by which configuration is
        /// enabled: AISetStateInfo (account checked through AIInfoModel) first, else
        /// WebAIConfigInfo. Any exception stops the device's recognition, waits 1 s and calls this
        /// method again, at most three times in a row (retryCount counts them).
        /// </summary>
        private static void SpeechRecognStart(DeviceInfo excuteDeviceInfo, int retryCount = 0)
        {
            try
            {
                // The whole WebAIConfigInfo object is serialised into the log on every call. This
                // happens before the lock is taken and before the device type is tested, so MT7688
                // devices also write it, and so does each retry started from the catch block.
                CommonExcute.WriteLog(string.Format("WebAIConfig = [{0}]", CommonExcute.ObjectToString(WebAIConfigInfo)));
                // This line and the matching one inside the lock are written on either side of the
                // wait for AISetLock. The gap between their timestamps in the log is the time this
                // call spent blocked behind another holder of the lock.
                CommonExcute.WriteLog(string.Format("[{0}] aisetlock lock start ", excuteDeviceInfo?.deviceName));
                // All starts and changes of AI state hold RealTimeState.AISetLock, so two starts
                // for one device cannot interleave. An exception leaves the lock before the catch
                // block runs, so the retry in the catch takes the lock again.
                lock (RealTimeState.AISetLock)
                {
                    // Everything below runs with AISetLock held. That includes sound-card polling,
                    // token requests, socket handshakes and every Thread.Sleep pause between them,
                    // so a single start can keep other holders of the lock waiting for many
                    // seconds.
                    CommonExcute.WriteLog(string.Format("[{0}] aisetlock lock start true ", excuteDeviceInfo?.deviceName));
                    // MT7688 devices never start recognition here. The null-conditional only
                    // guards this comparison; the lines after it read excuteDeviceInfo directly.
                    if (excuteDeviceInfo?.deviceType != DeviceType.MT7688)
                    {
                        // The recognised-sign list is reset on every call, even when recognition
                        // is already running and nothing else changes.
                        excuteDeviceInfo.CallRecognSignList = new List<string>();
                        // The AIRunEnable guard makes a second call a no-op while recognition is
                        // running, so sockets and recorders are not created twice.
                        if (AISetStateInfo.AIEnable && !excuteDeviceInfo.AIRunEnable)
                        {
                            // CheckDeviceEnable is called with true as its second argument. A
                            // false result ends the call before anything else is touched:
                            // AIRunEnable stays false, no recorder or socket exists and
                            // SetAIUseIndex is not reached. Only the CallRecognSignList reset
                            // above has already taken effect.
                            if (!CommonExcute.CheckDeviceEnable(excuteDeviceInfo, true))
                            {
                                return;
                            }
                            // The use-function check runs before the account is validated, so it
                            // is called even for a start that the account check rejects a few
                            // lines below.
                            CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo.deviceName, (int)DeviceUseFunction.AIShibie);
                            CommonExcute.WriteLog(string.Format("客户端语音识别 --> 启动"));
                            // ActionCountList is static, so replacing it here discards the entries
                            // gathered for every device, not only for the one being started. The
                            // reset happens as soon as the device check passes, before the account
                            // or the sound card is known to be usable.
                            ActionCountList = new List<ActionCountModel>();
                            // HsbEnable and HsbName only choose which of two log lines is written.
                            // Nothing later in this method reads them, so they do not change which
                            // recognition branch runs.
                            if (AISetStateInfo.HsbEnable == true && !string.IsNullOrWhiteSpace(AISetStateInfo.HsbName))
                            {
                                CommonExcute.WriteLog(string.Format("话术 --> 话术包"));
                            }
                            else
                            {
                                CommonExcute.WriteLog(string.Format("话术 --> 自定义"));
                            }
                            // The account must exist, have a non-zero ID, be enabled and not be
                            // past EndDateTime. The stored password must equal the MD5 of the
                            // configured one ("x" format, Unicode bytes). When PC binding is on,
                            // one comma-separated entry must equal PCCode or the name of any known
                            // device. Any failure is logged, shown to the user for 5 s and ends
                            // the start.
                            if (AIInfoModel == null || AIInfoModel.ID == 0
                                    || AIInfoModel.IsEnable == false
                                    || (!string.IsNullOrWhiteSpace(AIInfoModel.EndDateTime) && (Convert.ToDateTime(AIInfoModel.EndDateTime)) < DateTime.Now)
                                    || AIInfoModel.Password != CommonExcute.MD5Encry(AISetStateInfo.Password, "x", "Unicode")
                                    || (AIInfoModel.IsBindingPCCodeEnable && !AIInfoModel.BindingPCCode.Split(',').Any(t => t == PCCode || DeviceList.Any(p => p.deviceName == t)))
                                    )
                            {
                                // Example: with IsBindingPCCodeEnable on and BindingPCCode
                                // "PC1,DevA", the binding test passes when PCCode is "PC1" or some
                                // DeviceList entry is named "DevA". Entries are not trimmed, so
                                // "PC1, DevA" only matches a name of " DevA". A non-empty
                                // EndDateTime that Convert.ToDateTime cannot parse throws, which
                                // skips this branch and goes to the retry in the catch block.
                                CommonExcute.WriteLog(string.Format("[{0}]客户端语音识别 --> 启动失败 PCCode = [{1}] model=[{2}]", excuteDeviceInfo.deviceName, PCCode, CommonExcute.ObjectToString(AIInfoModel)));
                                // Dispatcher.Invoke runs the dialog call on the UI thread and
                                // waits for that call to return before the return below. It does
                                // so while AISetLock is still held.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The message joins the device name in brackets, a localised
                                    // failure text and, after a line break, a second localised
                                    // text. Both texts are looked up by key with GetStringByName,
                                    // and the caption is looked up the same way.
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(string.Format("[{0}]{1}{2}", excuteDeviceInfo.deviceName, CommonExcute.GetStringByName("yuyinshibieqidongshibai"), "\r\n" + CommonExcute.GetStringByName("lianwanghuoquzhanghaoshibai")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.ERROR, null, 5);
                                }));
                                // Returning here leaves AIRunEnable false and skips SetAIUseIndex,
                                // which the branches below reach even when they fail.
                                return;
                            }
                            // The static AIType takes the account's code before the code is
                            // checked, so it is overwritten even when no branch below matches. The
                            // web path further down does not assign it.
                            AIType = AIInfoModel.AIType;
                            string aiTypeName = string.Empty;
                            // The switch only picks a display name for the log. Branch selection
                            // below compares AIInfoModel.AIType again, so a code outside "0" to
                            // "3" logs the default name, starts nothing and goes straight to
                            // SetAIUseIndex.
                            switch (AIInfoModel.AIType)
                            {
                                case "0":
                                    aiTypeName = "阿里云";
                                    break;
                                case "1":
                                    aiTypeName = "讯飞";
                                    break;
                                case "2":
                                    aiTypeName = "百度";
                                    break;
                                case "3":
                                    aiTypeName = "腾讯";
                                    break;
                                default:
                                    aiTypeName = "未知";
                                    break;
                            }
                            CommonExcute.WriteLog(string.Format("语音识别平台：[{0}]", aiTypeName));
                            // The time-difference record starts at zero for each new recognition
                            // run.
                            excuteDeviceInfo.AITimeDiffRecordTime = 0;
                            // In this branch recording starts before any network work. The token
                            // request and up to three socket handshakes follow while audio is
                            // already being captured and dropped.
                            if (AIInfoModel.AIType == "0")
                            {
                                // 8 kHz stereo capture. The per-channel byte layouts in
                                // AlyRightRecordIndexList depend on this rate, through
                                // AlyRightRecordDataLength below.
                                int sampleRate = 8000;
                                List<string> waveInDeviceNames = new List<string>();
                                // The card list is polled up to 5 times, 1 s apart, because the
                                // capture device may appear only after a short delay. The loop
                                // stops early once a name matches.
                                for (int i = 0; i < 5; i++)
                                {
                                    // The list is cleared at the start of each poll, so it only
                                    // holds the names seen in the latest enumeration. The match
                                    // test after the loop relies on that last list.
                                    waveInDeviceNames.Clear();
                                    // Device numbers run from 0 to DeviceCount - 1, so a name's
                                    // position in this list is the number later given to
                                    // WaveInEventAI.DeviceNumber. Example: with cards "Line In"
                                    // and "USB Mic", "USB Mic" sits at position 1 and records as
                                    // device 1.
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    // With an empty or blank InAudioName the inner test is
                                    // skipped, so the loop never breaks early. All five polls and
                                    // five one-second sleeps run before the branch falls through
                                    // to the no-card log.
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        // Matching is case-insensitive and by substring, so a
                                        // configured name such as "USB" matches any card whose
                                        // product name contains it.
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    // The pause also follows the fifth poll, so a card that never
                                    // appears costs 5 s here, all of it under AISetLock.
                                    Thread.Sleep(1000);
                                }
                                // The match is taken from the last poll's list. When it fails,
                                // nothing is created: the else branch only logs, AIRunEnable stays
                                // false and the method goes on to SetAIUseIndex.
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    // The first matching entry gives the WaveIn device number. If
                                    // no entry matches, index stays -1.
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            // IndexOf returns the first equal entry, which is the
                                            // same one the loop stopped on. With two cards of
                                            // identical product name, the lower-numbered one is
                                            // used. Example: names ["Mic", "USB Audio", "USB
                                            // Audio"] with InAudioName "usb" give index 1.
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    // A log line is written before and after each recorder step.
                                    // The last one written shows which step was running when a
                                    // stall or an exception occurred.
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI = new WaveInEvent(); start", excuteDeviceInfo?.deviceName));
                                    // A fresh WaveInEvent is always created here, so handlers
                                    // attached to an earlier recorder are not reused.
                                    excuteDeviceInfo.WaveInEventAI = null;
                                    if (excuteDeviceInfo.WaveInEventAI == null)
                                    {
                                        excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    }
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat({1}, 2); start", excuteDeviceInfo?.deviceName, sampleRate));
                                    // NAudio's WaveFormat(rate, channels) constructor uses 16-bit
                                    // samples, so each stereo frame is 4 bytes: two for the first
                                    // channel, then two for the second. The index lists and the
                                    // 3200-byte figure below depend on that layout.
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(sampleRate, 2);
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.DeviceNumber = index; start", excuteDeviceInfo?.deviceName));
                                    // 100 ms of 16-bit stereo audio at this rate is (8000 / 10) *
                                    // 4 = 3200 bytes. When the length changes, the cached index
                                    // list is dropped so that AlyRightRecordIndexList is rebuilt
                                    // for the new buffer size.
                                    if (AlyRightRecordDataLength != (sampleRate / 10) * 4)
                                    {
                                        // AlyRightRecordDataLength and its index cache are static
                                        // and shared by every device. Both this path and the web
                                        // path use 8000 Hz, so after the first start the length
                                        // already equals 3200 and the cached list is kept.
                                        AlyRightRecordDataLength = (sampleRate / 10) * 4;
                                        alyRightRecordIndexList = null;
                                    }
                                    // index is at least 0 here. The test above guarantees that one
                                    // name matches, and the loop stops on that name.
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    // Each entry of AlyRightRecordIndexList lists the buffer byte
                                    // positions for one outgoing chunk. Only the selected
                                    // channel's bytes are sent, one frame per entry.
                                    excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                    {
                                        try
                                        {
                                            // One list is reused for every chunk of the buffer. It
                                            // is cleared after each send, so every message holds
                                            // exactly one index entry's bytes.
                                            List<byte> tmpDatas = new List<byte>();
                                            // Byte positions come from the shared index list, not
                                            // from a.BytesRecorded, so each callback buffer must
                                            // be long enough to hold every listed position. An
                                            // index outside the buffer throws, ends the remaining
                                            // sends of that callback and is logged by the catch
                                            // below.
                                            foreach (var list in AlyRightRecordIndexList)
                                            {
                                                foreach (var l in list)
                                                {
                                                    tmpDatas.Add(a.Buffer[l]);
                                                }
                                                // AIIndex stays -1 until the socket handshake
                                                // succeeds, so audio recorded during the handshake
                                                // is dropped rather than sent to a closed or unready
                                                // socket.
                                                if (excuteDeviceInfo.AIIndex != -1)
                                                {
                                                    // ALYWs is read when each chunk is sent, not when
                                                    // the handler is attached. After the reconnect loop
                                                    // below replaces the socket, audio goes to whichever
                                                    // socket is current.
                                                    excuteDeviceInfo.ALYWs.Send(tmpDatas.ToArray());
                                                }
                                                tmpDatas.Clear();
                                            }
                                        }
                                        catch (Exception ex1)
                                        {
                                            // A send failure only drops the rest of this buffer.
                                            // Recording goes on, and the next callback tries again
                                            // from its first chunk.
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别发送数据异常 {1}", excuteDeviceInfo.deviceName, ex1.ToString()));
                                        }
                                    };
                                    // The stop handler only writes a log line. It does not change
                                    // AIRunEnable, AIIndex or any socket.
                                    excuteDeviceInfo.WaveInEventAI.RecordingStopped += (s, a) =>
                                    {
                                        try
                                        {
                                            CommonExcute.WriteLog(string.Format("AI Record Stop [{0}]", excuteDeviceInfo.deviceName));
                                        }
                                        catch (Exception ex1)
                                        {
                                            CommonExcute.WriteException(ex1);
                                        }
                                    };
                                    // Recording starts before the token and socket exist. AIIndex
                                    // = -1 keeps the DataAvailable handler from sending until the
                                    // connection is confirmed.
                                    excuteDeviceInfo.AIIndex = -1;
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.StartRecording(); start", excuteDeviceInfo?.deviceName));
                                    // StartRecording is called once here, not in a retry loop as
                                    // in the other branches. An exception here leaves the lock and
                                    // reaches the outer catch, which stops, waits and starts
                                    // again.
                                    excuteDeviceInfo.WaveInEventAI.StartRecording();
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.StartRecording(); start true", excuteDeviceInfo?.deviceName));
                                    string token = string.Empty;
                                    // resultMsg is filled by GetALYToken through ref. It is only
                                    // used in the log line after each request.
                                    string resultMsg = string.Empty;
                                    // The secret is masked in the log; only the key ID is written.
                                    CommonExcute.WriteLog(string.Format("Send GetALYToken({0},{1}) Start", AIInfoModel.AccessKeyID, "******"));
                                    // From here until AIIndex becomes 1, the recorder is running
                                    // but the AIIndex check in the handler drops every chunk.
                                    token = CommonExcute.GetALYToken(AIInfoModel.AccessKeyID, AIInfoModel.AccessKeySecret, ref resultMsg);
                                    CommonExcute.WriteLog(string.Format("Return GetALYToken {0} resultMsg = {1}", token, resultMsg));
                                    // When the first token request fails, the local clock is set
                                    // from network time if that time is plausible. The token is
                                    // then requested up to 3 more times, 500 ms apart.
                                    if (string.IsNullOrWhiteSpace(token))
                                    {
                                        // A result not later than the fixed lower bound in the
                                        // test, such as DateTime.MinValue, leaves the local clock
                                        // untouched. The clock is set at most once, before the
                                        // retries, not between them.
                                        var tmpDate = CommonExcute.GetNetDatetime();
                                        if (tmpDate > new DateTime(2000, 1, 1))
                                        {
                                            CommonExcute.SetLocalDateTime(tmpDate);
                                        }
                                        // Worst case: the first request plus three retries, with a
                                        // 500 ms pause after each failed retry including the last.
                                        // That is 1.5 s of pauses on top of the four request
                                        // times.
                                        for (int u = 0; u < 3; u++)
                                        {
                                            CommonExcute.WriteLog(string.Format("Send GetALYToken({0},{1}) Start", AIInfoModel.AccessKeyID, "******"));
                                            token = CommonExcute.GetALYToken(AIInfoModel.AccessKeyID, AIInfoModel.AccessKeySecret, ref resultMsg);
                                            CommonExcute.WriteLog(string.Format("Return GetALYToken {0} resultMsg = {1}", token, resultMsg));
                                            if (!string.IsNullOrWhiteSpace(token))
                                                break;
                                            Thread.Sleep(500);
                                        }
                                    }
                                    // An empty token skips the connection block. AIIndex is still
                                    // -1 from before recording started, which sends the method
                                    // into both failure dialogs below.
                                    if (!string.IsNullOrWhiteSpace(token))
                                    {
                                        // The two flags are locals, but the OnMessage handlers
                                        // capture them. The handlers set them on the socket's
                                        // thread while this thread polls them in the wait loop.
                                        bool alyConnected = false;
                                        bool alyReturn = false;
                                        // A missing or non-numeric NoiseThreshold falls back to 0.
                                        int noiseThreshold = 0;
                                        // Only NoiseThreshold is guarded here.
                                        // AISetStateInfo.Silence in the payload below is converted
                                        // without a try, so a non-numeric value throws to the
                                        // outer catch and restarts the whole start.
                                        try
                                        {
                                            // WebAIConfigInfo is read here even on the account
                                            // path. If it is null, the NullReferenceException also
                                            // lands in this catch and the threshold stays 0.
                                            noiseThreshold = Convert.ToInt32(WebAIConfigInfo.NoiseThreshold);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        // The sample rate sent to the service must match the
                                        // capture rate above. Intermediate results are requested
                                        // only when FastReturn is on.
                                        var sendPayload = new ALYSendPayload()
                                        {
                                            format = "pcm",
                                            sample_rate = sampleRate,
                                            max_sentence_silence = Convert.ToInt32(AISetStateInfo.Silence),
                                            enable_semantic_sentence_detection = true,
                                            enable_punctuation_prediction = true,
                                            enable_intermediate_result = (AISetStateInfo.FastReturn == true) ? true : false,
                                            speech_noise_threshold = noiseThreshold
                                        };
                                        // Up to 3 connection attempts. Each attempt closes the
                                        // previous socket and resets both flags, so a late reply
                                        // from an old socket is not taken as success.
                                        for (int i = 0; i < 3; i++)
                                        {
                                            if (excuteDeviceInfo.ALYWs != null)
                                            {
                                                excuteDeviceInfo.ALYWs.Close();
                                            }
                                            alyReturn = false;
                                            alyConnected = false;
                                            string url = AIInfoModel.ALYUrl;
                                            if (string.IsNullOrWhiteSpace(url))
                                            {
                                                url = Config.ALYAsrWsUrl;
                                            }
                                            // The token is appended as a query parameter to the
                                            // configured URL, or to Config.ALYAsrWsUrl when none
                                            // is set.
                                            url = url + string.Format("?token={0}", token);
                                            // The start frame is rebuilt for every attempt from
                                            // the same AppKey, token and payload object, so all
                                            // attempts ask for the same settings.
                                            var startData = CommonExcute.GetALYStartJson(AIInfoModel.AppKey, token, sendPayload);
                                            // Each attempt makes a new socket and attaches a new
                                            // handler to it, but all handlers capture the same two
                                            // flags. The flags are reset just before this, so a
                                            // reply can only mark success after that reset.
                                            excuteDeviceInfo.ALYWs = new WebSocketSharp.WebSocket(url);
                                            excuteDeviceInfo.ALYWs.OnMessage += (s, a) =>
                                            {
                                                // Every message is written raw to the log before any
                                                // decision, so handshake replies and results both
                                                // appear there.
                                                var res = CommonExcute.StringToObject<ALYResultModel>(a.Data);
                                                CommonExcute.WriteLog(a.Data);
                                                // The first message after the start frame is the
                                                // handshake reply. Only header.status 20000000 marks
                                                // the socket as connected. Any reply ends the wait,
                                                // and the message is not forwarded as a result.
                                                if (!alyConnected)
                                                {
                                                    if (res != null && res.header != null && res.header.status == 20000000)
                                                    {
                                                        alyConnected = true;
                                                    }
                                                    alyReturn = true;
                                                    return;
                                                }
                                                // After the handshake, TranscriptionResultChanged is
                                                // forwarded as a partial result (isEndResult 0, time
                                                // 0). SentenceEnd is forwarded as final, with the
                                                // sentence begin time.
                                                if (res.header.name == "TranscriptionResultChanged")
                                                {
                                                    // In this branch notifyResule is called directly on
                                                    // the socket's message thread, so a slow result
                                                    // consumer delays handling of the next message. The
                                                    // XFWs and TXWs handlers hand their results over on
                                                    // a task instead.
                                                    notifyResule(new ResultModel()
                                                    {
                                                        deviceName = excuteDeviceInfo.deviceName,
                                                        isEndResult = 0,
                                                        resultMsg = res.payload.result,
                                                        sentenceTime = 0
                                                    });
                                                }
                                                else if (res.header.name == "SentenceEnd")
                                                {
                                                    // A SentenceEnd message carries begin_time, which is
                                                    // passed on as sentenceTime. Other header names
                                                    // arriving after the handshake are logged above and
                                                    // otherwise ignored.
                                                    notifyResule(new ResultModel()
                                                    {
                                                        deviceName = excuteDeviceInfo.deviceName,
                                                        isEndResult = 1,
                                                        resultMsg = res.payload.result,
                                                        sentenceTime = res.payload.begin_time
                                                    });
                                                }
                                            };
                                            // ReadyState is not checked after Connect here, unlike
                                            // the XFWs, BDWs and TXWs branches. Whether the
                                            // attempt counts as a success is decided only by the
                                            // handshake reply seen in the wait loop.
                                            excuteDeviceInfo.ALYWs.Connect();
                                            // The start frame has to go out right after Connect.
                                            // The handshake reply that the wait loop below watches
                                            // for answers it.
                                            excuteDeviceInfo.ALYWs.Send(startData);
                                            // Waits up to 5 s, in 1 s steps, for the handshake
                                            // reply.
                                            for (int j = 0; j < 5; j++)
                                            {
                                                // The flag is tested before each pause, so a reply
                                                // that has already arrived ends the wait at once.
                                                // Worst case per attempt is 5 s here plus the 1 s
                                                // pause below, so three failed attempts hold the
                                                // lock for about 18 s plus connect time.
                                                if (alyReturn)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            // A reply with any other status still sets alyReturn
                                            // and ends the wait early. The attempt counts as
                                            // failed, and the next one starts after the 1 s pause.
                                            if (alyConnected)
                                            {
                                                break;
                                            }
                                            // This pause runs only after a failed attempt, since a
                                            // success breaks out first.
                                            Thread.Sleep(1000);
                                        }
                                        // AIIndex 1 opens the audio path in the DataAvailable
                                        // handler. -1 keeps it closed and leads to the failure
                                        // dialog below.
                                        excuteDeviceInfo.AIIndex = alyConnected ? 1 : -1;
                                    }
                                    else
                                    {
                                        // This dialog is passed 10 where the other failure dialogs
                                        // pass 5 in the same argument position, and it is followed
                                        // by the AppKey dialog further down.
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败,AccessKeyID或AccessKeySecret无效", excuteDeviceInfo.deviceName));
                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(string.Format("[{0}]{1}{2}", excuteDeviceInfo.deviceName, CommonExcute.GetStringByName("yuyinshibieqidongshibai"), "\r\n" + CommonExcute.GetStringByName("tishi31")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.ERROR, null, 10);
                                        }));
                                    }
                                    // The run state and per-call lists are reset only once the
                                    // connection is confirmed. On failure, AIRunEnable stays
                                    // false, so a later call can try again.
                                    if (excuteDeviceInfo.AIIndex != -1)
                                    {
                                        // For this type AIStartTime is taken only after the
                                        // handshake, not when recording began. The audio captured
                                        // in between was dropped by the AIIndex check.
                                        excuteDeviceInfo.AIStartTime = DateTime.Now;
                                        // Once AIRunEnable is true, a later call for this device
                                        // fails both start guards, the account one and the web
                                        // one, and does nothing beyond resetting
                                        // CallRecognSignList.
                                        excuteDeviceInfo.AIRunEnable = true;
                                        excuteDeviceInfo.AIDialogResult = string.Empty;
                                        // UnRecordLogList and AIAnswerInfoList are replaced with
                                        // new empty lists, so entries from an earlier run of this
                                        // device are not carried into the new one.
                                        excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
                                        excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                                        CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始 index=[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.AIIndex));
                                    }
                                    else
                                    {
                                        // This branch is also reached when the token fails:
                                        // AIIndex is still -1 from before, so a second dialog
                                        // follows the first.
                                        excuteDeviceInfo.WaveInEventAI.Dispose();
                                        // Clearing the field after Dispose means the next start
                                        // builds its own recorder instead of touching this one.
                                        excuteDeviceInfo.WaveInEventAI = null;
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败,AppKey无效", excuteDeviceInfo.deviceName));
                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            WpfUIKit.Controls.DialogWindow.ShowMessage(string.Format("[{0}]{1}{2}", excuteDeviceInfo.deviceName, CommonExcute.GetStringByName("yuyinshibieqidongshibai"), "\r\n" + CommonExcute.GetStringByName("systemset8")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.ERROR, null, 5);
                                        }));
                                    }
                                }
                                else
                                {
                                    // Without a matching card, no recorder or socket is created
                                    // and AIRunEnable stays false. Only this log line and
                                    // SetAIUseIndex follow.
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (AIInfoModel.AIType == "1")
                            {
                                // In this branch the socket is opened and checked before any sound
                                // card is looked up. xfStartCheck routes messages to the handshake
                                // check until it is cleared after the loop.
                                bool xfConnected = false;//连接状态检查
                                bool xfStartCheck = true;//讯飞启动状态检查
                                bool xfCheckReturn = false;//讯飞启动状态检查返回
                                // xfCheckCode is declared outside the attempt loop and is not
                                // reset per attempt. A non-zero code stored during an earlier
                                // attempt therefore still satisfies the stop test after a later
                                // attempt.
                                string xfCheckCode = string.Empty;
                                // Up to 10 connection attempts. Each builds a new signed URL from
                                // the current Unix time in seconds.
                                for (int k = 0; k < 10; k++)
                                {
                                    // Only xfCheckReturn is reset per attempt. xfConnected keeps
                                    // the value set by the last reply, and the loop is left as
                                    // soon as that value becomes true.
                                    xfCheckReturn = false;
                                    // Convert.ToInt64 rounds TotalSeconds to the nearest whole
                                    // number, with halves going to the even one: 100.5 gives 100
                                    // and 101.5 gives 102. The same string goes into the signature
                                    // and into the ts parameter, so the two agree.
                                    var ws_ts = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
                                    long ws_ts1 = Convert.ToInt64(ws_ts.TotalSeconds);
                                    string ws_ts2 = ws_ts1.ToString();
                                    // signa = HMAC-SHA1 over the lowercase-hex MD5 of (app ID +
                                    // timestamp), keyed with the API key.
                                    string ws_signa1 = CommonExcute.HMACSHA1Encry(CommonExcute.MD5Encry(AIInfoModel.XFAppID + ws_ts2, "x2", "utf8"), AIInfoModel.XFApiKey);
                                    var ws_url = string.Format("wss://rtasr.xfyun.cn/v1/ws?appid={0}&ts={1}&signa={2}&pd=edu", AIInfoModel.XFAppID, ws_ts2, ws_signa1);
                                    // XFWs is replaced by a new socket on every attempt. The
                                    // handler below captures the shared flags, not this particular
                                    // socket.
                                    excuteDeviceInfo.XFWs = new WebSocketSharp.WebSocket(ws_url);
                                    excuteDeviceInfo.XFWs.OnMessage += (s, a) =>
                                    {
                                        try
                                        {
                                            if (!string.IsNullOrWhiteSpace(a.Data))
                                            {
                                                // Newtonsoft.Json is used directly here. A reply
                                                // that fails to parse throws, is caught below and is
                                                // written with WriteException.
                                                var model = JsonConvert.DeserializeObject<XFResultModel>(a.Data);
                                                if (model != null)
                                                {
                                                    // Any non-zero code is kept in xfCheckCode, so the
                                                    // retry loop can stop on a specific code even when
                                                    // the handshake fails.
                                                    if (model.code != "0")
                                                    {
                                                        xfCheckCode = model.code;
                                                        CommonExcute.WriteLog(string.Format("讯飞ResultModel Code != 0 model:[{0}]", a.Data));
                                                    }
                                                    // While checking, code "0" means connected. Any
                                                    // reply ends the wait, and a non-zero code causes
                                                    // the socket to be closed.
                                                    if (xfStartCheck)
                                                    {
                                                        if (model.code == "0")
                                                        {
                                                            xfConnected = true;
                                                        }
                                                        else
                                                        {
                                                            xfConnected = false;
                                                        }
                                                        xfCheckReturn = true;
                                                    }
                                                    else
                                                    {
                                                        // After the check, data holds a nested JSON string
                                                        // that is parsed again. Only type "0" segments are
                                                        // used: their words are joined, and entries with wp
                                                        // "p" are skipped.
                                                        var dataModel = JsonConvert.DeserializeObject<XFData>(model.data);
                                                        if (dataModel != null)
                                                        {
                                                            if (dataModel.cn?.st?.type == "0")
                                                            {
                                                                string tmpDialogResult = string.Empty;
                                                                // Example: cw entries "he", "llo" and "," with wp
                                                                // "p" give "hello". The loops expect rt, ws and cw
                                                                // to be present once type is "0"; a missing list
                                                                // throws and is caught below.
                                                                foreach (var rt in dataModel.cn.st.rt)
                                                                {
                                                                    foreach (var ws in rt.ws)
                                                                    {
                                                                        foreach (var cw in ws.cw)
                                                                        {
                                                                            if (cw.wp != "p")
                                                                            {
                                                                                tmpDialogResult = tmpDialogResult + cw.w;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // Results are handed over on a task so that the
                                                                // socket's message thread is not blocked by
                                                                // notifyResule.
                                                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                                {
                                                                    // isEndResult is recomputed from the same type test
                                                                    // that guarded this block, so it is always 1 here.
                                                                    // The bg value is converted to an int inside the
                                                                    // task.
                                                                    notifyResule(new ResultModel()
                                                                    {
                                                                        deviceName = excuteDeviceInfo.deviceName,
                                                                        isEndResult = dataModel.cn?.st?.type == "0" ? 1 : 0,
                                                                        resultMsg = tmpDialogResult,
                                                                        sentenceTime = Convert.ToInt32(dataModel.cn.st.bg),
                                                                    });
                                                                });
                                                            }
                                                        }
                                                        else
                                                        {
                                                            CommonExcute.WriteLog(string.Format("讯飞ResultModel data 转换失败 model:[{0}]", a.Data));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Both failure logs write the raw message, so a
                                                    // reply that did not fit XFResultModel or XFData can
                                                    // be inspected later.
                                                    CommonExcute.WriteLog(string.Format("讯飞ResultModel转换失败 model:[{0}]", a.Data));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonExcute.WriteException(ex);
                                        }
                                    };
                                    // Connect blocks until the socket opens or fails. When it does
                                    // not open, the wait is skipped and the next attempt starts at
                                    // once with no pause, so ten refused connections pass quickly.
                                    excuteDeviceInfo.XFWs.Connect();
                                    if (excuteDeviceInfo.XFWs.ReadyState == WebSocketSharp.WebSocketState.Open)
                                    {
                                        // Waits up to 10 s, in 1 s steps, for the first reply. A
                                        // socket that answered with a failure is closed before the
                                        // next attempt.
                                        for (int j = 0; j < 10; j++)
                                        {
                                            // Worst case per open socket is ten one-second pauses
                                            // with no reply, so ten silent attempts keep the lock
                                            // for about 100 s.
                                            if (xfCheckReturn)
                                            {
                                                try
                                                {
                                                    // A socket that answered with code "0" stays open
                                                    // and becomes the one the audio handler sends to.
                                                    if (!xfConnected)
                                                        excuteDeviceInfo.XFWs.Close();
                                                    break;
                                                }
                                                catch
                                                {
                                                    // An exception from Close is swallowed, and the wait
                                                    // still ends.
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                    }
                                    // Retrying stops on success or on code "10105". Otherwise the
                                    // loop runs all 10 attempts.
                                    if (xfConnected || xfCheckCode == "10105")
                                    {
                                        break;
                                    }
                                }
                                // From here on, messages are parsed as recognition results instead
                                // of handshake replies.
                                xfStartCheck = false;
                                // The sound-card search runs only after the handshake has
                                // succeeded, so the socket stays idle during up to 5 s of polling
                                // before any audio reaches it.
                                if (xfConnected)
                                {
                                    List<string> waveInDeviceNames = new List<string>();
                                    for (int i = 0; i < 5; i++)
                                    {
                                        waveInDeviceNames.Clear();
                                        for (int device = 0; device < WaveIn.DeviceCount; device++)
                                        {
                                            var tmpWaveIn = WaveIn.GetCapabilities(device);
                                            waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                        }
                                        if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                        {
                                            if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                            {
                                                break;
                                            }
                                        }
                                        Thread.Sleep(1000);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                    {
                                        int index = -1;
                                        foreach (var tmp in waveInDeviceNames)
                                        {
                                            if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                            {
                                                index = waveInDeviceNames.IndexOf(tmp);
                                                break;
                                            }
                                        }
                                        // This branch assigns a new recorder directly, without the
                                        // clear-then-create steps of the AIType "0" branch.
                                        excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                        // 16 kHz stereo capture.
                                        excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(16000, 2);
                                        excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                        // At 16 kHz, 16-bit stereo, one second of audio is 64000
                                        // bytes. The handler forwards 32000 of them, the second
                                        // channel only.
                                        excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                        {
                                            try
                                            {
                                                List<byte> tmpDatas = new List<byte>();
                                                // Keeps bytes 2 and 3 of every 4-byte frame: the
                                                // second 16-bit channel of stereo audio. For
                                                // example, 6400 recorded bytes become 3200 mono
                                                // bytes.
                                                for (int i = 0; i < a.BytesRecorded; i++)
                                                {
                                                    // Example: with BytesRecorded 10 the loop adds
                                                    // Buffer[2], Buffer[3], Buffer[6] and Buffer[7], and
                                                    // bytes 8 and 9 are not sent because they do not
                                                    // complete a frame.
                                                    if ((i + 1) % 4 == 0)
                                                    {
                                                        tmpDatas.Add(a.Buffer[i - 1]);
                                                        tmpDatas.Add(a.Buffer[i]);
                                                    }
                                                }
                                                // Each buffer is sent as one binary message as soon
                                                // as it is filtered. Any exception is swallowed
                                                // without a log, and the next buffer is tried.
                                                excuteDeviceInfo.XFWs.Send(tmpDatas.ToArray());
                                            }
                                            catch
                                            {

                                            }
                                        };
                                        // StartRecording is tried up to 3 times, 1 s apart.
                                        // AIStartTime is set only when a start succeeds, but
                                        // AIRunEnable is set afterwards either way.
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                break;
                                            }
                                            catch
                                            {
                                                // Each failed StartRecording costs 1 s, so three
                                                // failures add 3 s under the lock and leave the
                                                // recorder stopped and AIStartTime at its earlier
                                                // value.
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        excuteDeviceInfo.AIRunEnable = true;
                                        excuteDeviceInfo.AIDialogResult = string.Empty;
                                        excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
                                        excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                                        CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始", excuteDeviceInfo.deviceName));
                                    }
                                    else
                                    {
                                        // AIRunEnable stays false here, so a later call redoes the
                                        // handshake and the card search from the start.
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                    }
                                }
                                else
                                {
                                    // This is reached after all ten attempts fail or after code
                                    // "10105" stops them. Nothing else is created, and AIRunEnable
                                    // stays false.
                                    CommonExcute.WriteLog("讯飞语音识别启动失败");
                                }
                            }
                            else if (AIInfoModel.AIType == "2")
                            {
                                // This branch searches for the sound card first and connects only
                                // when one is found, the reverse of the AIType "1" order.
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    // Recorder setup mirrors the AIType "1" branch: 16 kHz stereo,
                                    // the matched device number and a handler that keeps bytes 2
                                    // and 3 of each frame.
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(16000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    // The handler reads BDWs at send time and is attached before
                                    // the socket object exists. Recording is therefore started
                                    // only after Connect below, when BDWs points to the new
                                    // socket.
                                    excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                    {
                                        try
                                        {
                                            List<byte> tmpDatas = new List<byte>();
                                            for (int i = 0; i < a.BytesRecorded; i++)
                                            {
                                                if ((i + 1) % 4 == 0)
                                                {
                                                    tmpDatas.Add(a.Buffer[i - 1]);
                                                    tmpDatas.Add(a.Buffer[i]);
                                                }
                                            }
                                            excuteDeviceInfo.BDWs.Send(tmpDatas.ToArray());
                                        }
                                        catch
                                        {

                                        }
                                    };
                                    // The run state is set before the socket connects;
                                    // AIRunEnable is cleared again below if the connection fails.
                                    excuteDeviceInfo.AIRunEnable = true;
                                    excuteDeviceInfo.AIDialogResult = string.Empty;
                                    excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
                                    excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                                    // Each connection uses a new GUID as the sn query value.
                                    string url = "ws://vop.baidu.com/realtime_asr?sn=";
                                    // Every start uses a new random GUID as sn, appended in its
                                    // default hyphenated form.
                                    var guid = Guid.NewGuid();
                                    string tmpUrl = url + guid;
                                    // WebSocketSharp takes "websocket" here as a requested
                                    // subprotocol for the handshake.
                                    excuteDeviceInfo.BDWs = new WebSocketSharp.WebSocket(tmpUrl, "websocket");
                                    excuteDeviceInfo.BDWs.OnMessage += (s, a) =>
                                    {
                                        CommonExcute.WriteLog(string.Format("Result: {0}", a.Data));
                                    };
                                    // The START frame is sent from OnOpen, so it goes out as soon
                                    // as the socket opens and before any audio. cuid falls back to
                                    // "no cuid" when PCCode is empty.
                                    excuteDeviceInfo.BDWs.OnOpen += (s, a) =>
                                    {
                                        // The START frame nests a DBStartDataModel in its data
                                        // field and is serialised with ObjectToString before
                                        // sending.
                                        var data = new BDStartModel()
                                        {
                                            type = "START",
                                        };
                                        var data1 = new DBStartDataModel();
                                        data1.appid = Convert.ToInt32(AIInfoModel.BDAppID);
                                        data1.appkey = AIInfoModel.BDApiKey;
                                        if (!string.IsNullOrWhiteSpace(PCCode))
                                            data1.cuid = PCCode;
                                        else
                                            data1.cuid = "no cuid";
                                        // The start frame declares 16 kHz PCM, which matches the
                                        // capture format set above.
                                        data1.dev_pid = 15372;
                                        data1.format = "pcm";
                                        data1.sample = 16000;
                                        data.data = data1;
                                        // Only a non-empty serialisation is sent. An empty one
                                        // leaves the socket open with no START frame ahead of the
                                        // audio.
                                        var tmp = CommonExcute.ObjectToString(data);
                                        CommonExcute.WriteLog(tmp);
                                        if (!string.IsNullOrWhiteSpace(tmp))
                                        {
                                            excuteDeviceInfo.BDWs.Send(tmp);
                                        }
                                    };
                                    // Connect is made once, with no retry loop, unlike the AIType
                                    // "1" and "3" branches.
                                    excuteDeviceInfo.BDWs.Connect();
                                    // Recording starts only after the socket is open and 1 s has
                                    // passed, giving the START frame time to be handled first.
                                    // Messages in this branch are only logged.
                                    if (excuteDeviceInfo.BDWs.ReadyState == WebSocketSharp.WebSocketState.Open)
                                    {
                                        Thread.Sleep(1000);
                                        // Worst case after the 1 s pause: three failed starts cost
                                        // 3 s more, and the log below still reports the start.
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别开始", excuteDeviceInfo.deviceName));
                                    }
                                    else
                                    {
                                        // Clearing AIRunEnable undoes the early set above, so a
                                        // later call can try again. The lists reset above stay
                                        // empty.
                                        CommonExcute.WriteLog("百度语音识别启动失败");
                                        excuteDeviceInfo.AIRunEnable = false;
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (AIInfoModel.AIType == "3")
                            {
                                // Like AIType "2", this branch searches for the card first and
                                // makes the signed connection only when a card matches.
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    // 8 kHz capture, to match engine_model_type "8k_zh" in the
                                    // signed request below.
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(8000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                    {
                                        try
                                        {
                                            List<byte> tmpDatas = new List<byte>();
                                            for (int i = 0; i < a.BytesRecorded; i++)
                                            {
                                                if ((i + 1) % 4 == 0)
                                                {
                                                    tmpDatas.Add(a.Buffer[i - 1]);
                                                    tmpDatas.Add(a.Buffer[i]);
                                                }
                                            }
                                            excuteDeviceInfo.TXWs.Send(tmpDatas.ToArray());
                                        }
                                        catch
                                        {

                                        }
                                    };
                                    // Set before the connection check; AIRunEnable is cleared
                                    // again below when all connection attempts fail.
                                    excuteDeviceInfo.AIRunEnable = true;
                                    excuteDeviceInfo.AIDialogResult = string.Empty;
                                    excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
                                    excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                                    // Every attempt's handler shares txIsCheck. It stays false
                                    // through the handshake and is set only after a "0" code; from
                                    // then on the handlers forward results.
                                    bool txIsCheck = false;
                                    // Up to 10 connection attempts, 1 s apart. Each builds a
                                    // freshly signed URL with a new timestamp and nonce.
                                    for (int i = 0; i < 10; i++)
                                    {
                                        // url carries the wss scheme and is used for the
                                        // connection. path is the same address without a scheme,
                                        // and it is what the signature covers.
                                        string url = string.Format("wss://asr.cloud.tencent.com/asr/v2/{0}?", AIInfoModel.TXAppID);
                                        string path = string.Format("asr.cloud.tencent.com/asr/v2/{0}?", AIInfoModel.TXAppID);
                                        Dictionary<string, string> payload = new Dictionary<string, string>();

                                        DateTime time1 = DateTime.UtcNow;
                                        var time2 = time1 - new DateTime(1970, 1, 1);
                                        // The (int) cast truncates, so 100.9 s becomes 100.
                                        var timestamp = (int)time2.TotalSeconds;
                                        time1 = DateTime.UtcNow;
                                        // The signature expires 10 days after the request time.
                                        // Both values are Unix seconds.
                                        time1 = time1.AddDays(10);
                                        time2 = time1 - new DateTime(1970, 1, 1);
                                        // expired is the timestamp plus 10 × 86400 = 864000 s,
                                        // give or take the moment between the two UtcNow reads.
                                        var expired = (int)time2.TotalSeconds;
                                        // The threshold is re-read on every attempt, with the same
                                        // fall back to 0 as in the AIType "0" branch.
                                        int noiseThreshold = 0;
                                        try
                                        {
                                            noiseThreshold = Convert.ToInt32(WebAIConfigInfo.NoiseThreshold);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        // Example of the sorted order used for the signature:
                                        // engine_model_type, expired, needvad, noise_threshold,
                                        // nonce, secretid, timestamp, voice_format, voice_id.
                                        payload.Add("secretid", AIInfoModel.TXSecretID);
                                        payload.Add("engine_model_type", "8k_zh");
                                        // The nonce is a random number from 0 to 9999. voice_id is
                                        // the local time down to milliseconds.
                                        payload.Add("nonce", new Random().Next(0, 10000).ToString());
                                        payload.Add("voice_id", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                                        payload.Add("expired", expired.ToString());
                                        payload.Add("timestamp", timestamp.ToString());
                                        payload.Add("voice_format", "1");
                                        payload.Add("noise_threshold", noiseThreshold.ToString());
                                        payload.Add("needvad", "1");   // nonce	10000以内的随机数 voice_id	音频唯一 id （若上一个参数使用随机数可不填这个字段）
                                        // Parameters are sorted by key and joined as key=value
                                        // with '&'. The signature is HMAC-SHA1 over host/path plus
                                        // that string, keyed with the secret key, and the same
                                        // unsigned string forms the query.
                                        var singOrder = payload.OrderBy(t => t.Key);
                                        var concatList = new List<string>();
                                        foreach (var tmp in singOrder)
                                        {
                                            var concatValue = string.Format("{0}={1}", tmp.Key, tmp.Value);
                                            concatList.Add(concatValue);
                                        }
                                        var concatString = string.Join("&", concatList);
                                        var signRes = CommonExcute.HMACSHA1Encry(string.Format("{0}{1}", path, concatString), AIInfoModel.TXSecretKey);
                                        // The final URL is the base with its trailing "?", then
                                        // the sorted query, then a signature parameter appended
                                        // last, outside the sorted part.
                                        url = string.Format("{0}{1}&signature={2}", url, concatString, signRes);
                                        excuteDeviceInfo.TXWs = new WebSocketSharp.WebSocket(url);
                                        // returnCode is declared inside the loop, so each
                                        // attempt's handler captures its own variable. A late
                                        // reply on an older socket cannot set this attempt's code.
                                        string returnCode = string.Empty;
                                        excuteDeviceInfo.TXWs.OnMessage += (s, a) =>
                                        {
                                            // A null result from StringToObject skips the message
                                            // entirely.
                                            var model = CommonExcute.StringToObject<TxResult>(a.Data);
                                            if (model != null)
                                            {
                                                // Before acceptance, only the first reply's code is
                                                // kept. After acceptance, only non-empty results
                                                // with slice_type 2 (sentence end) are forwarded, so
                                                // isEndResult is always 1 here.
                                                if (!txIsCheck)
                                                {
                                                    // Only the first reply's code is stored. Later
                                                    // replies that arrive before acceptance do not
                                                    // overwrite it.
                                                    if (string.IsNullOrWhiteSpace(returnCode))
                                                    {
                                                        returnCode = model.code;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(model.result?.voice_text_str)
                                                        && model.result.slice_type == 2)
                                                    {
                                                        // As in the AIType "1" handler, results are posted
                                                        // on a task. start_time becomes sentenceTime.
                                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                        {
                                                            notifyResule(new ResultModel()
                                                            {
                                                                isEndResult = model.result.slice_type == 2 ? 1 : 0,
                                                                resultMsg = model.result.voice_text_str,
                                                                sentenceTime = model.result.start_time,
                                                                deviceName = excuteDeviceInfo.deviceName
                                                            });
                                                        });
                                                    }
                                                }
                                            }
                                        };
                                        excuteDeviceInfo.TXWs.Connect();
                                        // When the socket does not open, the wait is skipped, and
                                        // only the 1 s pause below separates attempts.
                                        if (excuteDeviceInfo.TXWs.ReadyState == WebSocketSharp.WebSocketState.Open)
                                        {
                                            // Waits up to 3 s for the first code. Only "0" counts
                                            // as accepted; any other code or no reply leads to the
                                            // next attempt.
                                            for (int j = 0; j < 3; j++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(returnCode))
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(1000);
                                            }
                                            if (returnCode == "0")
                                            {
                                                txIsCheck = true;
                                                break;
                                            }
                                        }
                                        // Worst case is ten attempts of 3 s waiting plus a 1 s
                                        // pause each, about 40 s under the lock before the failure
                                        // below.
                                        Thread.Sleep(1000);
                                    }
                                    if (txIsCheck)
                                    {
                                        // As in the other branches, three failed starts add 3 s
                                        // and leave AIStartTime at its earlier value.
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别开始", excuteDeviceInfo.deviceName));
                                    }
                                    else
                                    {
                                        // AIRunEnable is cleared here, undoing the early set. The
                                        // lists reset above stay empty.
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败", excuteDeviceInfo.deviceName));
                                        excuteDeviceInfo.AIRunEnable = false;
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            // Runs after every branch of the account path, whether the start
                            // succeeded or not.
                            SetAIUseIndex(excuteDeviceInfo);
                        }
                        else if (WebAIConfigInfo.Enable == true && !excuteDeviceInfo.AIRunEnable)
                        {
                            // This path is used when the account path is off and the web
                            // configuration is enabled. Its AIType codes differ from those of the
                            // account path.
                            CommonExcute.DeviceUseFunctionInfoCheck(excuteDeviceInfo.deviceName, (int)DeviceUseFunction.AIShibie);
                            // Unlike the account path, this path does not run CheckDeviceEnable,
                            // the account check, the ActionCountList reset, the AIType assignment,
                            // the AITimeDiffRecordTime reset or SetAIUseIndex.
                            CommonExcute.WriteLog(string.Format("WebSocket语音识别 --> 启动 AIType = [{0}]", WebAIConfigInfo.AIType));
                            // The web path's AIType "1" uses the token and socket flow of the
                            // account path's "0". Its keys and URL come from WebAIConfigInfo, and
                            // it can open a second socket.
                            if (WebAIConfigInfo.AIType == "1")
                            {
                                // Same 8 kHz stereo capture and 3200-byte frame sizing as the
                                // account path.
                                int sampleRate = 8000;
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI = new WaveInEvent(); start", excuteDeviceInfo?.deviceName));
                                    // As on the account path, the recorder field is cleared and
                                    // recreated, so this run never reuses an earlier recorder's
                                    // handlers.
                                    excuteDeviceInfo.WaveInEventAI = null;
                                    if (excuteDeviceInfo.WaveInEventAI == null)
                                    {
                                        excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    }
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat({1}, 2); start", excuteDeviceInfo?.deviceName, sampleRate));
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(sampleRate, 2);
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.DeviceNumber = index; start", excuteDeviceInfo?.deviceName));
                                    // This shares the static 3200-byte length and index cache with
                                    // the account path. Both use 8000 Hz, so the cache is dropped
                                    // here only after some other length was set.
                                    if (AlyRightRecordDataLength != (sampleRate / 10) * 4)
                                    {
                                        AlyRightRecordDataLength = (sampleRate / 10) * 4;
                                        alyRightRecordIndexList = null;
                                    }
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    // With AsrChannels "2", both channels are streamed: the
                                    // AlyRightRecordIndexList bytes go to ALYWs and the
                                    // AlyLeftRecordIndexList bytes go to MicALYWs. Otherwise only
                                    // ALYWs is fed.
                                    excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                    {
                                        try
                                        {
                                            List<byte> tmpDatas = new List<byte>();
                                            // The AlyRightRecordIndexList chunks go to ALYWs
                                            // exactly as on the account path, one message per
                                            // entry.
                                            foreach (var list in AlyRightRecordIndexList)
                                            {
                                                foreach (var l in list)
                                                {
                                                    tmpDatas.Add(a.Buffer[l]);
                                                }
                                                if (excuteDeviceInfo.AIIndex != -1)
                                                {
                                                    excuteDeviceInfo.ALYWs.Send(tmpDatas.ToArray());
                                                }
                                                tmpDatas.Clear();
                                            }
                                            // AsrChannels is read on every callback. A change to
                                            // WebAIConfigInfo while recording switches the second
                                            // stream on or off from the next buffer.
                                            if (WebAIConfigInfo.AsrChannels == "2")
                                            {
                                                List<byte> micTmpDatas = new List<byte>();
                                                // AlyLeftRecordIndexList supplies the other
                                                // channel's byte positions. The same AIIndex gate
                                                // applies, so neither socket receives audio before
                                                // the main handshake succeeds.
                                                foreach (var list in AlyLeftRecordIndexList)
                                                {
                                                    foreach (var l in list)
                                                    {
                                                        micTmpDatas.Add(a.Buffer[l]);
                                                    }
                                                    if (excuteDeviceInfo.AIIndex != -1)
                                                    {
                                                        excuteDeviceInfo.MicALYWs.Send(micTmpDatas.ToArray());
                                                    }
                                                    micTmpDatas.Clear();
                                                }
                                            }
                                        }
                                        catch (Exception ex1)
                                        {
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别发送数据异常 {1}", excuteDeviceInfo.deviceName, ex1.ToString()));
                                        }
                                    };
                                    excuteDeviceInfo.WaveInEventAI.RecordingStopped += (s, a) =>
                                    {
                                        try
                                        {
                                            CommonExcute.WriteLog(string.Format("AI Record Stop [{0}]", excuteDeviceInfo.deviceName));
                                        }
                                        catch (Exception ex1)
                                        {
                                            CommonExcute.WriteException(ex1);
                                        }
                                    };
                                    excuteDeviceInfo.AIIndex = -1;
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.StartRecording(); start", excuteDeviceInfo?.deviceName));
                                    excuteDeviceInfo.WaveInEventAI.StartRecording();
                                    CommonExcute.WriteLog(string.Format("[{0}]  excuteDeviceInfo.WaveInEventAI.StartRecording(); start true", excuteDeviceInfo?.deviceName));
                                    // The brace block below only limits the scope of resultMsg and
                                    // the connection variables. The success and failure test after
                                    // it reads AIIndex, not the token.
                                    string token = string.Empty;
                                    {
                                        string resultMsg = string.Empty;
                                        // Credentials come from WebAIConfigInfo's AlyAccesskeyID
                                        // and AlyAccesskeySecret. The retry and clock-setting
                                        // steps match the account path.
                                        CommonExcute.WriteLog(string.Format("Send GetALYToken({0},{1}) Start", WebAIConfigInfo.AlyAccesskeyID, "******"));
                                        token = CommonExcute.GetALYToken(WebAIConfigInfo.AlyAccesskeyID, WebAIConfigInfo.AlyAccesskeySecret, ref resultMsg);
                                        CommonExcute.WriteLog(string.Format("Return GetALYToken {0} resultMsg = {1}", token, resultMsg));
                                        if (string.IsNullOrWhiteSpace(token))
                                        {
                                            var tmpDate = CommonExcute.GetNetDatetime();
                                            if (tmpDate > new DateTime(2000, 1, 1))
                                            {
                                                CommonExcute.SetLocalDateTime(tmpDate);
                                            }
                                            for (int u = 0; u < 3; u++)
                                            {
                                                CommonExcute.WriteLog(string.Format("Send GetALYToken({0},{1}) Start", WebAIConfigInfo.AlyAccesskeyID, "******"));
                                                token = CommonExcute.GetALYToken(WebAIConfigInfo.AlyAccesskeyID, WebAIConfigInfo.AlyAccesskeySecret, ref resultMsg);
                                                CommonExcute.WriteLog(string.Format("Return GetALYToken {0} resultMsg = {1}", token, resultMsg));
                                                if (!string.IsNullOrWhiteSpace(token))
                                                    break;
                                                Thread.Sleep(500);
                                            }
                                        }
                                        if (!string.IsNullOrWhiteSpace(token))
                                        {
                                            bool alyConnected = false;
                                            bool alyReturn = false;
                                            // The mic flags play the role of alyConnected and
                                            // alyReturn for MicALYWs. Only that socket's handler
                                            // sets them, and it exists only when AsrChannels is
                                            // "2".
                                            bool micAlyConnected = false;
                                            bool micAlyReturn = false;
                                            int noiseThreshold = 0;
                                            try
                                            {
                                                noiseThreshold = Convert.ToInt32(WebAIConfigInfo.NoiseThreshold);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                            // Intermediate results are also requested when
                                            // ConfigInfo.WebSocketEnable is true, not only when
                                            // FastReturn is on.
                                            var sendPayload = new ALYSendPayload()
                                            {
                                                format = "pcm",
                                                sample_rate = sampleRate,
                                                max_sentence_silence = Convert.ToInt32(AISetStateInfo.Silence),
                                                enable_semantic_sentence_detection = true,
                                                enable_punctuation_prediction = true,
                                                enable_intermediate_result = (ConfigInfo.WebSocketEnable == true || AISetStateInfo.FastReturn == true) ? true : false,
                                                speech_noise_threshold = noiseThreshold
                                            };
                                            for (int i = 0; i < 3; i++)
                                            {
                                                if (excuteDeviceInfo.ALYWs != null)
                                                {
                                                    excuteDeviceInfo.ALYWs.Close();
                                                }
                                                alyReturn = false;
                                                alyConnected = false;
                                                string url = WebAIConfigInfo.ALYUrl;
                                                if (string.IsNullOrWhiteSpace(url))
                                                {
                                                    url = Config.ALYAsrWsUrl;
                                                }
                                                url = url + string.Format("?token={0}", token);
                                                var startData = CommonExcute.GetALYStartJson(WebAIConfigInfo.AlyAppkey, token, sendPayload);
                                                excuteDeviceInfo.ALYWs = new WebSocketSharp.WebSocket(url);
                                                {
                                                    // The second socket uses the same URL and token. Its
                                                    // results are tagged asrchannels 1, and the main
                                                    // socket's results are tagged asrchannels 2.
                                                    if (WebAIConfigInfo.AsrChannels == "2")
                                                    {
                                                        // MicALYWs is created and given its handler only
                                                        // when AsrChannels is "2" at this moment, while the
                                                        // audio handler re-reads AsrChannels on every
                                                        // buffer.
                                                        excuteDeviceInfo.MicALYWs = new WebSocketSharp.WebSocket(url);
                                                        excuteDeviceInfo.MicALYWs.OnMessage += (s, a) =>
                                                        {
                                                            var res = CommonExcute.StringToObject<ALYResultModel>(a.Data);
                                                            CommonExcute.WriteLog(a.Data);
                                                            if (!micAlyConnected)
                                                            {
                                                                if (res != null && res.header != null && res.header.status == 20000000)
                                                                {
                                                                    micAlyConnected = true;
                                                                }
                                                                micAlyReturn = true;
                                                                return;
                                                            }
                                                            if (res.header.name == "TranscriptionResultChanged")
                                                            {
                                                                // Results from this path carry taskID, the device's
                                                                // connection state, a channel tag and the raw JSON.
                                                                // The account path's results leave those fields
                                                                // unset.
                                                                notifyResule(new ResultModel()
                                                                {
                                                                    deviceName = excuteDeviceInfo.deviceName,
                                                                    isEndResult = 0,
                                                                    resultMsg = res.payload.result,
                                                                    sentenceTime = 0,
                                                                    taskID = excuteDeviceInfo.ConstTalkID,
                                                                    isconnected = excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED,
                                                                    asrchannels = 1,
                                                                    originjson = a.Data
                                                                });
                                                            }
                                                            else if (res.header.name == "SentenceEnd")
                                                            {
                                                                notifyResule(new ResultModel()
                                                                {
                                                                    deviceName = excuteDeviceInfo.deviceName,
                                                                    isEndResult = 1,
                                                                    resultMsg = res.payload.result,
                                                                    sentenceTime = res.payload.begin_time,
                                                                    taskID = excuteDeviceInfo.ConstTalkID,
                                                                    isconnected = excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED,
                                                                    asrchannels = 1,
                                                                    originjson = a.Data
                                                                });
                                                            }
                                                        };
                                                    }
                                                    // The main socket's handler uses the same
                                                    // handshake-then-results logic as on the account
                                                    // path, adding the extra fields and asrchannels 2.
                                                    excuteDeviceInfo.ALYWs.OnMessage += (s, a) =>
                                                    {
                                                        var res = CommonExcute.StringToObject<ALYResultModel>(a.Data);
                                                        CommonExcute.WriteLog(a.Data);
                                                        if (!alyConnected)
                                                        {
                                                            if (res != null && res.header != null && res.header.status == 20000000)
                                                            {
                                                                alyConnected = true;
                                                            }
                                                            alyReturn = true;
                                                            return;
                                                        }
                                                        if (res.header.name == "TranscriptionResultChanged")
                                                        {
                                                            notifyResule(new ResultModel()
                                                            {
                                                                deviceName = excuteDeviceInfo.deviceName,
                                                                isEndResult = 0,
                                                                resultMsg = res.payload.result,
                                                                sentenceTime = 0,
                                                                taskID = excuteDeviceInfo.ConstTalkID,
                                                                isconnected = excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED,
                                                                asrchannels = 2,
                                                                originjson = a.Data
                                                            });
                                                        }
                                                        else if (res.header.name == "SentenceEnd")
                                                        {
                                                            notifyResule(new ResultModel()
                                                            {
                                                                deviceName = excuteDeviceInfo.deviceName,
                                                                isEndResult = 1,
                                                                resultMsg = res.payload.result,
                                                                sentenceTime = res.payload.begin_time,
                                                                taskID = excuteDeviceInfo.ConstTalkID,
                                                                isconnected = excuteDeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED,
                                                                asrchannels = 2,
                                                                originjson = a.Data
                                                            });
                                                        }
                                                    };
                                                }
                                                excuteDeviceInfo.ALYWs.Connect();
                                                excuteDeviceInfo.ALYWs.Send(startData);

                                                if (WebAIConfigInfo.AsrChannels == "2")
                                                {
                                                    // Each socket gets its own start frame, built from
                                                    // the same payload.
                                                    startData = CommonExcute.GetALYStartJson(WebAIConfigInfo.AlyAppkey, token, sendPayload);
                                                    // The second socket connects only after the main one
                                                    // has connected and sent its frame, so its handshake
                                                    // starts later.
                                                    excuteDeviceInfo.MicALYWs.Connect();
                                                    excuteDeviceInfo.MicALYWs.Send(startData);
                                                }
                                                // Waits up to 5 s for handshake replies. Only the
                                                // main socket's result decides whether the attempt
                                                // succeeded.
                                                for (int j = 0; j < 5; j++)
                                                {
                                                    if (alyReturn & micAlyReturn)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        Thread.Sleep(1000);
                                                    }
                                                }
                                                if (alyConnected)
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(1000);
                                            }
                                            // AIIndex follows the main socket alone. With two
                                            // channels, the second socket's handshake outcome does
                                            // not change it.
                                            excuteDeviceInfo.AIIndex = alyConnected ? 1 : -1;
                                        }
                                        else
                                        {
                                            // The token failure is handled as on the account path:
                                            // a dialog passed 10 here, then the AppKey dialog
                                            // below, because AIIndex is still -1.
                                            CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败,AccessKeyID或AccessKeySecret无效", excuteDeviceInfo.deviceName));
                                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(string.Format("[{0}]{1}{2}", excuteDeviceInfo.deviceName, CommonExcute.GetStringByName("yuyinshibieqidongshibai"), "\r\n" + CommonExcute.GetStringByName("tishi31")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.ERROR, null, 10);
                                            }));
                                        }
                                        if (excuteDeviceInfo.AIIndex != -1)
                                        {
                                            excuteDeviceInfo.AIStartTime = DateTime.Now;
                                            excuteDeviceInfo.AIRunEnable = true;
                                            excuteDeviceInfo.AIDialogResult = string.Empty;
                                            excuteDeviceInfo.UnRecordLogList = new List<UnRecordLogModel>();
                                            excuteDeviceInfo.AIAnswerInfoList = new List<AIAnswerInfoModel>();
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始 index=[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.AIIndex));
                                        }
                                        else
                                        {
                                            excuteDeviceInfo.WaveInEventAI.Dispose();
                                            // As on the account path, the failed recorder is
                                            // disposed and the field cleared, so the next start
                                            // creates its own.
                                            excuteDeviceInfo.WaveInEventAI = null;
                                            CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败,AppKey无效", excuteDeviceInfo.deviceName));
                                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                WpfUIKit.Controls.DialogWindow.ShowMessage(string.Format("[{0}]{1}{2}", excuteDeviceInfo.deviceName, CommonExcute.GetStringByName("yuyinshibieqidongshibai"), "\r\n" + CommonExcute.GetStringByName("systemset8")), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.ERROR, null, 5);
                                            }));
                                        }
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (WebAIConfigInfo.AIType == "2")
                            {
                                // The web path's AIType "2" is the handshake-first flow of the
                                // account path's "1", with credentials from WebAIConfigInfo.
                                bool xfConnected = false;//连接状态检查
                                bool xfStartCheck = true;//讯飞启动状态检查
                                bool xfCheckReturn = false;//讯飞启动状态检查返回
                                string xfCheckCode = string.Empty;
                                for (int k = 0; k < 10; k++)
                                {
                                    xfCheckReturn = false;
                                    var ws_ts = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
                                    long ws_ts1 = Convert.ToInt64(ws_ts.TotalSeconds);
                                    string ws_ts2 = ws_ts1.ToString();
                                    string ws_signa1 = CommonExcute.HMACSHA1Encry(CommonExcute.MD5Encry(WebAIConfigInfo.XFAppID + ws_ts2, "x2", "utf8"), WebAIConfigInfo.XFApiKey);
                                    // A non-empty XFLang is added as the lang query value. This
                                    // URL uses ws rather than wss.
                                    string hotword = WebAIConfigInfo.XFLang;
                                    var ws_url = string.Format("ws://rtasr.xfyun.cn/v1/ws?appid={0}&ts={1}&signa={2}&pd=edu", WebAIConfigInfo.XFAppID, ws_ts2, ws_signa1);
                                    if (!string.IsNullOrWhiteSpace(hotword))
                                    {
                                        ws_url = string.Format("ws://rtasr.xfyun.cn/v1/ws?appid={0}&ts={1}&signa={2}&pd=edu&lang={3}", WebAIConfigInfo.XFAppID, ws_ts2, ws_signa1, hotword);
                                    }

                                    excuteDeviceInfo.XFWs = new WebSocketSharp.WebSocket(ws_url);
                                    excuteDeviceInfo.XFWs.OnMessage += (s, a) =>
                                    {
                                        try
                                        {
                                            if (!string.IsNullOrWhiteSpace(a.Data))
                                            {
                                                var model = JsonConvert.DeserializeObject<XFResultModel>(a.Data);
                                                if (model != null)
                                                {
                                                    if (model.code != "0")
                                                    {
                                                        xfCheckCode = model.code;
                                                        CommonExcute.WriteLog(string.Format("讯飞ResultModel Code != 0 model:[{0}]", a.Data));
                                                    }
                                                    if (xfStartCheck)
                                                    {
                                                        if (model.code == "0")
                                                        {
                                                            xfConnected = true;
                                                        }
                                                        else
                                                        {
                                                            xfConnected = false;
                                                        }
                                                        xfCheckReturn = true;
                                                    }
                                                    else
                                                    {
                                                        var dataModel = JsonConvert.DeserializeObject<XFData>(model.data);
                                                        if (dataModel != null)
                                                        {
                                                            if (dataModel.cn?.st?.type == "0")
                                                            {
                                                                string tmpDialogResult = string.Empty;
                                                                foreach (var rt in dataModel.cn.st.rt)
                                                                {
                                                                    foreach (var ws in rt.ws)
                                                                    {
                                                                        foreach (var cw in ws.cw)
                                                                        {
                                                                            if (cw.wp != "p")
                                                                            {
                                                                                tmpDialogResult = tmpDialogResult + cw.w;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // This block runs only for type "0", so the
                                                                // isEndResult computed here is 1 in every case.
                                                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                                {
                                                                    notifyResule(new ResultModel()
                                                                    {
                                                                        deviceName = excuteDeviceInfo.deviceName,
                                                                        isEndResult = dataModel.cn?.st?.type == "0" ? 1 : 0,
                                                                        resultMsg = tmpDialogResult,
                                                                        sentenceTime = Convert.ToInt32(dataModel.cn.st.bg),
                                                                    });
                                                                });

                                                            }
                                                        }
                                                        else
                                                        {
                                                            CommonExcute.WriteLog(string.Format("讯飞ResultModel data 转换失败 model:[{0}]", a.Data));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    CommonExcute.WriteLog(string.Format("讯飞ResultModel转换失败 model:[{0}]", a.Data));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonExcute.WriteException(ex);
                                        }
                                    };
                                    excuteDeviceInfo.XFWs.Connect();
                                    // Per attempt there is no wait if the socket does not open;
                                    // otherwise the loop waits up to 10 s for the first reply.
                                    if (excuteDeviceInfo.XFWs.ReadyState == WebSocketSharp.WebSocketState.Open)
                                    {
                                        for (int j = 0; j < 10; j++)
                                        {
                                            if (xfCheckReturn)
                                            {
                                                try
                                                {
                                                    if (!xfConnected)
                                                        excuteDeviceInfo.XFWs.Close();
                                                    break;
                                                }
                                                catch
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                    }
                                    if (xfConnected || xfCheckCode == "10105")
                                    {
                                        break;
                                    }
                                }
                                // Clearing xfStartCheck switches the handler from handshake checks
                                // to result parsing. If no attempt succeeded, it has no further
                                // effect.
                                xfStartCheck = false;
                                if (xfConnected)
                                {
                                    List<string> waveInDeviceNames = new List<string>();
                                    for (int i = 0; i < 5; i++)
                                    {
                                        waveInDeviceNames.Clear();
                                        for (int device = 0; device < WaveIn.DeviceCount; device++)
                                        {
                                            var tmpWaveIn = WaveIn.GetCapabilities(device);
                                            waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                        }
                                        if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                        {
                                            if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                            {
                                                break;
                                            }
                                        }
                                        Thread.Sleep(1000);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                    {
                                        int index = -1;
                                        foreach (var tmp in waveInDeviceNames)
                                        {
                                            if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                            {
                                                index = waveInDeviceNames.IndexOf(tmp);
                                                break;
                                            }
                                        }
                                        // The capture format is 16 kHz stereo, as in the account
                                        // path's AIType "1" branch.
                                        excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                        excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(16000, 2);
                                        excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                        excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                        {
                                            try
                                            {
                                                List<byte> tmpDatas = new List<byte>();
                                                for (int i = 0; i < a.BytesRecorded; i++)
                                                {
                                                    if ((i + 1) % 4 == 0)
                                                    {
                                                        tmpDatas.Add(a.Buffer[i - 1]);
                                                        tmpDatas.Add(a.Buffer[i]);
                                                    }
                                                }
                                                excuteDeviceInfo.XFWs.Send(tmpDatas.ToArray());
                                            }
                                            catch
                                            {

                                            }
                                        };
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        // Unlike the account path, this branch does not reset the
                                        // dialog result or the log and answer lists.
                                        excuteDeviceInfo.AIRunEnable = true;
                                        CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始", excuteDeviceInfo.deviceName));
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog("讯飞语音识别启动失败");
                                }
                            }
                            else if (WebAIConfigInfo.AIType == "3")
                            {
                                // The web path's AIType "3" follows the account path's "3", with
                                // keys taken from WebAIConfigInfo.
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(8000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                    {
                                        try
                                        {
                                            List<byte> tmpDatas = new List<byte>();
                                            for (int i = 0; i < a.BytesRecorded; i++)
                                            {
                                                if ((i + 1) % 4 == 0)
                                                {
                                                    tmpDatas.Add(a.Buffer[i - 1]);
                                                    tmpDatas.Add(a.Buffer[i]);
                                                }
                                            }
                                            excuteDeviceInfo.TXWs.Send(tmpDatas.ToArray());
                                        }
                                        catch
                                        {

                                        }
                                    };
                                    // Set before connecting; AIRunEnable is cleared again below
                                    // when all connection attempts fail. This signed request has no
                                    // noise_threshold, unlike the account path.
                                    excuteDeviceInfo.AIRunEnable = true;
                                    bool txIsCheck = false;
                                    for (int i = 0; i < 10; i++)
                                    {
                                        string url = string.Format("wss://asr.cloud.tencent.com/asr/v2/{0}?", WebAIConfigInfo.TXAppID);
                                        string path = string.Format("asr.cloud.tencent.com/asr/v2/{0}?", WebAIConfigInfo.TXAppID);
                                        Dictionary<string, string> payload = new Dictionary<string, string>();

                                        DateTime time1 = DateTime.UtcNow;
                                        var time2 = time1 - new DateTime(1970, 1, 1);
                                        var timestamp = (int)time2.TotalSeconds;
                                        time1 = DateTime.UtcNow;
                                        time1 = time1.AddDays(10);
                                        time2 = time1 - new DateTime(1970, 1, 1);
                                        var expired = (int)time2.TotalSeconds;
                                        // Without noise_threshold, the sorted order becomes
                                        // engine_model_type, expired, needvad, nonce, secretid,
                                        // timestamp, voice_format, voice_id.
                                        payload.Add("secretid", WebAIConfigInfo.TXSecretID);
                                        payload.Add("engine_model_type", "8k_zh");
                                        payload.Add("nonce", new Random().Next(0, 10000).ToString());
                                        payload.Add("voice_id", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                                        payload.Add("expired", expired.ToString());
                                        payload.Add("timestamp", timestamp.ToString());
                                        payload.Add("voice_format", "1");
                                        payload.Add("needvad", "1");   // nonce	10000以内的随机数 voice_id	音频唯一 id （若上一个参数使用随机数可不填这个字段）
                                        var singOrder = payload.OrderBy(t => t.Key);
                                        var concatList = new List<string>();
                                        foreach (var tmp in singOrder)
                                        {
                                            var concatValue = string.Format("{0}={1}", tmp.Key, tmp.Value);
                                            concatList.Add(concatValue);
                                        }
                                        var concatString = string.Join("&", concatList);
                                        var signRes = CommonExcute.HMACSHA1Encry(string.Format("{0}{1}", path, concatString), WebAIConfigInfo.TXSecretKey);
                                        url = string.Format("{0}{1}&signature={2}", url, concatString, signRes);
                                        excuteDeviceInfo.TXWs = new WebSocketSharp.WebSocket(url);
                                        // As on the account path, this is declared per attempt, so
                                        // each socket's handler writes its own code.
                                        string returnCode = string.Empty;
                                        excuteDeviceInfo.TXWs.OnMessage += (s, a) =>
                                        {
                                            var model = CommonExcute.StringToObject<TxResult>(a.Data);
                                            if (model != null)
                                            {
                                                if (!txIsCheck)
                                                {
                                                    if (string.IsNullOrWhiteSpace(returnCode))
                                                    {
                                                        returnCode = model.code;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(model.result?.voice_text_str)
                                                        && model.result.slice_type == 2)
                                                    {
                                                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                        {
                                                            notifyResule(new ResultModel()
                                                            {
                                                                isEndResult = model.result.slice_type == 2 ? 1 : 0,
                                                                resultMsg = model.result.voice_text_str,
                                                                sentenceTime = model.result.start_time,
                                                                deviceName = excuteDeviceInfo.deviceName
                                                            });
                                                        });
                                                    }
                                                }
                                            }
                                        };
                                        excuteDeviceInfo.TXWs.Connect();
                                        if (excuteDeviceInfo.TXWs.ReadyState == WebSocketSharp.WebSocketState.Open)
                                        {
                                            for (int j = 0; j < 3; j++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(returnCode))
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(1000);
                                            }
                                            if (returnCode == "0")
                                            {
                                                txIsCheck = true;
                                                break;
                                            }
                                        }
                                        // Ten failed attempts take up to 40 s: 3 s of waiting and
                                        // 1 s of pause each.
                                        Thread.Sleep(1000);
                                    }
                                    if (txIsCheck)
                                    {
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别开始", excuteDeviceInfo.deviceName));
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(string.Format("[{0}]语音识别启动失败", excuteDeviceInfo.deviceName));
                                        excuteDeviceInfo.AIRunEnable = false;
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (WebAIConfigInfo.AIType == "4")
                            {
                                // For AIType "4", "d1" and "d2" the same card search runs, and the
                                // audio goes to an SDK object instead of a socket.
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(8000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    {
                                        // For the SDK-based types, recording is started first. The
                                        // data handler is attached only if the SDK's Start returns
                                        // true; otherwise the recorder runs with no consumer.
                                        bool recordStart = false;
                                        // recordStart tells a started recorder apart from three
                                        // failed attempts, each of which is followed by a 1 s
                                        // pause.
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                recordStart = true;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        if (recordStart)
                                        {
                                            // The SDK is given the recorder's actual sample rate,
                                            // 8000, and reports results through notifyResule.
                                            excuteDeviceInfo.rightChannelXFTXNlsCommonModel = new XFTXNlsCommon(WebAIConfigInfo.XFAppID, WebAIConfigInfo.XFApiKey, WebAIConfigInfo.XFApiSecret, excuteDeviceInfo.WaveInEventAI.WaveFormat.SampleRate, excuteDeviceInfo.deviceName);
                                            // The callback is subscribed before Start is called,
                                            // so it is already in place when the SDK begins.
                                            excuteDeviceInfo.rightChannelXFTXNlsCommonModel.AlyNlsCallbackModel += notifyResule;
                                            if (excuteDeviceInfo.rightChannelXFTXNlsCommonModel.Start())
                                            {
                                                excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                                {
                                                    try
                                                    {
                                                        List<byte> tmpDatas = new List<byte>();
                                                        for (int i = 0; i < a.BytesRecorded; i++)
                                                        {
                                                            if ((i + 1) % 4 == 0)
                                                            {
                                                                tmpDatas.Add(a.Buffer[i - 1]);
                                                                tmpDatas.Add(a.Buffer[i]);
                                                            }
                                                        }
                                                        // SendData receives the second channel's bytes from
                                                        // each buffer, as in the socket branches.
                                                        excuteDeviceInfo.rightChannelXFTXNlsCommonModel.SendData(tmpDatas.ToArray());
                                                    }
                                                    catch
                                                    {

                                                    }
                                                };
                                            }
                                            // Set whenever recording started, even if the SDK's
                                            // Start failed.
                                            excuteDeviceInfo.AIRunEnable = true;
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始", excuteDeviceInfo.deviceName));
                                        }
                                        else
                                        {
                                            // This is reached only when all three StartRecording
                                            // attempts failed. No SDK object is created, and
                                            // AIRunEnable stays false.
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别启动失败", excuteDeviceInfo.deviceName));
                                        }
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (WebAIConfigInfo.AIType == "d1")
                            {
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(8000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    {
                                        bool recordStart = false;
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                recordStart = true;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        if (recordStart)
                                        {
                                            // YTNlsCommon is given only WebAIConfigInfo.Url and
                                            // the device name. Unlike the AIType "4" object, it is
                                            // not passed a sample rate.
                                            excuteDeviceInfo.rightChannelYTNlsCommonModel = new YTNlsCommon(WebAIConfigInfo.Url, excuteDeviceInfo.deviceName);
                                            excuteDeviceInfo.rightChannelYTNlsCommonModel.AlyNlsCallbackModel += notifyResule;
                                            if (excuteDeviceInfo.rightChannelYTNlsCommonModel.Start())
                                            {
                                                excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                                {
                                                    try
                                                    {
                                                        List<byte> tmpDatas = new List<byte>();
                                                        for (int i = 0; i < a.BytesRecorded; i++)
                                                        {
                                                            if ((i + 1) % 4 == 0)
                                                            {
                                                                tmpDatas.Add(a.Buffer[i - 1]);
                                                                tmpDatas.Add(a.Buffer[i]);
                                                            }
                                                        }
                                                        excuteDeviceInfo.rightChannelYTNlsCommonModel.SendData(tmpDatas.ToArray());
                                                    }
                                                    catch
                                                    {

                                                    }
                                                };
                                            }
                                            // As for AIType "4", AIRunEnable is set once recording
                                            // has started, whatever Start returned.
                                            excuteDeviceInfo.AIRunEnable = true;
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始", excuteDeviceInfo.deviceName));
                                        }
                                        else
                                        {
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别启动失败", excuteDeviceInfo.deviceName));
                                        }
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                            else if (WebAIConfigInfo.AIType == "d2")
                            {
                                List<string> waveInDeviceNames = new List<string>();
                                for (int i = 0; i < 5; i++)
                                {
                                    waveInDeviceNames.Clear();
                                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                                    {
                                        var tmpWaveIn = WaveIn.GetCapabilities(device);
                                        waveInDeviceNames.Add(tmpWaveIn.ProductName);
                                    }
                                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName))
                                    {
                                        if (waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.InAudioName) && waveInDeviceNames.Any(t => t.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper())))
                                {
                                    int index = -1;
                                    foreach (var tmp in waveInDeviceNames)
                                    {
                                        if (tmp.ToUpper().Contains(excuteDeviceInfo.InAudioName.ToUpper()))
                                        {
                                            index = waveInDeviceNames.IndexOf(tmp);
                                            break;
                                        }
                                    }
                                    excuteDeviceInfo.WaveInEventAI = new WaveInEvent();
                                    excuteDeviceInfo.WaveInEventAI.WaveFormat = new WaveFormat(8000, 2);
                                    excuteDeviceInfo.WaveInEventAI.DeviceNumber = index;
                                    {
                                        bool recordStart = false;
                                        for (int h = 0; h < 3; h++)
                                        {
                                            try
                                            {
                                                excuteDeviceInfo.WaveInEventAI.StartRecording();
                                                excuteDeviceInfo.AIStartTime = DateTime.Now;
                                                recordStart = true;
                                                break;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        if (recordStart)
                                        {
                                            // The last constructor argument is passed as an empty
                                            // string.
                                            excuteDeviceInfo.rightChannelDiyNlsCommonModel = new DiyNlsCommon(WebAIConfigInfo.Url, WebAIConfigInfo.CAppID, WebAIConfigInfo.CApiKey, WebAIConfigInfo.CApiSecret, "");
                                            // DiyNlsCommon results reach notifyResule through the
                                            // same AlyNlsCallbackModel member as the other SDK
                                            // types.
                                            excuteDeviceInfo.rightChannelDiyNlsCommonModel.AlyNlsCallbackModel += notifyResule;
                                            if (excuteDeviceInfo.rightChannelDiyNlsCommonModel.Start())
                                            {
                                                excuteDeviceInfo.WaveInEventAI.DataAvailable += (s, a) =>
                                                {
                                                    try
                                                    {
                                                        List<byte> tmpDatas = new List<byte>();
                                                        for (int i = 0; i < a.BytesRecorded; i++)
                                                        {
                                                            if ((i + 1) % 4 == 0)
                                                            {
                                                                tmpDatas.Add(a.Buffer[i - 1]);
                                                                tmpDatas.Add(a.Buffer[i]);
                                                            }
                                                        }
                                                        excuteDeviceInfo.rightChannelDiyNlsCommonModel.SendData(tmpDatas.ToArray());
                                                    }
                                                    catch
                                                    {

                                                    }
                                                };
                                            }
                                            // The SDK branches set AIRunEnable but do not reset
                                            // AIDialogResult or the two per-run lists.
                                            excuteDeviceInfo.AIRunEnable = true;
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别开始", excuteDeviceInfo.deviceName));
                                        }
                                        else
                                        {
                                            CommonExcute.WriteLog(string.Format("[{0}] 语音识别启动失败", excuteDeviceInfo.deviceName));
                                        }
                                    }
                                }
                                else
                                {
                                    CommonExcute.WriteLog(string.Format("[{0}]语音识别没有找到声卡[{1}]", excuteDeviceInfo.deviceName, excuteDeviceInfo.InAudioName));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the lock body, including one from a parse, a conversion or a
                // recorder call, lands here once the lock has been released.
                CommonExcute.WriteException(ex);
                CommonExcute.WriteLog(string.Format("[{0}] 语音识别开启异常，尝试重新开启", excuteDeviceInfo.deviceName));
                // Recording is stopped and the session closed before the retry, so the new attempt
                // does not share the old recorder or sockets.
                excuteDeviceInfo.WaveInEventAI?.StopRecording();
                // SpeechRecognStop is called for the device after the recorder is stopped and
                // before the pause and the retry.
                SpeechRecognStop(excuteDeviceInfo);
                // Worked example: a start that throws every time runs with retryCount 0, 1, 2 and
                // 3, four attempts in all, with a 1 s pause before each retry. The frames unwind
                // innermost first, so the unlock log line appears four times.
                Thread.Sleep(1000);
                // A start that keeps failing is retried three times, 1 s apart, then given up, so
                // a lasting fault does not hold the caller's thread for ever.
                if (retryCount < 3)
                    SpeechRecognStart(excuteDeviceInfo, retryCount + 1);
            }
            finally
            {
                // The lock is already released by the time this runs. This line only logs the end
                // of the attempt.
                CommonExcute.WriteLog(string.Format("[{0}] aisetlock unlock true ", excuteDeviceInfo?.deviceName));
            }
        }

    }

}
