namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 标识符和匹配度
    /// </summary>
    public class RecognSignDetailModel
    {
        /// <summary>
        /// min and max are strings; parse them before comparing a score against the range.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 对应标识ID
        /// </summary>
        public int signid { get; set; }
        /// <summary>
        /// 匹配度名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public string min { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public string max { get; set; }
    }
}
