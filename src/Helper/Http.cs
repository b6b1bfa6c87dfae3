using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace Sellaro.WebAPI.Helper
{
    class Http
    {
        /// <summary>
        /// Initialised by the static initializer. If the config file or its Root/ServerIP elements
        /// are missing, the first use of Http fails with a TypeInitializationException.
        /// </summary>
        private static string urlHeader = GetUrlHeader("url");

        public static string GetUrlHeader(string dataType)
        {
            // The config is read again on every call, so this returns the file's value and not any
            // header set through SetUrlHeader.
            XDocument xd = XDocument.Load(Static.Main.Path.path_config_update);
            XElement xe = xd.Element("Root");
            string ip = xe.Element("ServerIP").Value;
            if (dataType=="ip")
            {
                return ip;
            }
            return string.Format("https://{0}:{1}/", ip, Static.Main.HttpParameter.httpsDefaultPort);
        }

        public static void SetUrlHeader(string ip)
        {
            // Changes only the in-memory header used by later requests. The config file is not
            // rewritten.
            urlHeader = string.Format("https://{0}:{1}/", ip, Static.Main.HttpParameter.httpsDefaultPort);
        }

        /// <summary>
        /// 执行带参数GET请求
        /// </summary>
        /// <param name="url">资源URI</param>
        /// <param name="value">参数</param>
        /// <returns>返回请求获得的文本</returns>
        public static string RequestGet(string url, string value)
        {
            string html = string.Empty;
            try
            {
                StringBuilder sb = new StringBuilder();
                // The query string is appended after '?' as given, so the caller must already have
                // encoded it.
                sb.AppendFormat("{0}{1}?{2}", urlHeader, url, value);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(sb.ToString());
                request.Timeout = 1000 * 18;
                // A new cookie container on each request, so no cookies carry over between calls.
                request.CookieContainer = new CookieContainer();
                request.Method = "GET";
                using (WebResponse response = request.GetResponse())
                {
                    Stream stream = null;
                    StreamReader reader = null;
                    try
                    {
                        stream = response.GetResponseStream();
                        reader = new StreamReader(stream);
                        html = reader.ReadToEnd();
                    }
                    catch
                    {

                    }
                }
                // Timeouts, HTTP error statuses and read failures all end as an empty string, so
                // callers cannot tell them apart from an empty body.
                if (html == null)
                {
                    html = string.Empty;
                }
            }
            catch
            {
                html = string.Empty;
            }
            return html;
        }
        #region 执行普通请求方

        public static string RequestPost(string url, string value)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}{1}", urlHeader, url);
            HttpWebRequest request =null;
            if (sb.ToString().StartsWith("https",StringComparison.OrdinalIgnoreCase))
            {
                // Sets the process-wide certificate callback, which affects every later HTTPS
                // request in the process. That includes RequestGet, which relies on whatever
                // callback is installed at that point.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = HttpWebRequest.Create(sb.ToString()) as HttpWebRequest;
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = (HttpWebRequest)HttpWebRequest.Create(sb.ToString());
            }
            request.ContentType = "application/x-www-form-urlencoded";
            // The length is the UTF-8 byte count. This matches what StreamWriter writes, because
            // its default encoding is UTF-8 without a byte-order mark.
            request.ContentLength = Encoding.UTF8.GetByteCount(value);
            request.Method = "POST";
            request.Timeout = 1000 * 18;
            request.AllowAutoRedirect = true;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
            request.Accept = "application/xml, application/json";
            Stream stream = null;
            StreamWriter writer = null;
            try
            {
                stream = request.GetRequestStream();
                // Closing the writer in finally flushes the body before the stream is closed, and
                // that order is needed for the full ContentLength to be sent.
                writer = new StreamWriter(stream);
                writer.Write(value);
            }
            catch
            {
                return "";
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if (stream != null)
                    stream.Close();
            }
            // Not wrapped in try, so a timeout or a non-success HTTP status surfaces here as a
            // WebException, which reaches the caller.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream stream2 = null;
            StreamReader reader = null;
            string html = "";
            try
            {
                stream2 = response.GetResponseStream();
                reader = new StreamReader(stream2);
                html = reader.ReadToEnd();
            }
            catch
            {
                return "";
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (stream2 != null)
                    stream2.Close();
                response.Close();
            }
            // Releases the request once the body has been read.
            request.Abort();
            request = null;
            if (html == null)
            {
                return "";
            }
            return html;
        }
        #endregion


        public static void RequestImage(string imageUrl,string imgName,string imgId)
        {
            // A name without a dot yields a single element, and the method then does nothing.
            string[] sArray = imgName.Split('.');

            if (sArray.Length >= 2)
            {
                HttpWebResponse response = null;
                Stream stream = null;
                try
                {
                    string imgType = sArray[sArray.Length - 1];
                    //创建Http请求   
                    HttpWebRequest requestHttp = (HttpWebRequest)HttpWebRequest.Create(imageUrl);
                    requestHttp.ServicePoint.Expect100Continue = false;
                    requestHttp.Method = "GET";
                    requestHttp.KeepAlive = true;
                    // The last dot-separated part is used as the subtype. For example, "logo.png"
                    // gives "image/png".
                    requestHttp.ContentType = string.Format("image/{0}", imgType);
                    //获取请求响应   
                    response = (HttpWebResponse)requestHttp.GetResponse();
                    //获取请求响应流   
                    stream = response.GetResponseStream();

                    // Files are stored as "<app_root>/image/<imgId>_<imgName>", so the same name
                    // with different ids does not collide.
                    string fullPath = Path.Combine(Path.Combine(Static.Main.Path.app_root, "image"), string.Format("{0}_{1}", imgId, imgName));
                    //判断是否有重复文件
                    if (File.Exists(fullPath))
                    {
                        // If the existing file cannot be opened exclusively, the download is
                        // abandoned and the old file is kept. The finally block still closes the
                        // response.
                        if (IsFileInUse(fullPath))
                        {
                            return;
                        }
                        File.Delete(fullPath);
                    }
                    //保存成本地文件   
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                        image.Save(fullPath);
                }
                catch { }
                finally
                {
                    if (stream != null)
                        stream.Close();
                    if (response != null)
                        response.Close();
                }
            }

        }

        /// <summary>
        /// Starts from true, so any failure to open the file, whether from a lock, a permission
        /// error or a missing file, is reported as in use.
        /// </summary>
        private static bool IsFileInUse(string fileName)
        {
            bool inUse = true;

            FileStream fs = null;
            try
            {

                // FileShare.None makes the open fail whenever another handle is open on the file.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                FileShare.None);

                inUse = false;
            }
            catch
            {

            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return inUse;
        }

        /// <summary>
        /// 获取图片URL
        /// </summary>
        /// <returns></returns>
        private static bool GetImageUrl(ref string pmessagePath)
        {
            bool isSucess = true;
            try
            {
                // On any failure, pmessagePath keeps the value it came in with and false is
                // returned. A missing Pmessage or Path element throws inside the try and is caught
                // the same way.
                if (File.Exists(Static.Main.Path.path_config_update))
                {
                    XDocument xd = XDocument.Load(Static.Main.Path.path_config_update);
                    XElement xe = xd.Element("Root");
                    XElement xePmessage = xe.Element("Pmessage");
                    pmessagePath = xePmessage.Element("Path").Value;
                }
                else
                {
                    isSucess = false;
                }
            }
            catch
            {
                isSucess = false;
            }
            return isSucess;
        }
        /// <summary>
        /// 校验SSL证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Returns true only when the platform's own validation reported no errors.
            return errors == SslPolicyErrors.None; //仅接受系统验证通过的证书
        }
    }
}
