/*
 * Holds process-wide lock objects and two status flags as statics shared across the application.
 */
namespace SmartPhoneBoxApp.Common
{
    public class RealTimeState
    {
        /// <summary>
        /// Serialises native SDK calls such as the headset routing and the hang-up in the agent
        /// transfer code.
        /// </summary>
        public static readonly object SDKLock = new object();

        public static readonly object AutoCallLock = new object();

        /// <summary>
        /// MSQLiteCommon takes this lock around connection setup and every SQL call.
        /// </summary>
        public static readonly object SqliteLock = new object();

        public static readonly object OpenLock = new object();

        public static readonly object RecordValueLock = new object();

        public static readonly object AppEntityLock = new object();

        public static readonly object GlobalEntityLock = new object();

        public static readonly object AISetLock = new object();

        public static readonly object HideNumberLock = new object();

        /// <summary>
        /// Both flags start false and are plain auto-properties, so none of these locks guards
        /// their reads or writes.
        /// </summary>
        public static bool IsRecording { get; set; } = false;

        public static bool ServerIsRunning { get; set; } = false;
    }
}
