namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 识别标识符
    /// </summary>
    public class RecognSignModel
    {
        /// <summary>
        /// The id is referenced by RecognSignDetailModel.signid.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 标识名称
        /// </summary>
        public string name { get; set; }
    }
}
