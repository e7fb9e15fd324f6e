/*
 * Discovers every box the native SmartPhoneBoxSDK reports and registers each one with the
 * application. OpenDevice first runs OpenDeviceMT7688, then starts a background task that keeps
 * calling Initialize_Multi until it returns a blank name. For each new name the task builds a
 * DeviceInfo and reads basic settings, SIM-card state, channel index, module info and call state
 * through the SDK. It then fills the shared global lists, resumes or stops recordings, picks the
 * current device, and registers the notify callback. Work for each device is serialized under
 * RealTimeState.OpenLock, with SDK calls nested under RealTimeState.SDKLock. When the loop ends,
 * devices missing from a cloud binding list are removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using WpfUIKit.Controls;
using NPOI.HPSF;
using NPOI.HSSF.Record;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.ViewModel;

namespace SmartPhoneBoxApp.Common
{
    public partial class Global
    {
        /// <summary>
        /// Returns at once. All discovery runs on a thread-pool task started here, so callers must
        /// not expect DeviceList to be filled when this method returns.
        /// </summary>
        public static void OpenDevice()
        {
            // Runs synchronously on the calling thread before the background task starts, so it
            // always finishes before the first Initialize_Multi below.
            OpenDeviceMT7688();
            var z = Task.Factory.StartNew(() =>
            {
                try
                {
                    // Declared outside the loop, so both flags carry their last value from one
                    // device iteration into the next; each use below assigns them again before
                    // reading.
                    var isSet = false;
                    var isGet = false;
                    // Runs once per device the SDK hands out. The only normal exits are the break
                    // on a blank name and the early return in auto-update mode.
                    while (true)
                    {
                        // Taking OpenLock on each pass serializes the whole open sequence with any
                        // other code holding that lock. The lock is released between devices, and
                        // SDKLock is always taken inside it, so keep that nesting order.
                        lock (RealTimeState.OpenLock)
                        {
                            // Set true when each pass starts. On a normal pass it is reset below;
                            // the finally block also resets it when the task leaves by break,
                            // return or exception.
                            IsOpenDeviceing = true;
                            var deviceName = string.Empty;
                            CommonExcute.WriteLog("Send Initialize_Multi");
                            // Initialize_Multi returns a native ANSI string pointer. It is copied
                            // into a managed string and then released with the SDK's own Free, so
                            // the pointer must not be used after that point.
                            var strPtr = SmartPhoneBoxSDK.Initialize_Multi();
                            deviceName = Marshal.PtrToStringAnsi(strPtr);
                            SmartPhoneBoxSDK.Free(strPtr);
                            CommonExcute.WriteLog(string.Format("Return Initialize_Multi [{0}]", deviceName));
                            // A blank or whitespace name means the SDK has no further device to
                            // open, which takes the else branch and ends the loop.
                            if (!string.IsNullOrWhiteSpace(deviceName))
                            {
                                // Names containing "AU" are not registered. The continue goes
                                // straight to the next Initialize_Multi without reaching the reset
                                // below, so IsOpenDeviceing stays true meanwhile.
                                if (deviceName.Contains("AU"))
                                {
                                    continue;
                                }

                                // If a name that is already registered comes back, every device is
                                // closed and DeviceList is emptied before the name is added again.
                                // A repeat name therefore resets the whole list, not just that
                                // entry.
                                if (Global.DeviceList.Any(t => t.deviceName == deviceName))
                                {
                                    // Dispatcher.Invoke blocks this worker until the UI thread has
                                    // run the delegate, so the list is already cleared when the
                                    // next line runs.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        CommonExcute.CloseAllDevice();
                                        Global.DeviceList.Clear();
                                    });
                                }

                                // Each device name gets at most one DeviceCBCarList entry, with a
                                // fixed array of 16 CCID/phone-number slots that start out null.
                                if (!GlobalDBList.DeviceCBCarList.Any(t => t.devicename == deviceName))
                                {
                                    var dcarinfo = new DeviceCBCarInfo();
                                    dcarinfo.devicename = deviceName;
                                    dcarinfo.listccidphonenumber = new CCIDPhoneNumberInfo[16];
                                    GlobalDBList.DeviceCBCarList.Add(dcarinfo);
                                }

                                // The type starts as UnKnown and is resolved only after the
                                // basic-settings read, so code that sees the device in DeviceList
                                // before then sees UnKnown.
                                var currDeviceInfo = new DeviceInfo()
                                {
                                    deviceName = deviceName,
                                    deviceType = DeviceType.UnKnown
                                };
                                // new DateTime() equals DateTime.MinValue, which means no call has
                                // been recorded yet.
                                currDeviceInfo.LastCallTime = new DateTime();
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Global.DeviceList.Add(currDeviceInfo);
                                });
                                // Assigns the collection to itself. If DeviceList is a property,
                                // this runs its setter again for the same instance.
                                DeviceList = DeviceList;

                                // In auto-update mode the device is only registered for
                                // notifications. The return leaves the whole task lambda, so the
                                // cloud-binding check at the end is skipped as well, and the
                                // finally block still resets IsOpenDeviceing.
                                if (IsAutoUpdateing)
                                {
                                    // Always picks the first list entry, which after a reset is
                                    // the device just added.
                                    DeviceInfo = DeviceList[0];
                                    lock (RealTimeState.SDKLock)
                                    {
                                        CommonExcute.WriteLog(string.Format("Send SetNotifyCallBack_Multi({0})", deviceName));
                                        SmartPhoneBoxSDK.SetNotifyCallBack_Multi(deviceName, deviceNotifyCallBack);
                                        CommonExcute.WriteLog("Return SetNotifyCallBack_Multi");
                                    }

                                    return;
                                }

                                // Up to 20 attempts spaced 2 seconds apart, so a device that never
                                // answers delays this pass by about 40 seconds. If every attempt
                                // fails, basisetModel keeps its freshly constructed values, and
                                // those feed AutoCallState and the AS04 monitor check below.
                                IntPtr basicSetPtr = new IntPtr();
                                var basisetModel = new BasicSettings();
                                for (int j = 0; j < 20; j++)
                                {
                                    CommonExcute.WriteLog(string.Format("Send GetBasicSettings_Multi({0},IntPtr)",
                                        deviceName));
                                    var isg = SmartPhoneBoxSDK.GetBasicSettings_Multi(deviceName, ref basicSetPtr);
                                    CommonExcute.WriteLog(string.Format("Return GetBasicSettings_Multi " + isg));
                                    if (isg)
                                    {
                                        // The struct is copied out of native memory before the
                                        // pointer is freed, so basisetModel stays valid
                                        // afterwards.
                                        basisetModel =
                                            (BasicSettings)Marshal.PtrToStructure(basicSetPtr, typeof(BasicSettings));
                                        SmartPhoneBoxSDK.Free(basicSetPtr);
                                        Task.Factory.StartNew(() =>
                                        {
                                        });
                                        break;
                                    }

                                    Thread.Sleep(2000);
                                }

                                // The device type is resolved here, after the settings read, and
                                // decides every type-specific branch that follows.
                                var deviceType = CommonExcute.GetDeviceTypeByName(currDeviceInfo);
                                currDeviceInfo.deviceType = deviceType;

                                // Only EV702 counts as a Bluetooth device; every other type,
                                // UnKnown included, gets false.
                                if (currDeviceInfo.deviceType == DeviceType.EV702)
                                {
                                    currDeviceInfo.isBtDevice = true;
                                }
                                else
                                {
                                    currDeviceInfo.isBtDevice = false;
                                }

                                // EV701 and EV701A are the only types flagged as isYxDevice.
                                if (currDeviceInfo.deviceType == DeviceType.EV701
                                    || currDeviceInfo.deviceType == DeviceType.EV701A)
                                {
                                    currDeviceInfo.isYxDevice = true;
                                }
                                else
                                {
                                    currDeviceInfo.isYxDevice = false;
                                }

                                Task.Factory.StartNew(() =>
                                {
                                });


                                // The SIM-card state is queried only for types listed in CBList or
                                // MergeCBList. Up to 3 attempts are made, 1 second apart.
                                if (CBList.Any(t => t == currDeviceInfo.deviceType) ||
                                    MergeCBList.Any(t => t == currDeviceInfo.deviceType))
                                {
                                    IntPtr simCb = new IntPtr();
                                    for (int j = 0; j < 3; j++)
                                    {
                                        CommonExcute.WriteLog(string.Format("Send SIMCB_GetCurState_Multi({0},IntPtr)",
                                            currDeviceInfo.deviceName));
                                        isGet = SmartPhoneBoxSDK.SIMCB_GetCurState_Multi(currDeviceInfo.deviceName, ref simCb);
                                        CommonExcute.WriteLog("Return SIMCB_GetCurState_Multi " + isGet);
                                        if (isGet)
                                        {
                                            break;
                                        }

                                        Thread.Sleep(1000);
                                    }

                                    // CBState is left unset when all three attempts fail.
                                    if (isGet)
                                    {
                                        var simbstate = (SIMCBState)Marshal.PtrToStructure(simCb, typeof(SIMCBState));
                                        SmartPhoneBoxSDK.Free(simCb);
                                        currDeviceInfo.CBState = simbstate.state;
                                    }
                                }

                                // MC41Connected is only ever set to true in this method and never
                                // cleared, so once an EV710MC, EV780MC or AS04 is seen, later
                                // devices in the same run also take the channel-lookup path.
                                if (deviceType == DeviceType.EV710MC || deviceType == DeviceType.EV780MC)
                                {
                                    MC41Connected = true;
                                }

                                // An AS04 first runs InitMC41LanClientPara, then marks MC41 as
                                // connected.
                                if (currDeviceInfo.deviceType == DeviceType.AS04)
                                {
                                    InitMC41LanClientPara();
                                    MC41Connected = true;
                                    // This one-time channel setup runs only while
                                    // call_monitor_enable is 0. The flag is set to 1 and written
                                    // back to the device at the end, so the next open of the same
                                    // AS04 skips the block.
                                    if (basisetModel.call_monitor_enable == 0)
                                    {
                                        var deviceList = new List<string>();
                                        // byte j covers the four audio channels 0 to 3. Each
                                        // channel is powered on and the matching MC1State to
                                        // MC4State switches to the "kaijizhong" string until setup
                                        // finishes.
                                        for (byte j = 0; j < 4; j++)
                                        {
                                            CommonExcute.WriteLog(string.Format("Send AudioSwich_PowerControlCurChannel({0},1)",
                                                j));
                                            var isAr = SmartPhoneBoxSDK.AudioSwich_PowerControlCurChannel(j, 1);
                                            CommonExcute.WriteLog("Return AudioSwich_PowerControlCurChannel " +
                                                                  isAr);
                                            if (isAr)
                                            {
                                                switch (j)
                                                {
                                                    case 0:
                                                        MC1State = CommonExcute.GetStringByName("kaijizhong");
                                                        break;
                                                    case 1:
                                                        MC2State = CommonExcute.GetStringByName("kaijizhong");
                                                        break;
                                                    case 2:
                                                        MC3State = CommonExcute.GetStringByName("kaijizhong");
                                                        break;
                                                    case 3:
                                                        MC4State = CommonExcute.GetStringByName("kaijizhong");
                                                        break;
                                                }

                                                // After a channel powers on, Initialize_Multi is
                                                // polled up to 10 times, 3 seconds apart, for the
                                                // device that channel exposes. A blank result after
                                                // all tries skips the agent write for that channel.
                                                var mDevice = string.Empty;
                                                for (int k = 0; k < 10; k++)
                                                {
                                                    CommonExcute.WriteLog("Send Initialize_Multi");
                                                    var sPtr = SmartPhoneBoxSDK.Initialize_Multi();
                                                    mDevice = Marshal.PtrToStringAnsi(sPtr);
                                                    SmartPhoneBoxSDK.Free(sPtr);
                                                    CommonExcute.WriteLog(string.Format("Return Initialize_Multi [{0}]",
                                                        mDevice));
                                                    if (!string.IsNullOrWhiteSpace(mDevice))
                                                    {
                                                        break;
                                                    }

                                                    Thread.Sleep(3000);
                                                }


                                                if (!string.IsNullOrWhiteSpace(mDevice))
                                                {
                                                    // The sub-device name is kept so it can be closed
                                                    // after all four channels are set up.
                                                    deviceList.Add(mDevice);
                                                    PProductAgentInfo productInfo = new PProductAgentInfo();
                                                    // Writes the channel index as text into the
                                                    // sub-device's agent info. For example, channel 2
                                                    // stores "2", and a later open of that device reads
                                                    // it back as Channels = 2, which drives MC3State. Up
                                                    // to 18 writes are tried, 5 seconds apart.
                                                    productInfo.agent_string = j.ToString();
                                                    for (int k = 0; k < 18; k++)
                                                    {
                                                        CommonExcute.WriteLog(string.Format("Send SetProductAgentInfo_Multi({0},{1})",
                                                            mDevice, CommonExcute.ObjectToString(productInfo)));
                                                        isSet =
                                                            SmartPhoneBoxSDK.SetProductAgentInfo_Multi(mDevice,
                                                                productInfo);
                                                        CommonExcute.WriteLog("Return SetProductAgentInfo_Multi " +
                                                                              isSet);
                                                        if (isSet)
                                                        {
                                                            break;
                                                        }

                                                        Thread.Sleep(5000);
                                                    }
                                                }

                                                // The "qidongwancheng" state is set whenever the
                                                // power-on succeeded, even if no sub-device appeared
                                                // or the agent write failed.
                                                switch (j)
                                                {
                                                    case 0:
                                                        MC1State = CommonExcute.GetStringByName("qidongwancheng");
                                                        break;
                                                    case 1:
                                                        MC2State = CommonExcute.GetStringByName("qidongwancheng");
                                                        break;
                                                    case 2:
                                                        MC3State = CommonExcute.GetStringByName("qidongwancheng");
                                                        break;
                                                    case 3:
                                                        MC4State = CommonExcute.GetStringByName("qidongwancheng");
                                                        break;
                                                }
                                            }
                                        }

                                        // Each sub-device opened during setup is closed again
                                        // here. Only the AS04 itself stays registered in this
                                        // pass.
                                        foreach (var item in deviceList)
                                        {
                                            CommonExcute.WriteLog(string.Format("Send CloseDevice_Multi({0})",
                                                item));
                                            SmartPhoneBoxSDK.CloseDevice_Multi(item);
                                            CommonExcute.WriteLog("Return CloseDevice_Multi ");
                                        }

                                        // Marks the monitor as enabled and saves it to the AS04,
                                        // which keeps the setup above from repeating.
                                        basisetModel.call_monitor_enable = 1;
                                        CommonExcute.WriteLog(string.Format("Send SetBasicSettings_Multi({0},IntPtr)",
                                            currDeviceInfo.deviceName));
                                        var ist = SmartPhoneBoxSDK.SetBasicSettings_Multi(currDeviceInfo.deviceName,
                                            basisetModel);
                                        CommonExcute.WriteLog("Return SetBasicSettings_Multi " + ist);
                                    }
                                }

                                // Every non-AS04 device opened while MC41Connected is true has its
                                // channel index read back from the agent string written during
                                // AS04 setup. Up to 20 attempts are made, 3 seconds apart.
                                if (MC41Connected && currDeviceInfo.deviceType != DeviceType.AS04)
                                {
                                    IntPtr paInfoPtr = new IntPtr();
                                    for (int j = 0; j < 20; j++)
                                    {
                                        CommonExcute.WriteLog(string.Format("Send GetProductAgentInfo_Multi({0},IntPtr)",
                                            currDeviceInfo.deviceName));
                                        isGet = SmartPhoneBoxSDK.GetProductAgentInfo_Multi(currDeviceInfo.deviceName,
                                            ref paInfoPtr);
                                        CommonExcute.WriteLog("Return GetProductAgentInfo_Multi " + isGet.ToString());
                                        if (isGet)
                                        {
                                            break;
                                        }

                                        Thread.Sleep(3000);
                                    }

                                    // A zero pointer counts as a failure even when the call
                                    // reports success, so nothing is marshaled from address 0.
                                    if (isGet && paInfoPtr.ToInt64() != 0)
                                    {
                                        var pInfo = new PProductAgentInfo();
                                        // If marshaling throws, the exception is logged and pInfo
                                        // keeps its constructed value, which then decides Channels
                                        // through the numeric check below.
                                        try
                                        {
                                            pInfo = (PProductAgentInfo)Marshal.PtrToStructure(paInfoPtr,
                                                typeof(PProductAgentInfo));
                                            SmartPhoneBoxSDK.Free(paInfoPtr);
                                        }
                                        catch (Exception x)
                                        {
                                            CommonExcute.WriteException(x,
                                                new LogMsg()
                                                {
                                                    msg = string.Format(
                                                        "PtrToStructure Error paInfoPtr.ToInt64 = [{0}]",
                                                        paInfoPtr.ToInt64())
                                                });
                                        }

                                        CommonExcute.WriteLog(string.Format("pInfo = [{0}]",
                                            CommonExcute.ObjectToString(pInfo)));
                                        // Only a non-blank, numeric agent string becomes Channels.
                                        // For example, "3" gives 3, while "" or "x" gives -1. The
                                        // value -1 marks "no channel" and is skipped by the state
                                        // update further down.
                                        if (!String.IsNullOrWhiteSpace(pInfo.agent_string) &&
                                            CommonExcute.StringIsNumber(pInfo.agent_string))
                                        {
                                            currDeviceInfo.Channels = Convert.ToInt32(pInfo.agent_string);
                                        }
                                        else
                                        {
                                            currDeviceInfo.Channels = -1;
                                        }
                                    }
                                    else
                                    {
                                        currDeviceInfo.Channels = -1;
                                    }
                                }

                                // Module info is read once, without retries, under SDKLock so it
                                // does not interleave with other SDK calls.
                                var pPMobileModuleInfo = new IntPtr();
                                var isget = false;
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(string.Format("Send GetMainModuleInfo_Multi({0},IntPtr)", deviceName));
                                    isget =
                                        SmartPhoneBoxSDK.GetMainModuleInfo_Multi(
                                            deviceName,
                                            ref pPMobileModuleInfo);
                                    CommonExcute.WriteLog("Return GetMainModuleInfo_Multi " + isget);
                                }


                                var mobileModuleInfo = new MobileModuleInfo();
                                // If the read fails or the pointer is zero, mobileModuleInfo stays
                                // newly constructed, so the CCID copied below is whatever that
                                // default holds.
                                if (isget && pPMobileModuleInfo.ToInt64() != 0)
                                {
                                    try
                                    {
                                        mobileModuleInfo =
                                            (MobileModuleInfo)Marshal.PtrToStructure(pPMobileModuleInfo,
                                                typeof(MobileModuleInfo));
                                        SmartPhoneBoxSDK.Free(pPMobileModuleInfo);
                                    }
                                    catch (Exception x)
                                    {
                                        CommonExcute.WriteException(x,
                                            new LogMsg()
                                            {
                                                msg = string.Format(
                                                    "PtrToStructure Error pPMobileModuleInfo.ToInt64 = [{0}]",
                                                    pPMobileModuleInfo.ToInt64())
                                            });
                                    }
                                }

                                // Gathers the auto-call timings and IMEI from basic settings and
                                // the CCID from module info into one AutoCallState. It is added to
                                // AutoCallList only after the call-state handling.
                                var currAutoCall = new AutoCallState();
                                currAutoCall.deviceInfo = currDeviceInfo;
                                currAutoCall.SleepTime = basisetModel.dial_in_delay_time_cfg;
                                currAutoCall.NumberWaitTime = basisetModel.calling_waiting_time_cfg;
                                currAutoCall.IVRWaitTime = basisetModel.talking_ivr_delay_time_cfg;
                                currAutoCall.IVRMaxTime = basisetModel.talking_ivr_service_timeout_cfg;
                                currAutoCall.IMEI = basisetModel.sim_imei;
                                currAutoCall.CCID = mobileModuleInfo.sim_ccid;

                                currDeviceInfo.CCID = mobileModuleInfo.sim_ccid;

                                // Call state is read once under SDKLock. The pointer is checked
                                // and parsed only after the Redis-style cache entry has been
                                // prepared.
                                IntPtr pcallState = new IntPtr();
                                bool isgc = false;
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(string.Format("Send GetCallState_Multi({0},IntPtr)", deviceName));
                                    isgc = SmartPhoneBoxSDK.GetCallState_Multi(
                                        deviceName,
                                        ref pcallState);
                                    CommonExcute.WriteLog("Return GetCallState_Multi " + isgc);
                                }

                                var callState = new CallState_t();
                                var currCallState = string.Empty;

                                // Each open starts with fresh record lists. Pending record entries
                                // are then copied in from the cached DeviceRedis entry, so the
                                // device and the cache hold separate list instances.
                                currDeviceInfo.streamTask = new CommonTaskNew();
                                var deviceRedisModel = DeviceRedisList.FirstOrDefault(t => t.DeviceName == currDeviceInfo.deviceName);
                                currDeviceInfo.NewRecordList = new List<string>();
                                currDeviceInfo.NewWebRecordList = new List<string>();
                                // isCreate is true the first time this name is seen in
                                // DeviceRedisList. Only a device with an existing entry, such as
                                // one reopened, has its in-progress call resumed or finished
                                // below.
                                var isCreate = deviceRedisModel == null;
                                if (isCreate)
                                {
                                    deviceRedisModel = new DeviceRedis()
                                    {
                                        DeviceName = currDeviceInfo.deviceName,
                                        NewRecordList = new List<string>(),
                                        NewWebRecordList = new List<string>()
                                    };
                                    DeviceRedisList.Add(deviceRedisModel);
                                }
                                else
                                {
                                    foreach (var item in deviceRedisModel.NewRecordList)
                                    {
                                        currDeviceInfo.NewRecordList.Add(item);
                                    }
                                    foreach (var item in deviceRedisModel.NewWebRecordList)
                                    {
                                        currDeviceInfo.NewWebRecordList.Add(item);
                                    }
                                }
                                // Turns the native call state into a DeivceWorkState and a
                                // localized display string. CALL_STATE_DISABLE sets only the text,
                                // and any state not listed leaves currCallState empty.
                                if (isgc && pcallState.ToInt64() != 0)
                                {
                                    try
                                    {
                                        callState =
                                            (CallState_t)Marshal.PtrToStructure(pcallState,
                                                typeof(CallState_t));
                                        SmartPhoneBoxSDK.Free(pcallState);
                                    }
                                    catch (Exception x)
                                    {
                                        CommonExcute.WriteException(x,
                                            new LogMsg()
                                            {
                                                msg =
                                                    string.Format(
                                                        "(CallState_t)Marshal.PtrToStructure(pcallState, typeof(CallState_t)) Error pcallState.ToInt64 = [{0}]",
                                                        pcallState.ToInt64())
                                            });
                                    }

                                    switch ((CALL_STATE_E)callState.state)
                                    {
                                        case CALL_STATE_E.CALL_STATE_DISABLE:
                                            currCallState = CommonExcute.GetStringByName("zhengzaikaiji");
                                            break;

                                        case CALL_STATE_E.CALL_STATE_IDLE:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.IDLE;
                                            currCallState = CommonExcute.GetStringByName("kongxian");
                                            break;

                                        case CALL_STATE_E.CALL_STATE_CALLING:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.OUTGOING;
                                            currCallState = CommonExcute.GetStringByName("zhengzaihuchu");

                                            break;

                                        case CALL_STATE_E.CALL_STATE_RING:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.INCOMING;
                                            currCallState = CommonExcute.GetStringByName("huru");

                                            break;

                                        // ANSWER and TALKING both map to CONNECTED and to the same
                                        // display string.
                                        case CALL_STATE_E.CALL_STATE_ANSWER:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.CONNECTED;
                                            currCallState = CommonExcute.GetStringByName("tonghuazhong");

                                            break;
                                        case CALL_STATE_E.CALL_STATE_RINGBACK:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.RINGBACK;
                                            currCallState = CommonExcute.GetStringByName("zhenlingzhong");
                                            break;

                                        case CALL_STATE_E.CALL_STATE_TALKING:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.CONNECTED;
                                            currCallState = CommonExcute.GetStringByName("tonghuazhong");
                                            break;
                                        case CALL_STATE_E.CALL_STATE_HANGUP:
                                            currDeviceInfo.deviceWorkState = DeivceWorkState.HANGUP;
                                            currCallState = CommonExcute.GetStringByName("guaduan");
                                            break;
                                    }
                                    // Reconciles a reopened device with the call it had before. A
                                    // call still talking restarts recording; any other state
                                    // finishes recordings left pending in the cached lists.
                                    if (!isCreate)
                                    {
                                        if (callState.state == (int)CALL_STATE_E.CALL_STATE_TALKING)
                                        {
                                            // Local recording restarts only when the config
                                            // enables it for the call's direction, taken from the
                                            // cached IsPhoneOut. For example, an outgoing call
                                            // needs OutCallRecord. The web recording below
                                            // restarts whatever the config says.
                                            if ((ConfigInfo.InCallRecord == true && deviceRedisModel.IsPhoneOut == false) ||
                                                (ConfigInfo.OutCallRecord == true && deviceRedisModel.IsPhoneOut == true))
                                            {
                                                NewRecordStart(currDeviceInfo, deviceRedisModel.PhoneNumber, deviceRedisModel.IsPhoneOut);
                                            }
                                            WebAutoNewRecordStart(currDeviceInfo, deviceRedisModel.PhoneNumber, deviceRedisModel.IsPhoneOut);
                                            // Shows the call popup on the UI thread when notice is
                                            // enabled for that direction.
                                            if ((ConfigInfo.OutCallNoticeEnable == true && deviceRedisModel.IsPhoneOut == true) || (ConfigInfo.InCallNoticeEnable == true && deviceRedisModel.IsPhoneOut == false))
                                            {
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    ScreenPopupManage.ScreenPopup(currDeviceInfo.deviceIndex, deviceRedisModel.PhoneNumber);
                                                });
                                                CommonExcute.WriteLog("来电弹屏开启 phone = " + deviceRedisModel.PhoneNumber);
                                            }
                                        }
                                        else
                                        {
                                            // Non-empty record lists mean a recording was still
                                            // open when the call ended, so it is stopped now.
                                            if (currDeviceInfo.NewRecordList.Count > 0)
                                            {
                                                NewRecordStop(currDeviceInfo);
                                            }

                                            if (currDeviceInfo.NewWebRecordList.Count > 0)
                                            {
                                                // The talk ID and direction come from TempTaskList
                                                // when it has an entry for this device. Otherwise
                                                // the ConstTalkID already on currDeviceInfo is used.
                                                var tempTalkModel = TempTaskList.FirstOrDefault(t => t.deviceName == deviceName);
                                                if (tempTalkModel != null)
                                                {
                                                    currDeviceInfo.ConstTalkID = tempTalkModel.talkID;
                                                    currDeviceInfo.IsPhoneOut = tempTalkModel.isPhoneOut;
                                                }
                                                string talkid = currDeviceInfo.ConstTalkID;
                                                WebAutoNewRecordStop(currDeviceInfo, talkID: talkid);
                                            }
                                        }
                                    }
                                }

                                // These background tasks run in parallel with the rest of this
                                // pass; nothing waits for them.
                                Task.Factory.StartNew(() =>
                                {
                                    WebAdbShellEvent(currDeviceInfo);
                                });

                                Task.Factory.StartNew(() => SetVolume(currDeviceInfo));
                                // Each open adds one entry to AutoCallList, SaveCallLogInfoList
                                // and DeviceCallStateList for this device.
                                AutoCallList.Add(currAutoCall);
                                SaveCallLogInfoList.Add(new SaveCallLogInfo() { devicename = deviceName });
                                DeviceCallStateList.Add(new DeviceCallState()
                                {
                                    deviceInfo = currDeviceInfo,
                                    state = currCallState
                                });

                                // Mirrors a channel-bound device's call state onto the channel
                                // display. For example, Channels = 1 updates MC2State. Indexes
                                // above 3 match no case, but UpdateMC41State is still called.
                                if (MC41Connected && currDeviceInfo.deviceType != DeviceType.AS04 && currDeviceInfo.Channels >= 0)
                                {
                                    switch (currDeviceInfo.Channels)
                                    {
                                        case 0:
                                            MC1State = currCallState;
                                            break;
                                        case 1:
                                            MC2State = currCallState;
                                            break;
                                        case 2:
                                            MC3State = currCallState;
                                            break;
                                        case 3:
                                            MC4State = currCallState;
                                            break;
                                    }
                                    UpdateMC41State();
                                }


                                // When WebSocket is enabled, all connected clients are told the
                                // device is now connected.
                                if (Global.ConfigInfo.WebSocketEnable == true)
                                {
                                    ServerExcute.SendAllClientMsg(CommonExcute.ObjectToString(new ServerResult()
                                    {
                                        type = ReturnType.DeviceConnectedState.ToString(),
                                        devicename = deviceName,
                                        dynamicdata = new DeviceState()
                                        {
                                            state = true,
                                            devicename = deviceName
                                        }
                                    }));
                                }

                                // The notify callback is registered only after the device's state
                                // and lists are built, so callbacks arrive for a fully set-up
                                // device.
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(string.Format("Send SetNotifyCallBack_Multi({0})",
                                        deviceName));
                                    SmartPhoneBoxSDK.SetNotifyCallBack_Multi(deviceName, deviceNotifyCallBack); //设置回调函数
                                    CommonExcute.WriteLog("Return SetNotifyCallBack_Multi");
                                }

                                // Auto-send state, the SMS view model and the WebSocket reconnect
                                // all run after the callback is in place. The reconnect is the
                                // only step here started on its own task.
                                Task.Factory.StartNew(() => { SetDeviceAutoSendState(currDeviceInfo); });

                                InitAllDeviceList();

                                ViewModelLocator.SMSManageVM.ReadDevice(currDeviceInfo);


                                Task.Factory.StartNew(() => { TaskWebSocketClient.ReconnectWebSocket(); });

                                // Count already includes this device. The first device always
                                // becomes the current DeviceInfo; later ones take over only if
                                // their type is not in CBList and is neither AS03 nor AS04.
                                if (DeviceList.Count > 1)
                                {
                                    if (!CBList.Any(t => t == currDeviceInfo.deviceType) &&
                                        currDeviceInfo.deviceType != DeviceType.AS03 &&
                                        currDeviceInfo.deviceType != DeviceType.AS04)
                                    {
                                        DeviceInfo = currDeviceInfo;
                                    }
                                }
                                else
                                {
                                    DeviceInfo = currDeviceInfo;
                                }

                                // Any SystemNetType other than "0" is pushed to the device each
                                // time it opens.
                                if (Global.ConfigInfo.SystemNetType != "0")
                                {
                                    CommonExcute.ChangeDeviceNet(currDeviceInfo, Global.ConfigInfo.SystemNetType);
                                }

                                // In WebSocket mode, a device with no defaultvolte row gets one,
                                // and its IVR delay is set to 0 once if it was not already. After
                                // that, the row exists and later opens leave the setting alone.
                                if (Global.ConfigInfo.IsWebsocketVersion == true)
                                {
                                    // Doubling single quotes keeps a name such as O'Neil inside
                                    // the SQL string literal, as 'O''Neil'.
                                    var safeDeviceName = deviceName.Replace("'", "''");
                                    if (SQLiteCommon.GetDataTableBySql(
                                            $"select * from defaultvolte where devicename = '{safeDeviceName}'").Rows.Count ==
                                        0)
                                    {
                                        SQLiteCommon.ExecuteSql($"insert into defaultvolte(devicename) values('{safeDeviceName}')");

                                        if (basisetModel.talking_ivr_delay_time_cfg != 0)
                                        {
                                            basisetModel.talking_ivr_delay_time_cfg = 0;

                                            CommonExcute.WriteLog(string.Format("Send SetBasicSettings_Multi({0},[{1}])",
                                                deviceName, CommonExcute.ObjectToString(basisetModel)));
                                            isSet = SmartPhoneBoxSDK.SetBasicSettings_Multi(deviceName, basisetModel);
                                            CommonExcute.WriteLog("return SetBasicSettings_Multi " + isSet);
                                        }
                                    }
                                }


                                // Runs once per opened device, at the end of that device's setup.
                                CheckUpdateInfoDevice();


                            }
                            else
                            {
                                break;
                            }
                            // Clears the busy flag after each registered device. A skipped "AU"
                            // name does not reach this line.
                            IsOpenDeviceing = false;
                        }
                    }

                    // Runs only after the loop ends on a blank name, and only when MC41 is
                    // connected and exactly 5 devices are registered.
                    if (MC41Connected && Global.DeviceList.Count == 5)
                    {
                        UpdateMC41UnConnectPhoneInfo();
                    }

                    // Runs after discovery ends, but not when an exception or the auto-update
                    // return leaves the try block first.
                    TimingTaskTick();
                }
                catch (Exception exception)
                {
                    CommonExcute.WriteException(exception);
                }
                finally
                {
                    // Guarantees the busy flag is cleared however the try block exits.
                    IsOpenDeviceing = false;
                }

                // When the cloud setting binds names, any registered device whose name is not in
                // the comma-separated DeviceNameList is listed. Matching is exact, so "A, B" does
                // not match a device named "B" because of the space.
                if (TempCloudManage.IsEnable && TempCloudManage.IsBindingDeviceName)
                {
                    var closeDeviceList = new List<string>();
                    var closeDeviceInfoList = new List<DeviceInfo>();
                    foreach (var item in Global.DeviceList)
                    {
                        if (!TempCloudManage.DeviceNameList.Split(',').Any(t => t == item.deviceName))
                        {
                            closeDeviceList.Add(item.deviceName);
                            closeDeviceInfoList.Add(item);
                        }
                    }

                    if (closeDeviceList.Count > 0)
                    {
                        CommonExcute.WriteLog(string.Format("CloudManage UnEnableDevice CloudManageModel=[{0}]", CommonExcute.ObjectToString(TempCloudManage)));
                        // The message is shown and the unbound devices are removed inside one
                        // Invoke. Because Invoke is synchronous, this worker waits for the UI
                        // thread to finish both.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DialogWindow.ShowMessage(string.Format("{0} {1}", CommonExcute.GetStringByName("dangqianxushangyunjinzhishiyongshebei"), string.Join(",", closeDeviceList)), CommonExcute.GetStringByName("tishi"));
                            foreach (var item in closeDeviceInfoList)
                            {
                                Global.DeviceList.Remove(item);
                            }

                        });
                        DeviceList = DeviceList;
                    }

                }
            });
        }


        /// <summary>
        /// Lazily assigns the notifyResule method to mNotifyCallBack on first read, and every later
        /// read returns that same delegate instance. Keeping it in a static field keeps it
        /// reachable while native code may still call it.
        /// </summary>
        public static NotifyCallBack notifyCallBack
        {
            get
            {
                if (mNotifyCallBack == null)
                {
                    mNotifyCallBack = notifyResule;
                }

                return mNotifyCallBack;
            }
        }
    }
}
