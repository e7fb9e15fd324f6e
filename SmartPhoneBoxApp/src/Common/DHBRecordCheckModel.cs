/*
 * Reply shapes for record checks: an upload result with status, message and task id, and a scored
 * result whose data holds a unique id, score and risk flag.
 */
namespace SmartPhoneBoxApp.Common
{
    public class DHBRecordCheckUploadResult
    {
        /// <summary>
        /// 500 功能或服务器异常
        /// -1053 客户账户配置错误
        /// 204 请求参数错误
        /// -2 调用逻辑错误
        /// 200 正常
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 返回反馈消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 外呼录音input文件上传成功后返回的task_id（call_type为1时返回）
        /// 注：如call_type为2时上传内呼获取不到task_id
        /// </summary>
        public string task_id { get; set; }
    }

    /// <summary>
    /// Status and msg follow the upload result's pattern; data is null unless the reply supplies
    /// it.
    /// </summary>
    public class DHBResultModel
    {
        public int status { get; set; }
        public string msg { get; set; }
        public DHBResultDataModel data { get; set; }
    }
    public class DHBResultDataModel
    {
        public string unique_id { get; set; }
        public int score { get; set; }
        public bool is_risk { get; set; }
    }
}
