using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Watches WMI for creation and deletion of Win32_USBControllerDevice instances. When a device
    /// with the expected PID/VID arrives, it calls Global.OpenDevice.
    /// </summary>
    public class UsbNotificationHellper
    {
        /// <summary>
        /// Both Add*Handler methods assign this field. RegisterUsbNotification creates the insert
        /// watcher second, so afterwards the field refers to that one.
        /// </summary>
        private static ManagementEventWatcher w = null;
        /// <summary>
        /// Serialises Global.OpenDevice, because EventArrived callbacks from the watcher can
        /// overlap.
        /// </summary>
        private static readonly object InsertLock = new object();
        private static DateTime LastInsertDateTime;
        /// <summary>
        /// 注册USB插拔事件
        /// </summary>
        public static void RegisterUsbNotification()
        {
            AddRemoveUSBHandler();
            AddInsertUSBHandler();
        }
        private static void AddRemoveUSBHandler()
        {
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            scope.Options.EnablePrivileges = true;
            try
            {
                WqlEventQuery query = new WqlEventQuery();
                //创建事件查询对象，定义类型和查询条件 
                //类型一：__InstanceCreationEvent:新建，__InstanceDeletionEvent:移除，__InstanceModificationEvent:更改  
                query.EventClassName = "__InstanceDeletionEvent";
                //间隔为3秒  
                query.WithinInterval = new TimeSpan(0, 0, 3);
                //查询条件  
                query.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                //创建观察者对象  
                w = new ManagementEventWatcher(scope, query);

                //设置接受异步事件消息的委托。  
                w.EventArrived += new EventArrivedEventHandler(USBRemoved);
                //开始监听。  
                w.Start();
            }
            catch (Exception ex)
            {
                // A failure is only written to the console, and the app carries on without removal
                // notifications.
                Console.WriteLine(ex.Message);
                if (w != null) w.Stop();
            }
        }
        private static void AddInsertUSBHandler()
        {
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            scope.Options.EnablePrivileges = true;
            try
            {
                WqlEventQuery query = new WqlEventQuery();
                query.EventClassName = "__InstanceCreationEvent";
                // WITHIN sets the WMI polling interval. Arrivals are polled every second and
                // removals every three, so an insert is noticed sooner.
                query.WithinInterval = new TimeSpan(0, 0, 1);
                query.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                // This replaces whatever watcher the shared field held before.
                w = new ManagementEventWatcher(scope, query);
                w.EventArrived += new EventArrivedEventHandler(USBInserted);
                w.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                if (w != null) w.Stop();
            }
        }

        /// <summary>
        /// Parses PID and VID as hex from a device path and returns (pid, vid), so PID comes first.
        /// Each value is 0 when its prefix is absent, and both are 0 for a null or blank path.
        /// Prefixes match case-insensitively. A field ends at the first '\', '&amp;' or '#' after
        /// it. Example: "USB\VID_1234&amp;PID_ABCD\5" gives (43981, 4660). Non-hex text after a
        /// prefix throws FormatException.
        /// </summary>
        public static Tuple<int, int> GetDeviceIDFromDevicePath(string path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                return new Tuple<int, int>(0, 0);
            }
            var deviceId = 0;
            var vid = 0;
            int indexOfDId = path.IndexOf("PID_", StringComparison.CurrentCultureIgnoreCase);
            if (indexOfDId >= 0)
            {
                int indexOfNextSlash = path.IndexOf("\\", indexOfDId);
                // A missing delimiter becomes int.MaxValue, so Math.Min picks the nearest
                // delimiter that does exist.
                indexOfNextSlash = indexOfNextSlash < 0 ? int.MaxValue : indexOfNextSlash;
                int indexOfNextContactMark = path.IndexOf("&", indexOfDId);
                indexOfNextContactMark = indexOfNextContactMark < 0 ? int.MaxValue : indexOfNextContactMark;
                int indexOfNextPoundMark = path.IndexOf("#", indexOfDId);
                indexOfNextPoundMark = indexOfNextPoundMark < 0 ? int.MaxValue : indexOfNextPoundMark;
                int nextIndex = Math.Min(Math.Min(indexOfNextSlash, indexOfNextContactMark), indexOfNextPoundMark);
                if (nextIndex >= 0)
                {
                    deviceId = Convert.ToInt32(path.Substring(indexOfDId + "PID_".Length, nextIndex - indexOfDId - "PID_".Length), 16);
                }
            }
            indexOfDId = path.IndexOf("VID_", StringComparison.CurrentCultureIgnoreCase);
            if (indexOfDId >= 0)
            {
                int indexOfNextSlash = path.IndexOf("\\", indexOfDId);
                indexOfNextSlash = indexOfNextSlash < 0 ? int.MaxValue : indexOfNextSlash;
                int indexOfNextContactMark = path.IndexOf("&", indexOfDId);
                indexOfNextContactMark = indexOfNextContactMark < 0 ? int.MaxValue : indexOfNextContactMark;
                int indexOfNextPoundMark = path.IndexOf("#", indexOfDId);
                indexOfNextPoundMark = indexOfNextPoundMark < 0 ? int.MaxValue : indexOfNextPoundMark;
                int nextIndex = Math.Min(Math.Min(indexOfNextSlash, indexOfNextContactMark), indexOfNextPoundMark);
                if (nextIndex >= 0)
                {
                    vid = Convert.ToInt32(path.Substring(indexOfDId + "VID_".Length, nextIndex - indexOfDId - "VID_".Length), 16);
                }
            }
            return new Tuple<int, int>(deviceId, vid);
        }

        /// <summary>
        /// Returns (pid, vid) parsed from the path of the event's Dependent object. Returns null
        /// when e is null, TargetInstance is missing, the path is blank, or WMI throws
        /// ManagementException. Unlike GetDeviceIDFromDevicePath, prefixes are case-sensitive. The
        /// PID must end at '\' and the VID at '&amp;'. Bad PID hex yields 0, while bad VID hex
        /// throws to the caller.
        /// </summary>
        private static Tuple<int, int> GetDeviceIDFromEventArrivedEventArgs(EventArrivedEventArgs e)
        {
            if (e != null)
            {
                if (e.NewEvent["TargetInstance"] is ManagementBaseObject eventArgs)
                {
                    // Dependent is the device side of the Win32_USBControllerDevice association,
                    // given as an object path string.
                    using (ManagementObject mosCDromDrives = new ManagementObject(eventArgs["Dependent"].ToString()))
                    {
                        if (mosCDromDrives != null)
                        {
                            try
                            {
                                string path = mosCDromDrives.Path.ToString();
                                if (!string.IsNullOrWhiteSpace(path))
                                {
                                    int deviceId = 0;
                                    int vid = 0;
                                    int indexOfDId = path.IndexOf("PID_");
                                    if (indexOfDId >= 0)
                                    {
                                        int indexOfNextSlash = path.IndexOf("\\", indexOfDId);
                                        if (indexOfNextSlash >= 0)
                                        {
                                            try
                                            {
                                                deviceId = Convert.ToInt32(path.Substring(indexOfDId + "PID_".Length, indexOfNextSlash - indexOfDId - "PID_".Length), 16);
                                            }
                                            catch (Exception)
                                            {
                                                deviceId = 0;
                                            }
                                        }
                                    }
                                    indexOfDId = path.IndexOf("VID_");
                                    if (indexOfDId >= 0)
                                    {
                                        int indexOfNextSlash = path.IndexOf("&", indexOfDId);
                                        if (indexOfNextSlash >= 0)
                                        {
                                            vid = Convert.ToInt32(path.Substring(indexOfDId + "VID_".Length, indexOfNextSlash - indexOfDId - "VID_".Length), 16);
                                        }
                                    }
                                    return new Tuple<int, int>(deviceId, vid);
                                }
                            }
                            catch (ManagementException)
                            {

                            }
                        }
                    }
                }
            }
            return null;
        }

        //USB插入事件
        private static void USBInserted(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // The PID/VID list is refreshed in the background on every USB arrival, not only
                // for the matching device. The handler does not wait for it.
                Task.Factory.StartNew(() =>
                {
                    Global.PidVidList = CommonExcute.GetPidVidList();
                });
                var path = GetDeviceIDFromEventArrivedEventArgs(e);
                // Item1 is the PID and Item2 the VID, both held as decimal ints parsed from hex
                // text. These constants must therefore be written in decimal.
                if (path != null && path.Item1 == 20512 && path.Item2 == 1046)
                {
                    CommonExcute.WriteLog("Windows UsbInfo");
                    // Concurrent arrivals of the matching device run OpenDevice one at a time.
                    lock (InsertLock)
                    {
                        CommonExcute.WriteLog($"Windows UsbInfo ReConnected");
                        Global.OpenDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        //USB移除事件
        private static void USBRemoved(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Removal refreshes the same list as insertion, without waiting for it.
                Task.Factory.StartNew(() =>
                {
                    Global.PidVidList = CommonExcute.GetPidVidList();
                });
                GetDeviceIDFromEventArrivedEventArgs(e);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
