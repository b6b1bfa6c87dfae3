/*
 * Drives each public call of the library through a logged-in session and checks the replies the
 * back-end gives. Most tests begin with Login, which asserts success, so a failed login stops the
 * test there. The session lives in ApiHelper's static state, so logout, refresh and address
 * changes carry over to later tests; each test therefore logs in afresh. List calls are cast to
 * Reply, the type handed in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Sellaro.WebAPI;
using Xunit;

namespace Tests
{
    /// <summary>One test a job of the library, through its public calls against the stand-in of stubs/.</summary>
    public class JobTests
    {
        /// <summary>
        /// Returns the six-part login reply; index 4 is the token, and elements 2 to 5 are what
        /// GetRegDetail gives back, as the first test checks.
        /// </summary>
        internal static string[] Login()
        {
            string[] result = User.ClientLogin("admin", "admin123");
            Assert.Equal("success", result[0]);
            return result;
        }

        static string Today
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd"); }
        }

        [Fact]
        public void LoginHoldsTheSessionAndAWrongPasswordFails()
        {
            string[] result = Login();
            Assert.Equal(6, result.Length);
            Assert.Equal(result[1], ApiHelper.GetApiVersion());
            Assert.Equal(result[4], ApiHelper.GetToken());
            Assert.Equal(result.Skip(2).ToArray(), ApiHelper.GetRegDetail());
            // Param puts the token first, so a page parameter becomes access_token=TOKEN&page=2.
            Assert.Equal("access_token=" + result[4] + "&page=2", ApiHelper.Param("page=2"));

            Assert.Equal(new[] { "faild", "用户名或密码错误" }, User.ClientLogin("admin", "wrong"));
            // A password with & and + still logs in, which needs those characters sent without
            // their form meaning.
            Assert.Equal("success", User.ClientLogin("ops", "op&s+1")[0]);
        }

        [Fact]
        public void LogoutClearsTheSession()
        {
            Login();
            ApiHelper.OutLogin();
            Assert.Equal("", ApiHelper.GetToken());
            Assert.Equal("", ApiHelper.GetApiVersion());
            Assert.Equal(new[] { "", "", "", "" }, ApiHelper.GetRegDetail());
        }

        [Fact]
        public void RefreshGivesANewTokenAndRefusesTheOld()
        {
            string oldToken = Login()[4];
            Assert.True(ApiHelper.refreshToken());
            Assert.NotEqual(oldToken, ApiHelper.GetToken());
            Assert.Equal("1", Warns.GetAllWarnsCount()["q_result"]);
            // The old token is sent by hand through RequestPost, since the library now adds the
            // new one; the back-end answers -2 for it.
            Assert.Equal("-2", ApiHelper.RequestPost("oa/warns/count", "access_token=" + oldToken + "&")["q_result"]);
        }

        [Fact]
        public void TokenKeepAnswersOnlyWhileLoggedIn()
        {
            Login();
            Assert.Equal(1, User.UserTokenKeep());
            ApiHelper.OutLogin();
            Assert.Equal(0, User.UserTokenKeep());
        }

        [Fact]
        public void ActiveStatusListsThisMachine()
        {
            Login();
            Reply reply = (Reply)User.GetActiveStatus(typeof(Reply));
            Assert.Contains(reply.data, e => e.user_name == "admin" && e.hostname == Dns.GetHostName());
        }

        [Fact]
        public void NewMessagesGiveTheAskedNumbers()
        {
            Login();
            // The expected counts match the 2 and 1 passed in.
            Reply reply = (Reply)Message.GetNewMessage(typeof(Reply), 2, 1, 0);
            Assert.Equal(2, reply.notices.Count);
            Assert.Single(reply.bulletins);
            Assert.Equal("1", reply.update);
        }

        [Fact]
        public void ServerListPagesAndShowsANewAlias()
        {
            Login();
            // A page size of 2 over 3 servers gives two on page 1 and one on page 2.
            Reply first = (Reply)Servers.GetServersList(typeof(Reply), "1", "2");
            Reply second = (Reply)Servers.GetServersList(typeof(Reply), "2", "2");
            Assert.Equal("3", first.total);
            Assert.Equal(2, first.data.Count);
            Assert.Single(second.data);

            // A fresh Guid-based alias differs on every run, so reading it back proves this edit
            // and not an earlier one.
            string alias = "a" + Guid.NewGuid().ToString("N");
            Assert.Equal("1", Servers.EditServersAlias("admin", second.data[0].server_id, alias)["q_result"]);
            Reply after = (Reply)Servers.GetServersList(typeof(Reply), "2", "2");
            Assert.Equal(alias, after.data[0].alias);
            // An unknown server id gives q_result 0, while a done edit gives 1.
            Assert.Equal("0", Servers.EditServersAlias("admin", "no-such-server", alias)["q_result"]);
        }

        [Fact]
        public void WarningsListAndCount()
        {
            Login();
            Reply all = (Reply)Warns.GetAllWarnlog(typeof(Reply), "1");
            Assert.Equal("4", all.total);
            Assert.Equal(4, all.data.Count);
            Assert.Equal("4", Warns.GetAllWarnsCount()["count"]);
        }

        [Fact]
        public void AnalysisListsTodayAndAllAndCountsServers()
        {
            Login();
            // A page size of 1000 holds every entry on one page, which lets the total be compared
            // with the count of data.
            Reply todayAll = (Reply)Analysis.GetTodayPrologAll(typeof(Reply), "1", "1000");
            Reply todayOwn = (Reply)Analysis.GetTodayProlog(typeof(Reply), "1", "1000");
            Reply everything = (Reply)Analysis.GetAllProlog(typeof(Reply), "1", "1000");
            Reply todayWarn = (Reply)Analysis.GetTodayWarn(typeof(Reply), "1");

            Assert.All(todayAll.data, e => Assert.StartsWith(Today, e.time));
            Assert.Contains(todayAll.data, e => e.user_name == "guest");
            Assert.All(todayOwn.data, e => Assert.Equal("admin", e.user_name));
            Assert.NotEmpty(todayOwn.data);
            Assert.Contains(everything.data, e => !e.time.StartsWith(Today));
            Assert.Equal(everything.data.Count.ToString(), everything.total);
            Assert.Equal("2", todayWarn.total);
            Assert.All(todayWarn.data, e => Assert.StartsWith(Today, e.time));
            Assert.Equal("3", Analysis.GetServersCount()["count"]);
        }

        [Fact]
        public void ImageIsSavedUnderAppRoot()
        {
            Login();
            string icon = ((Reply)Servers.GetServersList(typeof(Reply), "1")).data[0].icon;
            // RequestImage stores the file as its third argument, an underscore and the name, in
            // the image folder of the app root; deleting it first makes the check prove that this
            // call wrote it.
            string saved = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "image", "7_" + icon);
            File.Delete(saved);
            ApiHelper.RequestImage(ApiHelper.GetUrlHeader("url") + "image/" + icon, icon, "7");
            Assert.True(File.Exists(saved));
        }

        [Fact]
        public void ServerAddressComesFromTheSettingsAndSetUrlHeaderMovesIt()
        {
            Assert.Equal("localhost", ApiHelper.GetUrlHeader("ip"));
            Assert.Equal("https://localhost:443/", ApiHelper.GetUrlHeader("url"));
            Login();
            try
            {
                // Nothing listens on 127.0.0.2: every kind of call gives its failure value.
                ApiHelper.SetUrlHeader("127.0.0.2");
                // SetUrlHeader moves the calls, yet GetUrlHeader("ip") still gives localhost.
                Assert.Equal("localhost", ApiHelper.GetUrlHeader("ip"));
                Assert.Equal("-1", Warns.GetAllWarnsCount()["q_result"]);
                Assert.Null(Servers.GetServersList(typeof(Reply), "1"));
                // Each kind of call has its own failure value: -1 in q_result for a count, null
                // for a typed list, a faild pair for login.
                Assert.Equal(new[] { "faild", "网络错误" }, User.ClientLogin("admin", "admin123"));
            }
            finally
            {
                // The address is put back even when an assert fails, or every later test would
                // reach the dead host.
                ApiHelper.SetUrlHeader("localhost");
            }
            // The session from Login still works here, so the failed network login did not clear
            // it.
            Assert.Equal("1", Warns.GetAllWarnsCount()["q_result"]);
        }
    }
}
