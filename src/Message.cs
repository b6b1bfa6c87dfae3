/*
 * Fetches new messages through a list request that carries the access token.
 */
using System;
namespace Sellaro.WebAPI
{
    /// <summary>
    /// 消息API类
    /// </summary>
    public class Message
    {
        public static object GetNewMessage(Type type, int n_size, int b_size, int build)
        {
            try
            {
                // Passes false for needLock so fetching messages does not send the window lock and
                // unlock messages. The integer sizes and build number are formatted into the query
                // with the token in front.
                return ApiHelper.RequestPostList("a/users/getnew", ApiHelper.Param(string.Format("n_size={0}&b_size={1}&build={2}", n_size, b_size, build)), type, false);
            }
            catch { }
            return null;
        }
    }
}
