namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// SDK回调方法
    /// 
    /// </summary>
    /// <param name="model">回调模型实体</param>
    public delegate void AlyNlsCallback(ResultModel model);

}
