/*
 * Defines a device trace message. The two enums name the module and severity, and the struct
 * carries both as single bytes, followed by up to 256 inline characters of text.
 */
using System.Runtime.InteropServices;

namespace SmartPhoneBoxApp
{   
        public enum TRACE_MOD_E
        {
            TRACE_MOD_MOBILE_1 = 0,
            TRACE_MOD_MOBILE_2,
            TRACE_MOD_MP3,
            TRACE_MOD_DTMF,
            TRACE_MOD_SLIC,
            TRACE_MOD_CFG,
            TRACE_MOD_CALL
        }

        public enum TRACE_LEVEL_E
        {
            TRACE_LEVEL_ERROR = 0,
            TRACE_LEVEL_SUCCEED,
            TRACE_LEVEL_INFO,
            TRACE_LEVEL_DEBUG
        }


        public struct TraceReport_t
        {
            public byte mod_id;		//TRACE_MOD_E : 单板MOD
            public byte level;		//TRACE_LEVEL_E : 单板level
            /// <summary>
            /// With no CharSet given, this marshals as 256 inline ANSI characters, with the
            /// terminator counted among them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string content;
        }
}
