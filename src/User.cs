/*
 * Logs in, keeps the session alive and reads the active status. A successful login stores the
 * returned credentials through ApiHelper.RegClientUser, which later token-carrying calls depend
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Sellaro.WebAPI
{
    /// <summary>
    /// 用户API类
    /// </summary>
    public class User
    {
        /// <summary>
        /// 登录方法
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <returns>列表[0]:返回状态 列表[1]:返回失败原因</returns>
        public static string[] ClientLogin(string user, string pwd)
        {
            try
            {
                // The machine description is Base64-encoded with ApiHelper's URL-safe variant. The
                // user name and password are URL-encoded.
                string clientDetail = ApiHelper.Base64_En(Sellaro.WebAPI.Helper.SystemInfo.ClientInfo());
                Dictionary<string, object> dic = Sellaro.WebAPI.ApiHelper.RequestPost("a/users/login", string.Format("client_detail={0}&user_name={1}&user_pwd={2}", clientDetail, System.Net.WebUtility.UrlEncode(user), System.Net.WebUtility.UrlEncode(pwd)), true);
                string code = dic["q_result"].ToString();
                if (code == "1")
                {
                    string clientID = dic["client_id"].ToString();
                    string clientSecret = dic["client_secret"].ToString();
                    string accessToken = dic["access_token"].ToString();
                    string refreshToken = dic["refresh_token"].ToString();
                    string apiVersion = dic["api_version"].ToString();
                    ApiHelper.RegClientUser(apiVersion, clientID, clientSecret, accessToken, refreshToken);
                    // On success the array has six entries: "success", API version, client id,
                    // client secret, access token and refresh token. On failure it has two:
                    // "faild" and a reason.
                    return new string[] { "success", apiVersion, clientID, clientSecret, accessToken, refreshToken };
                }
                else if (code == "-1")
                {
                    // Thrown so that a transport failure ("-1") is reported by the catch block as
                    // a network error.
                    throw new Exception("服务器错误");
                }
                else
                {
                    // Any other code, including "-2" for error code 3002, is reported as a wrong
                    // user name or password.
                    return new string[] { "faild", "用户名或密码错误" };
                }
            }
            catch
            {
                return new string[] { "faild", "网络错误" };
            }
        }
        /// <summary>
        /// token保持方法
        /// </summary>
        /// <returns>1成功 、0失败</returns>
        public static int UserTokenKeep()
        {
            try
            {
                // Uses a direct GET instead of ApiHelper.RequestPost, so there is no window lock
                // and no "-2" mapping. An empty reply parses to an empty dictionary and ends as 0
                // through the caught KeyNotFoundException.
                Dictionary<string, object> dic = Sellaro.WebAPI.Helper.Json.ToDictionary(Sellaro.WebAPI.Helper.Http.RequestGet("oa/user/active", Sellaro.WebAPI.ApiHelper.Param("data=active")));
                if (dic["q_result"].ToString() == "1")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch { }
            return 0;
        }
        public static object GetActiveStatus(Type type)
        {
            try
            {
                // Posts an empty body, without the access token, and without locking the window.
                return ApiHelper.RequestPostList("a/users/active", string.Empty, type, false);
            }
            catch { }
            return null;
        }
    }
}
