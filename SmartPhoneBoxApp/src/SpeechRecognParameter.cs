/*
 * Bundles the app key, token, silence value, device name and first-result flag for speech
 * recognition.
 */
namespace SmartPhoneBoxApp
{
    public struct SpeechRecognParameter
    {
        public string appkey;
        public string token;
        public int silence;
        public string deviceName;
        public bool isFirstResult;
    }
}
