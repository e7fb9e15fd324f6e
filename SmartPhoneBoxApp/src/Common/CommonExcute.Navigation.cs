/*
 * Builds the main window's navigation and provides shared static helpers. For each language it
 * produces an ordered, configurable list of menu entries and a dictionary that maps each
 * navigation key to a freshly created view. Both use the same NevigateType values per language,
 * and both apply the same LAN-build and admin condition to the LAN management entry. The helpers
 * cover copying collections into a DataTable through reflection, JSON round-tripping, MD5, SHA-1
 * and HMAC-SHA1 hashing, and crash email sent through two SMTP accounts in turn. They also clean
 * up dated log files and database rows and format durations and masked numbers for display. Many
 * of them catch their own exceptions, log them through WriteException or the console, and return a
 * fallback such as an empty string, false or a partial collection.
 */
using ZENVIVEL.Data;
using Newtonsoft.Json;
using SmartPhoneBoxApp.Common.Model;
using SmartPhoneBoxApp.View;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        /// <summary>
        /// Returns the ordered menu entries for the given language. Config.IsQuataRoVersionRun
        /// selects one of two orders, and the second order leaves out SIMManage. A language other
        /// than CN or EN yields an empty list.
        /// </summary>
        private static List<NevigateItem> GetNevigateItemList(LanguageType languagetype, DeviceInfo deviceInfo)
        {
            // The list is created before the try, so the catch can return whatever entries were
            // added before a failure.
            List<NevigateItem> nevigateItemList = new List<NevigateItem>();
            try
            {

                if (!Config.IsQuataRoVersionRun)
                {
                    if (languagetype == LanguageType.CN)
                    {
                        // Each Tag is a one-character string built from a code point with
                        // char.ConvertFromUtf32. DeviceManage and YXDevice use the same code
                        // point.
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HomeCN, Tag = char.ConvertFromUtf32(0xe646) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallNumberCN, Tag = char.ConvertFromUtf32(0xe60d) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.BasiSetCN, Tag = char.ConvertFromUtf32(0xe632) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.DeviceManageCN, Tag = char.ConvertFromUtf32(0xe656) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SIMManageCN, Tag = char.ConvertFromUtf32(0xe6d4) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.PeripheralCN, Tag = char.ConvertFromUtf32(0xe668) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SystemSetCN, Tag = char.ConvertFromUtf32(0xe633) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.AISetCN, Tag = char.ConvertFromUtf32(0xe887) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ContactsCN, Tag = char.ConvertFromUtf32(0xe61f) });

                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SMSManageCN, Tag = char.ConvertFromUtf32(0xe628) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallLogCN, Tag = char.ConvertFromUtf32(0xe65b) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ReportCountCN, Tag = char.ConvertFromUtf32(0xe661) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.RepairCN, Tag = char.ConvertFromUtf32(0xe6a9) });
                        // The LAN management entry appears only in a LAN build and only for an
                        // admin or group admin. GetViewContianer checks the same condition, so a
                        // shown entry has a matching view.
                        if (Global.ProgramType == PType.LAN)
                        {
                            if (Global.IsAdmin || Global.IsGroupAdmin)
                            {
                                nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.LanManageCN, Tag = char.ConvertFromUtf32(0xe620) });
                            }
                        }
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HelpCN, Tag = char.ConvertFromUtf32(0xe606) });
                        // YXDevice is added after Help, so it is the last entry in this order.
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.YXDeviceCN, Tag = char.ConvertFromUtf32(0xe656) });
                    }
                    else if (languagetype == LanguageType.EN)
                    {
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HomeEN, Tag = char.ConvertFromUtf32(0xe646) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallNumberEN, Tag = char.ConvertFromUtf32(0xe60d) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.BasiSetEN, Tag = char.ConvertFromUtf32(0xe632) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.DeviceManageEN, Tag = char.ConvertFromUtf32(0xe656) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SIMManageEN, Tag = char.ConvertFromUtf32(0xe6d4) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.PeripheralEN, Tag = char.ConvertFromUtf32(0xe668) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SystemSetEN, Tag = char.ConvertFromUtf32(0xe633) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.AISetEN, Tag = char.ConvertFromUtf32(0xe887) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ContactsEN, Tag = char.ConvertFromUtf32(0xe61f) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SMSManageEN, Tag = char.ConvertFromUtf32(0xe628) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallLogEN, Tag = char.ConvertFromUtf32(0xe65b) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ReportCountEN, Tag = char.ConvertFromUtf32(0xe661) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.RepairEN, Tag = char.ConvertFromUtf32(0xe6a9) });
                        if (Global.ProgramType == PType.LAN)
                        {
                            if (Global.IsAdmin || Global.IsGroupAdmin)
                            {
                                nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.LanManageEN, Tag = char.ConvertFromUtf32(0xe620) });
                            }
                        }
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HelpEN, Tag = char.ConvertFromUtf32(0xe606) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.YXDeviceEN, Tag = char.ConvertFromUtf32(0xe656) });
                    }
                }
                else
                {
                    // Order used when IsQuataRoVersionRun is set: Contacts, ReportCount, CallLog
                    // and SMSManage come right after CallNumber, the settings pages follow, and
                    // SIMManage is not added.
                    if (languagetype == LanguageType.CN)
                    {
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HomeCN, Tag = char.ConvertFromUtf32(0xe646) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallNumberCN, Tag = char.ConvertFromUtf32(0xe60d) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ContactsCN, Tag = char.ConvertFromUtf32(0xe61f) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ReportCountCN, Tag = char.ConvertFromUtf32(0xe661) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallLogCN, Tag = char.ConvertFromUtf32(0xe65b) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SMSManageCN, Tag = char.ConvertFromUtf32(0xe628) });

                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.BasiSetCN, Tag = char.ConvertFromUtf32(0xe632) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.DeviceManageCN, Tag = char.ConvertFromUtf32(0xe656) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.PeripheralCN, Tag = char.ConvertFromUtf32(0xe668) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SystemSetCN, Tag = char.ConvertFromUtf32(0xe633) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.AISetCN, Tag = char.ConvertFromUtf32(0xe887) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.RepairCN, Tag = char.ConvertFromUtf32(0xe6a9) });
                        if (Global.ProgramType == PType.LAN)
                        {
                            if (Global.IsAdmin || Global.IsGroupAdmin)
                            {
                                nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.LanManageCN, Tag = char.ConvertFromUtf32(0xe620) });
                            }
                        }
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HelpCN, Tag = char.ConvertFromUtf32(0xe606) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.YXDeviceCN, Tag = char.ConvertFromUtf32(0xe656) });
                    }
                    else if (languagetype == LanguageType.EN)
                    {
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HomeEN, Tag = char.ConvertFromUtf32(0xe646) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallNumberEN, Tag = char.ConvertFromUtf32(0xe60d) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ContactsEN, Tag = char.ConvertFromUtf32(0xe61f) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.ReportCountEN, Tag = char.ConvertFromUtf32(0xe661) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.CallLogEN, Tag = char.ConvertFromUtf32(0xe65b) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SMSManageEN, Tag = char.ConvertFromUtf32(0xe628) });

                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.BasiSetEN, Tag = char.ConvertFromUtf32(0xe632) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.DeviceManageEN, Tag = char.ConvertFromUtf32(0xe656) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.PeripheralEN, Tag = char.ConvertFromUtf32(0xe668) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.SystemSetEN, Tag = char.ConvertFromUtf32(0xe633) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.AISetEN, Tag = char.ConvertFromUtf32(0xe887) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.RepairEN, Tag = char.ConvertFromUtf32(0xe6a9) });
                        if (Global.ProgramType == PType.LAN)
                        {
                            if (Global.IsAdmin || Global.IsGroupAdmin)
                            {
                                nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.LanManageEN, Tag = char.ConvertFromUtf32(0xe620) });
                            }
                        }
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.HelpEN, Tag = char.ConvertFromUtf32(0xe606) });
                        nevigateItemList.Add(new NevigateItem { Caption = Common.NevigateType.YXDeviceEN, Tag = char.ConvertFromUtf32(0xe656) });
                    }
                }

                // HideMenuIndex is a comma-separated list of menu indexes, and the listed indexes
                // are the ones kept. Config.MenuList is narrowed to the menus whose index contains
                // "system" or equals a listed index, with spaces ignored on both sides. Example:
                // "1, 4" keeps the menus with index "1" and "4" plus every menu whose index
                // contains "system".
                if (!string.IsNullOrWhiteSpace(Global.ConfigInfo.HideMenuIndex))
                {
                    List<string> hideMenuIndexList = Global.ConfigInfo.HideMenuIndex.Split(',').ToList();
                    List<ShowMenuModel> showMenuList = new List<ShowMenuModel>(Config.MenuList);
                    showMenuList = showMenuList.Where(t => t.index.Contains("system") || hideMenuIndexList.Any(p => p.Replace(" ", "") == t.index.Replace(" ", ""))).ToList();
                    // Removals are collected first and applied in a second loop, because removing
                    // from nevigateItemList while enumerating it would throw.
                    List<NevigateItem> removeItems = new List<NevigateItem>();
                    foreach (var item in nevigateItemList)
                    {
                        // An entry stays when some kept menu has it as its CN or its EN type, so
                        // one filter serves both languages.
                        if (!showMenuList.Any(t => t.typeCN == item.Caption || t.typeEN == item.Caption))
                        {
                            removeItems.Add(item);
                        }
                    }
                    foreach (var item in removeItems)
                    {
                        nevigateItemList.Remove(item);
                    }
                }
                // An empty or blank HideMenuIndex hides nothing: callers get the full list.
                return nevigateItemList;
            }
            catch (Exception noe)
            {
                // On failure the caller gets the entries added so far, and the HideMenuIndex
                // filter may not have been applied to them.
                WriteException(noe);
                return nevigateItemList;
            }
        }


        /// <summary>
        /// Creates a new view control for each navigation key of the language, so every call
        /// constructs all views again. Keys are added with Dictionary.Add, so a repeated key
        /// throws, and the catch then returns the entries added so far. A language other than CN or
        /// EN yields an empty dictionary.
        /// </summary>
        private static Dictionary<NevigateType, Control> GetViewContianer(LanguageType languagetype, DeviceInfo deviceInfo)
        {
            Dictionary<NevigateType, Control> viewContianer = new Dictionary<NevigateType, Control>();
            try
            {
                if (languagetype == LanguageType.CN)
                {
                    viewContianer.Add(NevigateType.HomeCN, new View.Home());
                    viewContianer.Add(NevigateType.CallNumberCN, new View.CallNumber());
                    viewContianer.Add(NevigateType.BasiSetCN, new View.BasiSet());
                    viewContianer.Add(NevigateType.DeviceManageCN, new View.DeviceManage());
                    // Some keys map to views with different names: SIMManage to CBSIMState,
                    // Peripheral to PeripheralManage, Repair to AutoRepair and Help to HelpPage.
                    viewContianer.Add(NevigateType.SIMManageCN, new View.CBSIMState());
                    viewContianer.Add(NevigateType.PeripheralCN, new View.PeripheralManage());
                    viewContianer.Add(NevigateType.SystemSetCN, new View.SystemSet());
                    viewContianer.Add(NevigateType.AISetCN, new View.AISet());
                    viewContianer.Add(NevigateType.ContactsCN, new View.Contacts());

                    viewContianer.Add(NevigateType.SMSManageCN, new View.SMSManage());
                    viewContianer.Add(NevigateType.CallLogCN, new View.CallLog());
                    viewContianer.Add(NevigateType.ReportCountCN, new View.ReportCount());
                    viewContianer.Add(NevigateType.RepairCN, new View.AutoRepair());
                    viewContianer.Add(NevigateType.HelpCN, new View.HelpPage());
                    if (Global.ProgramType == PType.LAN)
                    {
                        if (Global.IsAdmin || Global.IsGroupAdmin)
                        {
                            // Uses the same LAN-build and admin condition as the menu list, so the
                            // LAN management view exists exactly when its menu entry can.
                            viewContianer.Add(NevigateType.LanManageCN, new View.LanView.LanManageView());
                        }
                    }
                    viewContianer.Add(NevigateType.YXDeviceCN, new View.YXDeviceView());
                }
                else if (languagetype == LanguageType.EN)
                {

                    viewContianer.Add(NevigateType.HomeEN, new View.Home());
                    viewContianer.Add(NevigateType.CallNumberEN, new View.CallNumber());
                    viewContianer.Add(NevigateType.BasiSetEN, new View.BasiSet());
                    viewContianer.Add(NevigateType.DeviceManageEN, new View.DeviceManage());
                    viewContianer.Add(NevigateType.SIMManageEN, new View.CBSIMState());
                    viewContianer.Add(NevigateType.PeripheralEN, new View.PeripheralManage());
                    viewContianer.Add(NevigateType.SystemSetEN, new View.SystemSet());
                    viewContianer.Add(NevigateType.AISetEN, new View.AISet());
                    viewContianer.Add(NevigateType.ContactsEN, new View.Contacts());
                    viewContianer.Add(NevigateType.SMSManageEN, new View.SMSManage());
                    viewContianer.Add(NevigateType.CallLogEN, new View.CallLog());
                    viewContianer.Add(NevigateType.ReportCountEN, new View.ReportCount());
                    viewContianer.Add(NevigateType.RepairEN, new View.AutoRepair());
                    viewContianer.Add(NevigateType.HelpEN, new View.HelpPage());
                    if (Global.ProgramType == PType.LAN)
                    {
                        if (Global.IsAdmin || Global.IsGroupAdmin)
                        {
                            viewContianer.Add(NevigateType.LanManageEN, new View.LanView.LanManageView());
                        }
                    }
                    viewContianer.Add(NevigateType.YXDeviceEN, new View.YXDeviceView());
                }
                return viewContianer;
            }
            catch (Exception efs)
            {
                WriteException(efs);
                return viewContianer;
            }
        }
        /// <summary>
        /// Returns the type a DataColumn can hold. Nullable&lt;T&gt; becomes T, reference types and
        /// plain value types come back unchanged, and null stays null. Example: int? gives int, and
        /// string gives string. ToDataTable relies on this because a DataTable column does not
        /// accept a Nullable&lt;T&gt; data type.
        /// </summary>
        private static Type GetCoreType(Type t)
        {
            // The null check must come first, because IsNullable reads t.IsValueType and would
            // throw on a null type.
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return System.Nullable.GetUnderlyingType(t);

                }
            }
            else
            {
                return t;
            }
        }
        /// <summary>
        /// True for every reference type and for Nullable&lt;T&gt;, and false only for non-nullable
        /// value types such as int or DateTime.
        /// </summary>
        private static bool IsNullable(Type t)
        {
            return (!t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)));
        }



        /// <summary>
        /// Extension that copies a collection into a DataTable named after T. It adds one column
        /// per public instance property in GetProperties order, then one row per item in collection
        /// order. An empty collection yields a table with columns and no rows. The reflection
        /// lookups run on every call and are not cached.
        /// </summary>
        public static DataTable ToDataTable<T>(this ICollection<T> items)
        {
            var tb = new DataTable(typeof(T).Name);

            //获取类型的属性集合，返回PropertyInfo[] ，便于我们获取属性名  
            //BindingFlags.Public，公开的，也就是public。
            //BindingFlags.Instance，对象实例成员
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);


            foreach (var prop in props)
            {
                //真对指定的属性赋适应的数据类型    
                Type t = GetCoreType(prop.PropertyType);
                tb.Columns.Add(prop.Name, t);
            }

            foreach (var item in items)
            {
                // The values array is indexed like props, because Rows.Add fills the columns in
                // the order they were added above.
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    // GetValue with null index arguments reads an ordinary, non-indexed property
                    // of the item.
                    values[i] = props[i].GetValue(item, null);
                }
                tb.Rows.Add(values);
            }
            return tb;
        }


        /// <summary>
        /// Deserializes JSON into T and returns default(T) on any failure, which is null for
        /// reference types. A null jsonStr throws on Replace and also ends in default(T).
        /// </summary>
        public static T StringToObject<T>(string jsonStr)
        {
            try
            {
                // Every backslash is doubled before parsing, so backslashes in the input survive
                // as literal characters. A raw C:\temp inside a JSON string reads back as C:\temp
                // rather than containing a tab. Input that already uses escapes, such as \n, comes
                // back as a backslash followed by n instead of a newline.
                jsonStr = jsonStr.Replace("\\", "\\\\");
                return JsonConvert.DeserializeObject<T>(jsonStr);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        /// <summary>
        /// Extension that serializes any object with Json.NET default settings. It returns an empty
        /// string instead of throwing when serialization fails.
        /// </summary>
        public static string ObjectToString(this object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Stacks the open notice windows upward from the bottom of the work area: the first open
        /// notice sits at the bottom and each next one above it. Example: a 1040-pixel work area
        /// and 200-pixel notices give Top values of 840, 640, 440 and so on. A notice that would
        /// start above the screen is clamped to 0, so notices that do not fit overlap at the top.
        /// </summary>
        public static void PhoneNoticePositionLoad()
        {
            List<PhoneNotice> list = Global.phoneNoticeList.Where(t => t.IsOpen == true).ToList();
            try
            {
                foreach (var item in list)
                {
                    // The index comes from the filtered list of open notices, so closed notices
                    // leave no gaps in the stack.
                    int index = list.IndexOf(item);
                    item.Top = ((System.Windows.SystemParameters.WorkArea.Height) - item.Height * (index + 1));
                    if (item.Top < 0)
                    {
                        item.Top = 0;
                    }
                }
            }
            catch (Exception efs)
            {
                WriteException(efs);
            }
        }


        /// <summary>
        ///  MD5加密
        /// </summary>
        /// <param name="sourceStr">要加密的字符串</param>
        /// <param name="format">加密标准</param>
        /// <param name="encodingType">加密字符语言版本</param>
        /// <returns></returns>
        public static string MD5Encry(string sourceStr, string format = "x", string encodingType = "Unicode")
        {
            // Hashes sourceStr with MD5 and appends each byte formatted with format. With the
            // default "x" there is no zero padding, so byte 0x0A gives "a" rather than "0a" and
            // the result is 16 to 32 characters long. The text is encoded as UTF-16 unless
            // encodingType is "utf8" in any letter case. The same text hashes differently under
            // the two encodings.
            string resultStr = "";
            // 以unicode编码方式获取byte数组
            System.Text.Encoding encoding = System.Text.Encoding.Unicode;
            if (encodingType.ToLower() == "utf8")
            {
                encoding = System.Text.Encoding.UTF8;
            }
            // 以unicode编码方式获取byte数组
            byte[] buffer = encoding.GetBytes(sourceStr);
            // 创建MD5对象
            var md5 = new MD5CryptoServiceProvider();
            // 计算指定byte数组的哈希值
            byte[] hashStr = md5.ComputeHash(buffer);
            // 循环每个字节
            foreach (byte b in hashStr)
            {
                // 以参数format指定的加密标准返回原始记录，比如：x是小写16进制
                resultStr += b.ToString(format);
            }
            return resultStr;
        }

        /// <summary>
        /// 网易Sha1
        /// </summary>
        /// <param name="str">待加密密字符串</param>
        /// <returns>密钥</returns>
        public static string SHA1(string str)
        {
            // Returns the SHA-1 digest as 40 lowercase hex characters. Encoding.Default is the
            // system's active ANSI code page, so ASCII input hashes the same everywhere, but other
            // characters depend on the machine's settings.
            byte[] StrRes = System.Text.Encoding.Default.GetBytes(str);
            SHA1CryptoServiceProvider iSHA = new SHA1CryptoServiceProvider();
            StrRes = iSHA.ComputeHash(StrRes);
            System.Text.StringBuilder EnText = new System.Text.StringBuilder();
            foreach (byte iByte in StrRes)
            {
                EnText.AppendFormat("{0:x2}", iByte);
            }
            return EnText.ToString();
        }


        /// <summary>
        /// 阿里云HMACSHA1加密
        /// </summary>
        /// <param name="str">待加密密字符串</param>
        /// <param name="key">加密Key</param>
        /// <returns>密钥</returns>
        public static string HMACSHA1Encry(string str, string key)
        {
            // HMAC-SHA1 with both key and data encoded as UTF-8. The 20-byte digest is returned as
            // Base64, which is 28 characters ending in a single "=".
            HMACSHA1 hmacsha1 = new HMACSHA1();
            hmacsha1.Key = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] hashBytes = hmacsha1.ComputeHash(dataBuffer);
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// HMACSHA1加密（十六进制输出）
        /// </summary>
        /// <param name="str">待加密密字符串</param>
        /// <param name="key">加密Key</param>
        /// <returns>密钥</returns>
        public static string HMACSHA1ZLD(string str, string key)
        {
            // Computes the same HMAC-SHA1 as HMACSHA1Encry but returns it as 40 lowercase hex
            // characters, so the two methods give different strings for the same input and key.
            HMACSHA1 hmacsha1 = new HMACSHA1();
            hmacsha1.Key = System.Text.Encoding.UTF8.GetBytes(key);

            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] hashBytes = hmacsha1.ComputeHash(dataBuffer);
            System.Text.StringBuilder EnText = new System.Text.StringBuilder();
            foreach (byte iByte in hashBytes)
            {
                EnText.AppendFormat("{0:x2}", iByte);
            }
            return EnText.ToString();
        }
        public static string Email163Password
        {
            get
            {
                // Lazily reads the password column of the first emailinfo row whose type is '163'
                // and keeps it in a static field. While the stored value is blank, every read
                // queries the database again. When no row exists, the stored value is returned
                // unchanged.
                if (string.IsNullOrWhiteSpace(email163Password))
                {
                    string sql = "select * from emailinfo where `type` = '163'";
                    System.Data.DataTable dt = App.entityCommon.GetDataTable(sql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        email163Password = dt.Rows[0]["password"].ToString();
                    }
                }
                return email163Password;
            }
        }
        public static string EmailhostPassword
        {
            get
            {
                // Same lazy lookup and caching as Email163Password, using the emailinfo row whose
                // type is 'host'.
                if (string.IsNullOrWhiteSpace(emailhostPassword))
                {
                    string sql = "select * from emailinfo where `type` = 'host'";
                    System.Data.DataTable dt = App.entityCommon.GetDataTable(sql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        emailhostPassword = dt.Rows[0]["password"].ToString();
                    }
                }
                return emailhostPassword;
            }
        }

        /// <summary>
        /// Sends a message through each sender account in list order and stops at the first
        /// successful send. An exception from one account is written to the console and the next
        /// account is tried. Returns true only after a send went through. Any exception outside the
        /// per-account try, including one while the password properties are read, ends the method
        /// with false.
        /// </summary>
        public static bool SendEmal(string title, string content, string fileName)
        {
            try
            {
                List<EmalState> emalList = new List<EmalState>();
                // Both entries deliver to the same recipient. They differ in sender account,
                // password source and SMTP host.
                emalList.Add(new EmalState { SendEmalUserName = "crash-sender@mail.example", SendEmalPassword = Email163Password, EmalHost = "smtp.163.com", DownEmalUserName = "crash-inbox@mail.example" });
                emalList.Add(new EmalState { SendEmalUserName = "crash-backup@mail.example", SendEmalPassword = EmailhostPassword, EmalHost = "smtp.office365.com", DownEmalUserName = "crash-inbox@mail.example" });

                bool IsSuccess = false;
                foreach (var item in emalList)
                {
                    try
                    {
                        SmtpClient smtpClient = new SmtpClient(item.EmalHost);
                        // SSL is enabled, and the credentials are the account's own user name and
                        // password.
                        smtpClient.EnableSsl = true;
                        smtpClient.Credentials = new NetworkCredential(item.SendEmalUserName, item.SendEmalPassword);

                        smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                        MailMessage msg = new MailMessage(item.SendEmalUserName, item.DownEmalUserName, title, content);
                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            // The MIME type is looked up from the file name's extension. The using
                            // block disposes the attachment after the synchronous Send returns,
                            // which releases the file.
                            string attachmentType = MimeMapping.GetMimeMapping(fileName);
                            using (Attachment attachmentUser = new Attachment(fileName, attachmentType))
                            {
                                msg.Attachments.Add(attachmentUser);
                                smtpClient.Send(msg);
                                IsSuccess = true;
                                // Breaking here keeps the later account from sending a second copy
                                // after a success.
                                break;
                            }
                        }

                    }
                    catch (Exception eee)
                    {
                        Console.WriteLine(eee.Message);
                    }
                }
                if (IsSuccess)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception eeeee)
            {
                Console.WriteLine(eeeee.Message);
                return false;
            }
        }


        public static void DeleteSMSErrorCount()
        {
            try
            {
                // Keeps only today's rows in smserrorcount: every row whose datetime text differs
                // from today's yyyy-MM-dd string is deleted, so the counts restart each day. The
                // comparison is textual, so rows stored in any other date format are deleted too.
                SQLiteCommon.ExecuteSql(string.Format("delete from smserrorcount where datetime <> '{0}'", DateTime.Now.ToString("yyyy-MM-dd")));
            }
            catch (Exception efs)
            {
                WriteException(efs);
            }
        }

        /// <summary>
        /// Deletes dated log files older than day days from the working directory and its logs
        /// folder. The date is read as yyyyMMdd from the eight characters right after the prefix. A
        /// name that does not parse is logged and kept. All names are collected first and deleted
        /// afterwards.
        /// </summary>
        public static void CleanLog(int day)
        {
            // Dll_trace_20140219.txt
            try
            {
                DateTime currentDateTime = DateTime.Now;
                // day - 2 * day equals -day. Example: with day = 7, trueTime is seven days before
                // now at the same clock time. Parsed file dates fall at midnight, so the file from
                // exactly seven days ago is also deleted, because its midnight is earlier than
                // trueTime.
                DateTime trueTime = currentDateTime.AddDays(day - 2 * day);

                List<string> willDeleteFileNames = new List<string>();
                DirectoryInfo root = new DirectoryInfo(Environment.CurrentDirectory);
                foreach (FileInfo f in root.GetFiles())
                {
                    // The name is lowercased both for the check and for removing the prefix, so
                    // any letter case matches. For example, Dll_trace_ followed by yyyyMMdd.txt
                    // leaves yyyyMMdd.txt, whose first eight characters are parsed.
                    if (f.Name.ToLower().Contains("dll_trace"))
                    {
                        string dataStr = f.Name.ToLower().Replace("dll_trace_", "");
                        try
                        {
                            DateTime date = new DateTime(Convert.ToInt32(dataStr.Substring(0, 4)), Convert.ToInt32(dataStr.Substring(4, 2)), Convert.ToInt32(dataStr.Substring(6, 2)));
                            if (date <= trueTime)
                            {
                                willDeleteFileNames.Add(f.Name);
                            }
                        }
                        catch (Exception er)
                        {
                            WriteException(er);
                            WriteLog(string.Format("dataStr = {0}", dataStr));
                        }
                    }
                    // ailog files follow the same rule after the ailog_ prefix. This is a separate
                    // if, so a name containing both markers is checked by both blocks.
                    if (f.Name.ToLower().Contains("ailog"))
                    {
                        string dataStr = f.Name.ToLower().Replace("ailog_", "");
                        try
                        {
                            DateTime date = new DateTime(Convert.ToInt32(dataStr.Substring(0, 4)), Convert.ToInt32(dataStr.Substring(4, 2)), Convert.ToInt32(dataStr.Substring(6, 2)));
                            if (date <= trueTime)
                            {
                                willDeleteFileNames.Add(f.Name);
                            }
                        }
                        catch (Exception er)
                        {
                            WriteException(er);
                            WriteLog(string.Format("dataStr = {0}", dataStr));
                        }
                    }
                }

                // Every file in logs is considered, whatever its name. The two prefixes are
                // removed case-sensitively, so other spellings usually fail to parse and are kept.
                // If the logs folder does not exist, GetFiles throws and the outer catch ends the
                // method before any file is deleted, including those already queued from the
                // working directory.
                DirectoryInfo root1 = new DirectoryInfo(Environment.CurrentDirectory + "\\logs");
                foreach (FileInfo f in root1.GetFiles())
                {
                    string dataStr = f.Name.Replace("SmartPhoneBoxLog_", "");
                    dataStr = dataStr.Replace("smartphoneboxdll_", "");
                    try
                    {
                        DateTime date = new DateTime(Convert.ToInt32(dataStr.Substring(0, 4)), Convert.ToInt32(dataStr.Substring(4, 2)), Convert.ToInt32(dataStr.Substring(6, 2)));
                        if (date <= trueTime)
                        {
                            // Queued names are relative paths, which File.Delete resolves against
                            // the current directory, the same folder scanned above.
                            willDeleteFileNames.Add("logs\\" + f.Name);
                        }
                    }
                    catch (Exception er)
                    {
                        WriteException(er);
                        WriteLog(string.Format("dataStr = {0}", dataStr));
                    }
                }


                foreach (var item in willDeleteFileNames)
                {
                    try
                    {
                        // A file that cannot be deleted, for example one still open, is skipped
                        // silently and the loop continues.
                        File.Delete(item);
                    }
                    catch
                    {
                    }
                }

            }
            catch (Exception eafe)
            {
                WriteException(eafe);
            }

        }

        /// <summary>
        /// Formats a count of seconds with the unit strings from GetStringByName. Days are folded
        /// into hours, and once a larger unit is nonzero, every smaller unit is shown even when it
        /// is 0. Example: "3725" gives 1, 2 and 5, each followed by its unit and a space, with a
        /// trailing space. "90000" gives 25 hours, 0 minutes and 0 seconds. Blank input, "0", and
        /// text that is not an integer or exceeds the int range all give an empty string.
        /// </summary>
        public static string SecondToHMS(string second)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(second))
                {
                    string restr = string.Empty;
                    // The TimeSpan constructor normalizes the seconds into days, hours, minutes
                    // and seconds, which the branches below read.
                    System.TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(second));
                    if (t.Hours > 0 || t.Days > 0)
                    {
                        int hours = 0;

                        hours += t.Days * 24;
                        hours += t.Hours;
                        restr += string.Format("{0}{1} ", hours, CommonExcute.GetStringByName("shi"));
                        restr += string.Format("{0}{1} ", t.Minutes, CommonExcute.GetStringByName("fen"));
                        restr += string.Format("{0}{1} ", t.Seconds, CommonExcute.GetStringByName("miao"));
                    }
                    else if (t.Minutes > 0)
                    {
                        restr += string.Format("{0}{1} ", t.Minutes, CommonExcute.GetStringByName("fen"));
                        restr += string.Format("{0}{1} ", t.Seconds, CommonExcute.GetStringByName("miao"));
                    }
                    else if (t.Seconds > 0)
                    {
                        restr += string.Format("{0}{1} ", t.Seconds, CommonExcute.GetStringByName("miao"));
                    }
                    return restr;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception eAfe)
            {
                WriteException(eAfe);
                return "";
            }
        }

        /// <summary>
        /// Masks the middle of a string with asterisks: the first length/3 characters stay, the
        /// next (length - length/3)/2 become '*', and the rest stay. Example: "12345678901" keeps
        /// 3, masks 4 and gives "123****8901". "abc" gives "a*c". Null, blank, and strings shorter
        /// than 3 characters are returned unchanged.
        /// </summary>
        public static string GetHideNumber(string number)
        {
            string resultNumber = number;
            try
            {
                if (!string.IsNullOrWhiteSpace(number) && number.Length >= 3)
                {
                    char[] nuChars = resultNumber.ToCharArray();
                    int leftNum = number.Length / 3;
                    int innerNum = (number.Length - leftNum) / 2;
                    for (int i = 0; i < resultNumber.Length; i++)//开始隐藏
                    {
                        // With leftNum = 3 and innerNum = 4, this selects indexes 3 to 6
                        // inclusive.
                        if (i > (leftNum - 1) && i <= (leftNum - 1) + innerNum)//隐藏位数
                        {
                            nuChars[i] = '*';
                        }
                    }
                    resultNumber = new string(nuChars);
                }

            }
            catch (Exception e)
            {
                WriteException(e);
            }
            return resultNumber;
        }

        /// <summary>
        /// Returns false for null and for the CB08, AS03 and AS04 device types, and true for every
        /// other type. An exception during the checks is logged and also results in true.
        /// </summary>
        public static bool IsMainDevice(DeviceInfo excuteDeviceInfo)
        {
            try
            {
                if (excuteDeviceInfo == null)
                {
                    return false;
                }
                if (excuteDeviceInfo.deviceType == DeviceType.CB08 || excuteDeviceInfo.deviceType == DeviceType.AS03 || excuteDeviceInfo.deviceType == DeviceType.AS04)
                {
                    return false;
                }
            }
            catch (Exception efe)
            {
                WriteException(efe);
            }
            return true;
        }
    }
}
