/*
 * Holds six byte flags: five audio routes between USB audio, recording, headset and channel, plus
 * a module-upgrade enable.
 */
namespace SmartPhoneBoxApp
{
    public struct SwitchStatus
    {
        public byte USBAudio_To_USBRecord;
        public byte USBAudio_To_Headset;
        public byte Channel_To_Headset;
        public byte Headset_to_Channel;
        public byte Headset_To_USBRecord;
        public byte MobileModule_Upgrade_enable;
    }
}
