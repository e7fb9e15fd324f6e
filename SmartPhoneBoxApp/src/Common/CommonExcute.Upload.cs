using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using WpfUIKit.Controls;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Management;
using SmartPhoneBoxApp.Common.MySqlModel;
using System.Windows.Media.Animation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace SmartPhoneBoxApp.Common
{
    public partial class CommonExcute
    {
        #region 上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        public static Boolean UploadFormDefault(string url, List<String> dataKeyList, List<String> dataValueList, List<String> headersKeyList, List<String> headersValueList, ref String serverStr)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            HttpWebResponse response = null;
            try
            {
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    // ServicePointManager settings are process-wide, so this protocol set and the
                    // certificate check stay in effect for every later request in the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    // The request is created again after the global settings are applied. Headers
                    // and all settings below go onto this second object.
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;      //设置HTTP Version 为 1.0
                }
                // 头文件
                if (headersKeyList.Count > 0)
                {
                    for (int i = 0; i < headersKeyList.Count; i++)
                    {
                        // headersValueList must have at least as many items as headersKeyList;
                        // extra values are ignored.
                        request.Headers.Add(headersKeyList[i], headersValueList[i]);
                    }
                }

                // Request Model = > POST
                CookieContainer cookie = new CookieContainer();
                request.CookieContainer = cookie;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                String strTimes = DateTime.Now.Ticks.ToString("X");

                Stream myRequestStream;
                request.ContentType = "application/x-www-form-urlencoded";
                myRequestStream = request.GetRequestStream();

                string Parameters = string.Empty;
                List<string> pvalueList = new List<string>();
                if (dataKeyList.Count > 0)
                {
                    for (int i = 0; i < dataKeyList.Count; i++)
                    {
                        // Keys and values are URL-encoded with spaces as '+': keys ["a","b"] and
                        // values ["1","x y"] give "a=1&b=x+y". Empty lists send an empty body.
                        pvalueList.Add(string.Format("{0}={1}", WebUtility.UrlEncode(dataKeyList[i]), WebUtility.UrlEncode(dataValueList[i])));
                    }
                }
                Parameters = string.Join("&", pvalueList);
                byte[] data = Encoding.UTF8.GetBytes(Parameters);
                myRequestStream.Write(data, 0, data.Length);
                myRequestStream.Close();

                string content = string.Empty;
                // Any response without an error status returns true, whatever its content.
                StreamReader reader = new StreamReader((request.GetResponse() as HttpWebResponse).GetResponseStream(), Encoding.UTF8);
                content = reader.ReadToEnd();
                WriteLog(string.Format("上传文件接收服务器返回：{0}", content));
                serverStr = content;
                return true;
            }
            catch (WebException we)
            {
                // For an HTTP error status the server's body is returned in serverStr. Without a
                // response, such as on a connection failure, the exception text is returned
                // instead.
                response = (HttpWebResponse)we.Response;
                if (response != null)
                {
                    Stream stream = response.GetResponseStream();

                    string responseString = string.Empty;
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        responseString = sr.ReadToEnd();
                    }
                    serverStr = responseString;
                }
                else
                {
                    serverStr = we.ToString();
                }
                WriteLog(string.Format("上传文件接收服务器返回：{0}", serverStr));
                return false;
            }
            catch (Exception ex)
            {
                // Other exceptions leave serverStr as the caller passed it.
                WriteLog(ex.Message);
                return false;
            }
        }
        #endregion


        #region 加密解密
        /// <summary>
        /// 获取数字串
        /// </summary>
        /// <param name="numberStr"></param>
        /// <returns></returns>
        public static string GetNumberByString(string numberStr)
        {
            string number = string.Empty;
            try
            {
                // Keeps ASCII digits only: "+86 (010) 1234" gives "860101234". Null or blank input
                // gives an empty string.
                if (!string.IsNullOrWhiteSpace(numberStr))
                {
                    List<char> phoneList = new List<char>();
                    foreach (char item in numberStr.ToCharArray())
                    {
                        if ((item >= '0' && item <= '9'))
                        {
                            phoneList.Add(item);
                        }
                    }
                    number = string.Join("", phoneList);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return number;
        }

        /// <summary>
        /// 获取拨号电话
        /// </summary>
        private static string GetPhoneByString(string phoneStr)
        {
            string phone = string.Empty;
            try
            {

                List<char> phoneList = new List<char>();
                // '*' and '#' are kept as dial keys. A null phoneStr throws here, is logged, and
                // gives an empty string.
                foreach (char item in phoneStr.ToCharArray())
                {
                    if ((item >= '0' && item <= '9') || item == '*' || item == '#')
                    {
                        phoneList.Add(item);
                    }
                }
                phone = string.Join("", phoneList);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return phone;
        }
        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="diyStr"></param>
        /// <returns></returns>
        public static string StringEncrypt(string str, string diyStr, bool isascii = false)
        {
            string encryptionStr = string.Empty;
            // Base64 of str + "@" + diyStr, which StringDecrypt reads back given the same diyStr
            // and isascii. In ASCII mode non-ASCII characters become '?' and do not round-trip.
            if (isascii)
                encryptionStr = Convert.ToBase64String(Encoding.ASCII.GetBytes(str + "@" + diyStr));
            else
                encryptionStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(str + "@" + diyStr));
            return encryptionStr;
        }
        /// <summary>
        /// Gives the same output as StringEncrypt when str and diyStr are both non-blank. A blank
        /// str gives an empty string.
        /// </summary>
        public static string LogStringEncrypt(string str, string diyStr, bool isascii = false)
        {
            string encryptionStr = string.Empty;
            if (!string.IsNullOrWhiteSpace(str))
            {
                if (!string.IsNullOrWhiteSpace(diyStr))
                {
                    if (isascii)
                        encryptionStr = Convert.ToBase64String(Encoding.ASCII.GetBytes(str + "@" + diyStr));
                    else
                        encryptionStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(str + "@" + diyStr));
                }
                else
                {
                    // With a blank diyStr no "@" suffix is added and the Base64 text is reversed
                    // character by character, so StringDecrypt cannot read this output back as it
                    // stands.
                    string revStr = string.Empty;
                    if (isascii)
                        encryptionStr = Convert.ToBase64String(Encoding.ASCII.GetBytes(str));
                    else
                        encryptionStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
                    for (int i = encryptionStr.Length - 1; i >= 0; i--)
                    {
                        revStr += encryptionStr.ToCharArray()[i];
                    }
                    encryptionStr = revStr;
                }
            }
            return encryptionStr;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="diyStr"></param>
        /// <returns></returns>
        public static string StringDecrypt(string str, string diyStr, bool isascii = false)
        {
            string encryptionStr = string.Empty;

            string revencryption = string.Empty;
            if (!string.IsNullOrWhiteSpace(str))
            {
                // A null diyStr is treated as empty.
                if (diyStr == null)
                    diyStr = string.Empty;

                // Input that is not valid Base64 throws FormatException here, and nothing in this
                // method catches it.
                if (isascii)
                    revencryption = Encoding.ASCII.GetString(Convert.FromBase64String(str));
                else
                    revencryption = Encoding.UTF8.GetString(Convert.FromBase64String(str));

                // Only the text after the last '@' is compared with diyStr, so a diyStr containing
                // '@' never matches, while str itself may contain '@'. On a match the trailing
                // diyStr and its '@' are cut off: "abc@k" with diyStr "k" gives "abc". On no match
                // the input is returned still encoded.
                if (revencryption.Substring(revencryption.LastIndexOf('@') + 1, revencryption.Length - (revencryption.LastIndexOf('@') + 1)) == diyStr)
                {
                    encryptionStr = revencryption.Substring(0, revencryption.Length - (diyStr.Length + 1));
                }
                else
                    encryptionStr = str;
            }
            return encryptionStr;
        }
        #endregion

        #region 根据识别短信指纹获取分类
        /// <summary>
        /// 根据识别短信指纹获取分类
        /// </summary>
        /// <param name="callSignList"></param>
        /// <returns></returns>
        public static string GetCategoryBySign(List<string> callSignList)
        {
            try
            {
                string selectSql = string.Empty;
                DataTable dt = new DataTable();

                List<RecognSignModel> signList;
                List<RecognSignDetailModel> signDetailList;

                // The global lists are used unless the Hsb option is on with a name set. In that
                // case both tables are read from the Hsb SQLite database on every call.
                if (Global.AISetStateInfo.HsbEnable == false || string.IsNullOrWhiteSpace(Global.AISetStateInfo.HsbName))
                {
                    signList = Global.RecognSignList;
                    signDetailList = Global.RecognSignDetailList;
                }
                else
                {
                    signList = new List<RecognSignModel>();
                    selectSql = "select * from recognsign";
                    dt = Global.HsbSQLite.GetDataTableBySql(selectSql);
                    if (dt != null)
                    {
                        foreach (DataRow dataRow in dt.Rows)
                        {
                            RecognSignModel itemSign = new RecognSignModel();
                            itemSign.id = Convert.ToInt32(dataRow["id"]);
                            itemSign.name = dataRow["name"].ToString();
                            signList.Add(itemSign);
                        }
                    }

                    signDetailList = new List<RecognSignDetailModel>();
                    selectSql = "select * from recognsigndetails";
                    dt = Global.HsbSQLite.GetDataTableBySql(selectSql);
                    if (dt != null)
                    {
                        foreach (DataRow dataRow in dt.Rows)
                        {
                            RecognSignDetailModel itemSignDetail = new RecognSignDetailModel();
                            itemSignDetail.id = Convert.ToInt32(dataRow["id"]);
                            itemSignDetail.signid = Convert.ToInt32(dataRow["signid"]);
                            itemSignDetail.name = dataRow["name"].ToString();
                            itemSignDetail.min = dataRow["min"].ToString();
                            itemSignDetail.max = dataRow["max"].ToString();
                            signDetailList.Add(itemSignDetail);
                        }
                    }
                }


                // Signs are tried in list order and the first whose detail rules all hold wins. A
                // sign with no detail rows matches any input, so it shadows every sign after it.
                foreach (var signItem in signList)
                {
                    List<RecognSignDetailModel> signDetails = signDetailList.Where(t => t.signid == signItem.id).ToList();
                    bool isMatch = true;
                    foreach (var signDetailItem in signDetails)
                    {
                        // count is how many entries of callSignList equal this detail's name. A
                        // blank min or max means no bound on that side; min "2" with max "3"
                        // accepts a name seen 2 or 3 times. A non-numeric bound throws and the
                        // method returns "".
                        int count = callSignList.Count(t => t == signDetailItem.name);
                        if (!string.IsNullOrWhiteSpace(signDetailItem.min) && count < Convert.ToInt32(signDetailItem.min))
                        {
                            isMatch = false;
                            break;
                        }
                        if (!string.IsNullOrWhiteSpace(signDetailItem.max) && count > Convert.ToInt32(signDetailItem.max))
                        {
                            isMatch = false;
                            break;
                        }
                    }
                    if (isMatch)
                    {
                        return signItem.name;
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return "";
            }

        }
        #endregion

        #region 获取系统日志
        /// <summary>
        /// 获取系统日志
        /// </summary>
        /// <returns></returns>
        public static List<string> GetWindowsLog()
        {
            List<string> logList = new List<string>();
            try
            {
                EventLog applog = new EventLog { Log = "Application" };
                EventLogEntryCollection logEntries = applog.Entries;
                // Entries are walked from the newest end, and the loop stops at the first one
                // three days old or older, which relies on the log being kept in time order. Only
                // Error entries are collected.
                for (int i = logEntries.Count; i > 0; i--)
                {
                    EventLogEntry entryItem = logEntries[i - 1];
                    if (entryItem.TimeGenerated <= DateTime.Now.AddDays(-3))
                    {
                        break;
                    }
                    if (entryItem.EntryType == EventLogEntryType.Error)
                    {
                        string entryStr = string.Empty;
                        entryStr += "类型： " + entryItem.EntryType.ToString() + "\r\n";
                        entryStr += "时间： " + entryItem.TimeGenerated.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
                        entryStr += "来源： " + entryItem.Source.ToString() + "\r\n";
                        entryStr += "信息： " + entryItem.Message;

                        logList.Add(entryStr);

                    }
                }
                return logList;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return logList;
            }
        }
        #endregion

        #region 是否包含汉字
        /// <summary>
        /// 是否包含汉字
        /// </summary>
        public static bool IsChinese(string str)
        {

            if (!string.IsNullOrWhiteSpace(str))
            {
                foreach (char item in str.ToCharArray())
                {
                    // Only characters from U+4E00 to U+9FBB count; extension-block characters and
                    // full-width punctuation do not. Null or blank input gives false.
                    if (0x4e00 <= item && item <= 0x9fbb)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 是否有效证书
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a certificate only when there are no SSL policy errors. Once the upload
            // methods install it, it applies process-wide.
            return errors == SslPolicyErrors.None;
        }



        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="file">文件名</param>
        /// <param name="fileParaName">文件参数名</param>
        /// <param name="keyList">key</param>
        /// <param name="valueList">value</param>
        /// <param name="serverStr">服务器回传值</param>
        /// <param name="ischeck">是否检查</param>
        /// <returns></returns>
        public static Boolean UploadFileToDhb(string url, string file, string fileParaName, List<String> keyList, List<String> valueList, ref String serverStr, bool ischeck = true)
        {

            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;      //设置HTTP Version 为 1.0
                }

                // Request Model = > POST
                CookieContainer cookie = new CookieContainer();
                request.CookieContainer = cookie;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                String strTimes = DateTime.Now.Ticks.ToString("X");
                // The boundary is the current tick count in hex, so it differs between calls.
                request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + strTimes;

                //请求头部信息  
                byte[] bodyBefor = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "\r\n");
                // Every delimiter starts with CRLF, which also ends the previous part's content,
                // and the final one adds "--" to close the body. The layout is: opening delimiter,
                // file part headers, raw file bytes, one part per key/value, closing delimiter.
                byte[] bodyEnd = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "--\r\n");//数据结束标志 

                // The file name is the text after the last backslash, or after the last slash if
                // there is none: "C:\logs\a.txt" gives "a.txt", "up/b.zip" gives "b.zip", and
                // "plain.bin" stays as is.
                int FindNum = file.LastIndexOf("\\");
                if (FindNum == -1)
                {
                    FindNum = file.LastIndexOf("/");
                }
                string fileName = file.Substring(FindNum + 1);

                if (string.IsNullOrWhiteSpace(fileParaName))
                    fileParaName = "file";

                StringBuilder sbTitle = new StringBuilder();
                sbTitle.AppendFormat("Content-Disposition:form-data;name=\"{1}\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName, fileParaName);

                byte[] fileTitle = Encoding.UTF8.GetBytes(sbTitle.ToString());

                FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                // The whole file is loaded into memory before the request body is written.
                byte[] fileBody = new byte[fs.Length];
                fs.Read(fileBody, 0, fileBody.Length);
                fs.Close();

                string parameterbody = "\r\n--" + strTimes + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

                Stream PostStream;
                PostStream = request.GetRequestStream();
                PostStream.Write(bodyBefor, 0, bodyBefor.Length);
                PostStream.Write(fileTitle, 0, fileTitle.Length);
                PostStream.Write(fileBody, 0, fileBody.Length);
                if (keyList.Count > 0)
                {
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        byte[] parambytes = Encoding.UTF8.GetBytes(string.Format(parameterbody, keyList[i], valueList[i]));
                        PostStream.Write(parambytes, 0, parambytes.Length);
                    }
                }

                PostStream.Write(bodyEnd, 0, bodyEnd.Length);
                PostStream.Close();

                string content = string.Empty;
                StreamReader reader = new StreamReader((request.GetResponse() as HttpWebResponse).GetResponseStream(), Encoding.UTF8);
                content = reader.ReadToEnd();
                WriteLog(string.Format("上传文件接收服务器返回：{0}", content));
                serverStr = content;
                // With ischeck the call succeeds only when the body is exactly "true" in any
                // letter case; surrounding whitespace or a newline makes it false. Without ischeck
                // any response counts as success.
                if (ischeck)
                {
                    if (content.ToLower() == "true")
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                return false;
            }
        }

        #region 上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="file">文件名</param>
        /// <param name="fileParaName">文件参数名</param>
        /// <param name="keyList">key</param>
        /// <param name="valueList">value</param>
        /// <param name="serverStr">服务器回传值</param>
        /// <param name="ischeck">是否检查</param>
        /// <returns></returns>
        public static Boolean UploadFile(string url, string file, string fileParaName, List<String> keyList, List<String> valueList, ref String serverStr, bool ischeck = true)
        {

            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;      //设置HTTP Version 为 1.0
                }
                //上传文件添加MD5码
                keyList.Add("md5");
                // The caller's keyList and valueList are changed in place. Each call appends
                // another "md5" pair, so reusing the same lists across calls sends that key more
                // than once. The hash goes out both as a header and as a form field.
                valueList.Add(GetMD5HashByFile(file));

                // 头文件
                if (keyList.Count > 0)
                {
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        // A pair with a Chinese character in its key or value is left out of the
                        // headers only. It is still written as a form field further down.
                        if (!(IsChinese(keyList[i]) || IsChinese(valueList[i])))
                        {
                            request.Headers.Add(keyList[i], valueList[i]);
                        }
                    }
                }

                // Request Model = > POST
                CookieContainer cookie = new CookieContainer();
                request.CookieContainer = cookie;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                String strTimes = DateTime.Now.Ticks.ToString("X");
                request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + strTimes;

                //请求头部信息  
                byte[] bodyBefor = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "\r\n");
                byte[] bodyEnd = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "--\r\n");//数据结束标志 

                int FindNum = file.LastIndexOf("\\");
                if (FindNum == -1)
                {
                    FindNum = file.LastIndexOf("/");
                }
                string fileName = file.Substring(FindNum + 1);

                if (string.IsNullOrWhiteSpace(fileParaName))
                    fileParaName = "file";

                StringBuilder sbTitle = new StringBuilder();
                sbTitle.AppendFormat("Content-Disposition:form-data;name=\"{1}\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName, fileParaName);

                byte[] fileTitle = Encoding.UTF8.GetBytes(sbTitle.ToString());

                FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                byte[] fileBody = new byte[fs.Length];
                fs.Read(fileBody, 0, fileBody.Length);
                fs.Close();

                string parameterbody = "\r\n--" + strTimes + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                
                Stream PostStream;
                PostStream = request.GetRequestStream();
                PostStream.Write(bodyBefor, 0, bodyBefor.Length);
                PostStream.Write(fileTitle, 0, fileTitle.Length);
                PostStream.Write(fileBody, 0, fileBody.Length);
                if (keyList.Count > 0)
                {
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        byte[] parambytes = Encoding.UTF8.GetBytes(string.Format(parameterbody, keyList[i], valueList[i]));
                        PostStream.Write(parambytes, 0, parambytes.Length);
                    }
                }

                PostStream.Write(bodyEnd, 0, bodyEnd.Length);
                PostStream.Close();

                string content = string.Empty;
                StreamReader reader = new StreamReader((request.GetResponse() as HttpWebResponse).GetResponseStream(), Encoding.UTF8);
                content = reader.ReadToEnd();
                WriteLog(string.Format("上传文件接收服务器返回：{0}", content));
                serverStr = content;
                if (ischeck)
                {
                    if (content.ToLower() == "true")
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                // Unlike UploadFileToDhb, a failure here also puts the exception message into
                // serverStr.
                serverStr = ex.Message;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 向服务器发送文件
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="file">文件地址</param>
        /// <param name="keyList">key列表</param>
        /// <param name="valueList">value列表</param>
        /// <returns></returns>
        public static string PostUploadFile(string url, string file, string fileParaName, List<String> keyList, List<String> valueList)
        {
            String result = string.Empty;
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase) && url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;      //设置HTTP Version 为 1.0
                }
                // Request Model = > POST
                CookieContainer cookie = new CookieContainer();
                request.CookieContainer = cookie;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                String strTimes = DateTime.Now.Ticks.ToString("X");
                request.ContentType = "multipart/form-data;charset=utf-8;boundary=" + strTimes;

                //请求头部信息  
                byte[] bodyBefor = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "\r\n");
                byte[] bodyEnd = Encoding.UTF8.GetBytes("\r\n--" + strTimes + "--\r\n");//数据结束标志 

                int FindNum = file.LastIndexOf("\\");
                if (FindNum == -1)
                {
                    FindNum = file.LastIndexOf("/");
                }
                string fileName = file.Substring(FindNum + 1);

                StringBuilder sbTitle = new StringBuilder();
                // fileParaName is used as given here, with no "file" default.
                sbTitle.AppendFormat("Content-Disposition:form-data;name=\"{1}\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName, fileParaName);

                byte[] fileTitle = Encoding.UTF8.GetBytes(sbTitle.ToString());

                FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                byte[] fileBody = new byte[fs.Length];
                fs.Read(fileBody, 0, fileBody.Length);
                fs.Close();

                string parameterbody = "\r\n--" + strTimes + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                
                Stream PostStream;
                PostStream = request.GetRequestStream();
                PostStream.Write(bodyBefor, 0, bodyBefor.Length);
                PostStream.Write(fileTitle, 0, fileTitle.Length);
                PostStream.Write(fileBody, 0, fileBody.Length);
                if (keyList.Count > 0)
                {
                    for (int i = 0; i < keyList.Count; i++)
                    {
                        byte[] parambytes = Encoding.UTF8.GetBytes(string.Format(parameterbody, keyList[i], valueList[i]));
                        PostStream.Write(parambytes, 0, parambytes.Length);
                    }
                }

                PostStream.Write(bodyEnd, 0, bodyEnd.Length);
                PostStream.Close();

                result = new StreamReader((request.GetResponse() as HttpWebResponse).GetResponseStream(), Encoding.UTF8).ReadToEnd();
                WriteLog(string.Format("Post File url=[{0}] file=[{1}] result=[{2}]", url, fileName, result));

                // Both failures and a body of "false" in any case come back as "-1", and any other
                // body is returned unchanged. A server that itself answers "-1" therefore looks
                // like a failure.
                if (result.ToLower() == "false")
                {
                    result = "-1";
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                result = "-1";
            }
            return result;
        }

        #region 检查平台是否有回复
        public static void CheckReplay()
        {
            // Runs on a background task. Each pass takes CheckReplayLock, shows at most one reply
            // for this PC and loops for the next. The loop ends once no reply for this PC remains.
            Task.Factory.StartNew(() =>
            {
                int exCount = 0;
                while (true)
                {
                    lock (CheckReplayLock)
                    {
                        try
                        {
                            List<ErrorReportReply> replyList = App.entityCommon.GetList<ErrorReportReply>();
                            if (replyList != null)
                            {
                                ErrorReportReply model = replyList.FirstOrDefault(t => t.PCCode == Global.PCCode);
                                if (model != null)
                                {
                                    // The reply is deleted before it is shown, so a failure while
                                    // displaying it does not show it again.
                                    App.entityCommon.Delete(model);
                                    App.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(model.Content, GetStringByName("wentifanhuihuifu"));//问题反馈回复
                                    });
                                    continue;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // A null list is retried every 10 seconds with no limit, and the
                                // lock is held during the wait.
                                Thread.Sleep(10000);
                            }
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // exCount is never reset. After three logged failures over the task's
                            // life, the next exception ends the loop without being logged.
                            if (exCount >= 3)
                            {
                                break;
                            }
                            else
                            {
                                WriteException(ex);
                                exCount++;
                                Thread.Sleep(10000);
                                continue;
                            }
                        }
                    }
                }
            });
        }
        #endregion


        /// <summary>    
        /// 获取CPU编号  
        /// </summary>    
        public static String GetCpuCode()
        {
            try
            {
                String strCpuID = null;
                ManagementClass mc = new ManagementClass("win32_Processor");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Only the first processor instance is read. With no instances the result is
                    // null, and any failure, such as a missing ProcessorId, gives "".
                    strCpuID = mo.Properties["Processorid"].Value.ToString();
                    break;
                }
                return strCpuID;
            }
            catch
            {
                return "";
            }


        }

        /// <summary>    
        /// 获取硬盘编号 
        /// </summary>    
        public static String GetDiskCode()
        {
            try
            {
                ManagementClass cimobject1 = new ManagementClass("Win32_NetworkAdapterConfiguration");
                // Reads the volume serial of drive C: only, giving "" when it has none or the
                // query fails.
                ManagementObject mo = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                mo.Get();
                return mo.GetPropertyValue("VolumeSerialNumber") == null ? "" : mo.GetPropertyValue("VolumeSerialNumber").ToString();

            }
            catch
            {
                return "";
            }


        }


        #region 获取短信发送的手机号
        /// <summary>
        /// 获取短信发送的手机号
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static string GetSendSMSPhone(string phone)
        {
            // phone must not be null, because this Replace runs before the try. "+86" is dropped
            // and "+63" becomes "0", e.g. "+639171234567" gives "09171234567". The prefix swap
            // below works on the original phone, not on this result, and replaces sendPhone
            // entirely when it applies.
            string sendPhone = phone.Replace("+86", "").Replace("+63", "0");
            try
            {
                if (!string.IsNullOrWhiteSpace(phone))
                {
                    string SMSCodeTo = "";
                    string SMSCodeFrom = "";
                    // SendSMSType "0" and "1" swap the direction of the prefix rewrite. Any other
                    // value leaves both codes empty and skips it.
                    if (Global.ConfigInfo.SendSMSType == "0")
                    {
                        SMSCodeTo = Global.ConfigInfo.SMSCodeReplaceTo;
                        SMSCodeFrom = Global.ConfigInfo.SMSCodeReplaceFrom;
                    }
                    else if (Global.ConfigInfo.SendSMSType == "1")
                    {
                        SMSCodeTo = Global.ConfigInfo.SMSCodeReplaceFrom;
                        SMSCodeFrom = Global.ConfigInfo.SMSCodeReplaceTo;
                    }
                    if (!string.IsNullOrWhiteSpace(SMSCodeTo) && !string.IsNullOrWhiteSpace(SMSCodeFrom))
                    {
                        // phone must be at least as long as SMSCodeTo. A shorter one makes
                        // Substring throw, which is caught and returns an empty string.
                        string smsfrom = phone.Substring(0, SMSCodeTo.Length);
                        string smsto = phone.Substring(SMSCodeTo.Length, phone.Length - SMSCodeTo.Length);
                        if (smsfrom == SMSCodeTo)
                        {
                            sendPhone = SMSCodeFrom + smsto;
                        }
                    }
                }
                return sendPhone;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return "";
            }

        }
        #endregion


        #region 插入短信失败计数
        /// <summary>
        /// 插入短信失败计数
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public static bool InsertSMSErrorCount(string deviceName)
        {
            try
            {
                if (Global.AutoCallList != null)
                {
                    AutoCallState autoCallModel = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == deviceName);
                    if (autoCallModel != null)
                    {
                        // Single quotes are doubled so the values stay inside their SQL string
                        // literals. A null CCID or IMEI is written as an empty string.
                        string ccid = string.Format("{0}", autoCallModel.CCID).Replace("'", "''");
                        string imei = string.Format("{0}", autoCallModel.IMEI).Replace("'", "''");
                        // Only the date is stored, so each failure adds a separate row tagged with
                        // its day.
                        string sqluds = string.Format("insert into smserrorcount(datetime,ccid,imei) values('{0}','{1}','{2}')", DateTime.Now.ToString("yyyy-MM-dd"), ccid, imei);
                        SQLiteCommon.ExecuteSql(sqluds);
                        return true;
                    }
                }
                // Returns false when the call list is missing or no entry has this device name.
                return false;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return false;
            }
        }
        #endregion

        #region 获取Vid,Pid
        public static List<string> GetPidVidList()
        {
            try
            {
                // Only one caller runs the device query at a time.
                lock (GetPidVidLock)
                {
                    List<string> pidvidList = new List<string>();
                    // In WQL LIKE, "[_]" is a literal underscore and each bare "_" matches one
                    // character, so this selects IDs containing VID_xxxx&PID_xxxx.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%VID[_]____&PID[_]____%'");
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        Match m = Regex.Match(queryObj["PNPDeviceID"] as string, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");
                        // An ID the regex does not match adds an empty string, and the regex
                        // accepts upper-case hex only. Duplicate devices give duplicate entries.
                        pidvidList.Add(m.ToString());
                    }
                    return pidvidList;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return new List<string>();
            }
        }
        #endregion
    }
}
