// Stand-in for the speech-recognition SDK YTNlsCommonSDKDotNet (XFTXNlsCommon, YTNlsCommon, DiyNlsCommon; no
// registry serves it). No recogniser can be reached here: Start() reports failure, audio is dropped and no
// result is ever raised. Compiled into the app (SmartPhoneBoxApp.csproj), as its callback type is the app's.
using SmartPhoneBoxApp.Common;

namespace YTNlsCommonSDKDotNet
{
    public abstract class NlsCommonBase
    {
        /// <summary>Receives recognition results; never called by this stand-in.</summary>
        public AlyNlsCallback AlyNlsCallbackModel;

        /// <summary>Connects to the recogniser; false: none is available.</summary>
        public bool Start()
        {
            return false;
        }

        public void SendData(byte[] data)
        {
        }
    }

    public class XFTXNlsCommon : NlsCommonBase
    {
        public XFTXNlsCommon(string appId, string apiKey, string apiSecret, int sampleRate, string deviceName)
        {
        }
    }

    public class YTNlsCommon : NlsCommonBase
    {
        public YTNlsCommon(string url, string deviceName)
        {
        }
    }

    public class DiyNlsCommon : NlsCommonBase
    {
        public DiyNlsCommon(string url, string appId, string apiKey, string apiSecret, string deviceName)
        {
        }
    }
}
