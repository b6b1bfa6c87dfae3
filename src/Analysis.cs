/*
 * Paged list queries and a server count for the analysis endpoints. Each method adds the stored
 * access token through ApiHelper.Param, locks the window during the request, and returns null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
namespace Sellaro.WebAPI
{
    /// <summary>
    /// 资产数据分析类
    /// </summary>
    public class Analysis
    {
        /// <summary>
        /// Page and page size are concatenated unencoded into "pageNum=…&amp;page=…". The result is
        /// whatever RequestPostList deserializes into the given type.
        /// </summary>
        public static object GetTodayPrologAll(Type type, string page, string pageNums = "10")
        {
            try
            {
                return ApiHelper.RequestPostList("oa/analysis/tproall", ApiHelper.Param("pageNum=" + pageNums + "&page=" + page), type, true);
            }
            catch { }
            return null;
        }

        public static object GetTodayProlog(Type type, string page, string pageNums = "10")
        {
            try
            {
                return ApiHelper.RequestPostList("oa/analysis/tpro", ApiHelper.Param("pageNum=" + pageNums + "&page=" + page), type, true);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The same request shape as the other list queries, but the default page size is "15"
        /// instead of "10".
        /// </summary>
        public static object GetAllProlog(Type type, string page, string pageNums = "15")
        {
            try
            {
                return ApiHelper.RequestPostList("oa/analysis/apro", ApiHelper.Param("pageNum=" + pageNums + "&page=" + page), type, true);
            }
            catch { }
            return null;
        }

        public static object GetTodayWarn(Type type, string page, string pageNums = "10")
        {
            try
            {
                return ApiHelper.RequestPostList("oa/analysis/twarn", ApiHelper.Param("pageNum=" + pageNums + "&page=" + page), type, true);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// 获取后台服务器数量
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetServersCount()
        {
            try
            {
                // Sends only the access token. The caller reads "q_result" from the returned
                // dictionary to tell success ("1"), transport failure ("-1") or error code 3002
                // ("-2").
                return ApiHelper.RequestPost("oa/analysis/servers", ApiHelper.Param(""), true);
            }
            catch { }
            return null;
        }
    }
}
