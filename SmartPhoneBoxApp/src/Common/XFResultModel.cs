using System.Collections.Generic;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 讯飞实时语音转写 WebSocket 返回消息
    /// </summary>
    public class XFResultModel
    {
        /// <summary>
        /// "0" 成功
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 识别结果，内容是 JSON 字符串（XFData）
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// 讯飞识别结果：cn.st.rt[].ws[].cw[].w
    /// </summary>
    public class XFData
    {
        public XFCn cn { get; set; }

        public class XFCn
        {
            public XFSt st { get; set; }
        }

        public class XFSt
        {
            /// <summary>
            /// 句子开始时间(毫秒)
            /// </summary>
            public string bg { get; set; }

            /// <summary>
            /// "0" 最终结果，"1" 中间结果
            /// </summary>
            public string type { get; set; }

            public List<XFRt> rt { get; set; }
        }

        public class XFRt
        {
            public List<XFWs> ws { get; set; }
        }

        public class XFWs
        {
            public List<XFCw> cw { get; set; }
        }

        public class XFCw
        {
            /// <summary>
            /// 词
            /// </summary>
            public string w { get; set; }

            /// <summary>
            /// 词性，"p" 为标点
            /// </summary>
            public string wp { get; set; }
        }
    }
}
