/*
 * Keeps the logged-in client's credentials and tokens in static fields that every API class
 * shares, and wraps the HTTP and JSON helpers into two request shapes. RequestPost returns a
 * parsed dictionary whose "q_result" entry reports the outcome, and RequestPostList deserializes
 * the body into a type the caller supplies. After login, RegClientUser fills the fields. Param
 * then puts the stored access token in front of each query string, and refreshToken either swaps
 * in new tokens or clears all state through OutLogin. Both request methods can broadcast lock and
 * unlock messages around the call so the main window is blocked while it runs.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Sellaro.WebAPI
{
    public class ApiHelper
    {
        /// <summary>
        /// Process-wide session state. These fields are empty until RegClientUser runs and are
        /// emptied again by OutLogin or by a failed refreshToken.
        /// </summary>
        private static string CLIENT_ID = string.Empty;
        private static string CLIENT_SECRET = string.Empty;
        private static string VALID_TOKEN = string.Empty;
        private static string REFRESH_TOKEN = string.Empty;
        private static string API_VERSION = string.Empty;

        /// <summary>
        /// 参数预处理，自动注入格式：access_token=xxx
        /// </summary>
        /// <param name="srcParam">源参数格式：k1=v1&k2=v2...</param>
        /// <returns>预处理参数</returns>
        public static string Param(string srcParam)
        {
            // The token is always placed first. For example, with token "abc", Param("page=2")
            // gives "access_token=abc&page=2", and Param("") gives "access_token=abc&" with a
            // trailing ampersand. Values are not URL-encoded here.
            return string.Format("access_token={0}&{1}", VALID_TOKEN, srcParam);
        }
        /// <summary>
        /// 用户登录后注入认证信息
        /// </summary>
        /// <param name="clientID">客户端ID</param>
        /// <param name="clientSecret">客户端密钥</param>
        /// <param name="accessToken">访问令牌</param>
        /// <param name="refreshToken">刷新令牌</param>
        public static void RegClientUser(string apiVersion, string clientID, string clientSecret, string accessToken, string refreshToken)
        {
            // The API version comes first in the parameter list even though it is stored last.
            // Callers must pass arguments in this order.
            ApiHelper.CLIENT_ID = clientID;
            ApiHelper.CLIENT_SECRET = clientSecret;
            ApiHelper.VALID_TOKEN = accessToken;
            ApiHelper.REFRESH_TOKEN = refreshToken;
            ApiHelper.API_VERSION = apiVersion;
        }

        /// <summary>
        ///验证当前用户是否登录
        /// </summary>
        /// <returns>登录状态</returns>
        private static bool isRegClientUser()
        {
            // Counts as logged in only when all four credential fields are non-empty. The API
            // version is not checked.
            if (string.IsNullOrEmpty(ApiHelper.CLIENT_ID) || string.IsNullOrEmpty(ApiHelper.CLIENT_SECRET) || string.IsNullOrEmpty(ApiHelper.VALID_TOKEN) || string.IsNullOrEmpty(ApiHelper.REFRESH_TOKEN))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 清除当前用户登录信息
        /// </summary>
        public static void OutLogin()
        {
            // Resets every field, including the API version, so Param afterwards sends an empty
            // token.
            ApiHelper.CLIENT_ID = string.Empty;
            ApiHelper.CLIENT_SECRET = string.Empty;
            ApiHelper.VALID_TOKEN = string.Empty;
            ApiHelper.REFRESH_TOKEN = string.Empty;
            ApiHelper.API_VERSION = string.Empty;
        }
        /// <summary>
        /// 获取服务器Api版本信息
        /// </summary>
        /// <returns></returns>
        public static string GetApiVersion()
        {
            return ApiHelper.API_VERSION;
        }
        /// <summary>
        /// 获取令牌
        /// </summary>
        /// <returns></returns>
        public static string GetToken()
        {
            return ApiHelper.VALID_TOKEN;
        }
        /// <summary>
        /// 获取当前用户的client详情
        /// </summary>
        /// <returns></returns>
        public static string[] GetRegDetail()
        {
            // Returns a new array in the fixed order client id, client secret, access token,
            // refresh token. The API version is left out.
            return new string[] { ApiHelper.CLIENT_ID, ApiHelper.CLIENT_SECRET, ApiHelper.VALID_TOKEN, ApiHelper.REFRESH_TOKEN };
        }

        /// <summary>
        /// 刷新用户token方法
        /// </summary>
        /// <returns>成功：true；失败：false（clean all）</returns>
        public static bool refreshToken()
        {
            try
            {
                string clientDetail = Base64_En(Sellaro.WebAPI.Helper.SystemInfo.ClientInfo());
                // Goes through RequestPost, so a transport failure comes back as q_result "-1"
                // rather than as an exception.
                Dictionary<string, object> dic = Sellaro.WebAPI.ApiHelper.RequestPost("a/users/refreshtoken", string.Format("client_id={0}&client_secret={1}&refresh_token={2}", ApiHelper.CLIENT_ID, ApiHelper.CLIENT_SECRET, ApiHelper.REFRESH_TOKEN), true);
                string code = dic["q_result"].ToString();
                // Only "1" counts as success. "-1", the "-2" produced for error code 3002, a
                // missing key or any exception all fall through to OutLogin, which logs the user
                // out.
                if (code == "1")
                {
                    ApiHelper.VALID_TOKEN = dic["access_token"].ToString();
                    ApiHelper.REFRESH_TOKEN = dic["refresh_token"].ToString();
                    ApiHelper.API_VERSION = dic["api_version"].ToString();
                    return true;
                }
            }
            catch { }
            ApiHelper.OutLogin();
            return false;
        }

        public static Dictionary<string, object> RequestPost(string uri, string parm, bool needLock = true)
        {
            // Starts non-null so the catch block can always write a result code into it.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            try
            {
                // The MvvmLight messenger delivers "lockWindows" to recipients registered with the
                // "MainWindowsMes" token. The matching unlock is sent in finally, so the window is
                // released even when the request throws.
                if (needLock) GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("lockWindows", "MainWindowsMes");
                dic = Sellaro.WebAPI.Helper.Json.ToDictionary(Sellaro.WebAPI.Helper.Http.RequestPost(uri, parm));
                // Reading e_code only happens when q_result is not "1". A non-success reply with
                // no e_code, or a body that parsed to an empty dictionary, throws
                // KeyNotFoundException and ends up as "-1" in the catch block. For example,
                // {"q_result":"0","e_code":"3002"} becomes q_result "-2".
                if (dic["q_result"].ToString() != "1" && dic["e_code"].ToString() == "3002")
                {
                    dic["q_result"] = "-2";
                }
            }
            catch
            {
                if (dic == null) dic = new Dictionary<string, object>();
                dic["q_result"] = "-1";
            }
            finally
            {
                if (needLock) GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("UnlockWindows", "MainWindowsMes");
            }
            return dic;
        }

        public static void RequestImage(string imageUrl,string imgName,string imgId)
        {
            Sellaro.WebAPI.Helper.Http.RequestImage(imageUrl, imgName, imgId);
        }

        public static Object RequestPostList(string uri, string parm, Type reType, bool needLock = true)
        {
            // If the HTTP call throws, strJson stays empty and is still passed to ToListObject.
            // Any resulting exception goes to the caller, which is why the API wrappers catch and
            // return null.
            string strJson = string.Empty;
            try
            {
                if (needLock) GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("lockWindows", "MainWindowsMes");
                strJson = Sellaro.WebAPI.Helper.Http.RequestPost(uri, parm);
            }
            catch { }
            finally
            {
                if (needLock) GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("UnlockWindows", "MainWindowsMes");
            }
            return Sellaro.WebAPI.Helper.Json.ToListObject(strJson, reType);
        }
        /// <summary>
        /// base64编码，包含URL处理
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Base64_En(string src)
        {
            // Standard Base64 over UTF-8 bytes, then '/', '+' and '=' are replaced with '_', '-'
            // and a backtick. For example, "a" becomes "YQ==" and then "YQ``".
            var bytes = Encoding.UTF8.GetBytes(src);
            string retstr = Convert.ToBase64String(bytes);
            retstr = retstr.Replace("/", "_");
            retstr = retstr.Replace("+", "-");
            retstr = retstr.Replace("=", "`");
            return retstr;
        }

        public static void SetUrlHeader(string ip)
        {
            Sellaro.WebAPI.Helper.Http.SetUrlHeader(ip);
        }

        public static string GetUrlHeader(string dataType)
        {
            return Sellaro.WebAPI.Helper.Http.GetUrlHeader(dataType);
        }
    }
}
