namespace SmartPhoneBoxApp.Common
{
    // Test helpers for the app files linked into this project (the rest of the app needs WPF): the
    // hub's error log rethrows, so that a failure inside the linked code fails the test.
    public static class CommonExcute
    {
        public static void WriteException(System.Exception ex, LogMsg msg = null) => throw ex;
    }

    public class DeviceInfo
    {
    }
}
