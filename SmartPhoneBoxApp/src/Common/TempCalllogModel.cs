/*
 * Call log subset: answer time, talk time, AI result and number, all strings.
 */
namespace SmartPhoneBoxApp.Common
{
    public class TempCalllogModel
    {
        public string answertime { get; set; }
        public string talktime { get; set; }
        public string airesult { get; set; }

        public string number { get; set; }
    }
}
