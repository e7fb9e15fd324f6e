/*
 * Numbers the device models, with 0 as UnKnown; None, Undefined and PhoneBox are aliases equal to
 * 0, so a value of 0 cannot tell them apart.
 */
namespace SmartPhoneBoxApp.Common
{
    public enum DeviceType
    {
        UnKnown = 0,
        EV611,
        EV710,
        EV720,
        EV780,
        EV510,
        EV520,
        EV550,
        EV580,
        EV850U,
        EV880U,
        CB08,
        AS03,
        AS04,
        EV710MC,
        
        EV780MC,
        /// <summary>
        /// The explicit 16 continues the implicit count, since EV780MC is 15; CB16 then gets 17 and
        /// MT7688 gets 18.
        /// </summary>
        EV785 = 16
        ,CB16
        ,MT7688,

        EV785B =19,
        EV785C = 20,
        EV780B = 21,
        EV784 = 22,
        EV785M = 23,
        EV785E = 24,

        EV702 = 25,
        EV701 = 26,
        EV701A = 27,
        EV782 = 28,
        EV782E = 29,
        EV782C = 30,
        EV785A = 31,
        EV782F = 32,
        EV882 = 33,
        EV710U = 34,

        // 其他调用处对型号未识别的叫法
        None = UnKnown, Undefined = UnKnown, PhoneBox = UnKnown,
    }
}
