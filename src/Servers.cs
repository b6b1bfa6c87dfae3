/*
 * Lists the servers and renames a server's alias. Both requests carry the access token and lock
 * the window while they run.
 */
using System;
using System.Collections.Generic;
namespace Sellaro.WebAPI
{
    /// <summary>
    /// 后台资源类（server）
    /// </summary>
    public class Servers
    {
        /// <summary>
        /// 获取可注册后台
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object GetServersList(Type type, string page, string pageNums = "10")
        {
            try
            {
                return ApiHelper.RequestPostList("oa/servers/list", ApiHelper.Param("pageNum=" + pageNums + "&page="+ page), type, true);
            }
            catch { }
            return null;
        }

        public static Dictionary<string, object> EditServersAlias(string userName, string serverID, string alias)
        {
            try
            {
                // Each user-supplied value is URL-encoded before the token is added. The caller
                // checks "q_result" in the returned dictionary.
                return ApiHelper.RequestPost("oa/servers/alias", ApiHelper.Param(string.Format("user_id={0}&server_id={1}&alias={2}", System.Net.WebUtility.UrlEncode(userName), System.Net.WebUtility.UrlEncode(serverID), System.Net.WebUtility.UrlEncode(alias))), true);
            }
            catch { }
            return null;
        }
    }
}
