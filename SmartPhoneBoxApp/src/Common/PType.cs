/*
 * Distinguishes local from LAN use, valued 0 and 1.
 */
namespace SmartPhoneBoxApp.Common
{
    public enum PType
    {
        Local,
        LAN
    }
}
