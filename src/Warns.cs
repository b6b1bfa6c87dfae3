/*
 * Reads the paged warning log and the warning count, both with the access token and with the
 * window locked during the request.
 */
using System;
using System.Collections.Generic;
namespace Sellaro.WebAPI
{
    /// <summary>
    /// 报警日志API类
    /// </summary>
    public class Warns
    {
        public static object GetAllWarnlog(Type type, string page, string pageNums = "15")
        {
            try
            {
                // Defaults to 15 entries per page. Any exception becomes null.
                return ApiHelper.RequestPostList("oa/warns/all", ApiHelper.Param("pageNum=" + pageNums + "&page=" + page), type, true);
            }
            catch { }
            return null;
        }

        public static Dictionary<string, object> GetAllWarnsCount()
        {
            try
            {
                // Sends only the access token. The result codes in "q_result" are those produced
                // by ApiHelper.RequestPost.
                return ApiHelper.RequestPost("oa/warns/count", ApiHelper.Param(""), true);
            }
            catch { }
            return null;
        }
    }
}
