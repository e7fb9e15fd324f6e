/*
 * Describes a USB audio device for marshalling: speaker and mic volume bytes, then three
 * fixed-length strings.
 */
using System.Runtime.InteropServices;

namespace SmartPhoneBoxApp
{
    public struct UsbAudio
    {
        public byte spk_volume;
        public byte mic_volume;
        /// <summary>
        /// Five inline characters with the terminator counted leave room for a pid of four
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string pid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 28)]
        public string product_strings;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 28)]
        public string manufacturer_strings;
    }
}
