/*
 * Declares cdecl P/Invoke entry points into GD32HidIap_DLL.dll for programming a device over USB
 * HID. The calls open the device by vendor and product ID, query an erase base address, erase,
 * download a byte buffer, read option bytes, leave IAP mode and close. Each call reports success
 * as a bool, and the class keeps no state of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartPhoneBoxApp
{
    public class GDSDK
    {
        public const string DLLPath = "GD32HidIap_DLL.dll";

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_OpenDevice(int vid, int pid);

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_CloseDevice();

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_Download(Byte[] pData, int Length);

        /// <summary>
        /// The address comes back through the ref argument, and the return value only signals
        /// success.
        /// </summary>
        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_GetEraseBaseAddress(ref int EraseBaseAdd);

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_Erase(int StartAddress, int length, int blocknum);

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_ReadOptionByte(Byte[] pData);

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_ReadOptionByte_B2(Byte[] pData);

        [DllImport(GDSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GD32HIDIAP_LeaveIAP();
    }
}
