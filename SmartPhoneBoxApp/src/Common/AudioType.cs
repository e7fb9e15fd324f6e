/*
 * Lists two audio formats, MP3 and WAV, valued 0 and 1.
 */
namespace SmartPhoneBoxApp.Common
{
    public enum AudioType
    {
        MP3,
        WAV
    }
}
