/*
 * Pairs a NevigateType caption with a string tag for one navigation entry.
 */
namespace SmartPhoneBoxApp.Common.Model
{
    public class NevigateItem
    {
        public NevigateType Caption { get; set; }
        public string Tag { get; set; }
    }
}
