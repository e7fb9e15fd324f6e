/*
 * Pairs an integer volume with an integer gain setting.
 */
namespace SmartPhoneBoxApp
{
    public struct VolumeSettings
    {
        public int volume;
        public int gain;
    }
}
