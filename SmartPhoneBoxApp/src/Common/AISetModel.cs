/*
 * Holds speech-recognition settings as public string fields, the enable flag included.
 */
namespace SmartPhoneBoxApp.Common
{
    public class AISetModel
    {
        public string SpeechRecognEnable;
        public string AppKey;
        public string AccessKeyID;
        public string AccessKeySecret;
        public string Silence;
    }
}
