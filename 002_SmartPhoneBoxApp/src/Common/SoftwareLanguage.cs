namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 软件语言的另一种叫法，值即 LanguageType（不在枚举里加别名，以免语言列表重复显示）
    /// </summary>
    public static class SoftwareLanguage
    {
        public const LanguageType Chinese = LanguageType.CN;
    }
}
