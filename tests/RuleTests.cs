/*
 * Checks the rules the jobs depend on: window lock messages, session clearing on a failed refresh,
 * the Base64 variant and the JSON helpers.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Sellaro.WebAPI;
using Sellaro.WebAPI.Helper;
using Xunit;

namespace Tests
{
    /// <summary>The rules and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void LockedCallsLockAndUnlockTheWindowAndUnlockedCallsDoNot()
        {
            JobTests.Login();
            var messages = new List<string>();
            var recipient = new object();
            // Messages go out under the MainWindowsMes token; the recipient stays alive in a local
            // and is unregistered in finally, so later tests do not keep filling this list.
            Messenger.Default.Register<string>(recipient, "MainWindowsMes", messages.Add);
            try
            {
                Warns.GetAllWarnsCount();
                Assert.Equal(new[] { "lockWindows", "UnlockWindows" }, messages);
                messages.Clear();
                Message.GetNewMessage(typeof(Reply), 1, 1, 0);
                Assert.Empty(messages);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }

        [Fact]
        public void AFailedRefreshClearsTheSession()
        {
            string[] login = JobTests.Login();
            // Re-registers the logged-in values with "wrong" as the last argument, so the refresh
            // is refused and the stored detail must be emptied.
            ApiHelper.RegClientUser(login[1], login[2], login[3], login[4], "wrong");
            Assert.False(ApiHelper.refreshToken());
            Assert.Equal(new[] { "", "", "", "" }, ApiHelper.GetRegDetail());
        }

        [Fact]
        public void Base64EnIsUrlSafeWithBacktickPadding()
        {
            // Standard Base64 with + as -, / as _ and = as `: hi? gives aGk/, and the single byte
            // a gives YQ==, so YQ``.
            Assert.Equal("aGk_", ApiHelper.Base64_En("hi?"));
            Assert.Equal("fn5-", ApiHelper.Base64_En("~~~"));
            Assert.Equal("YQ``", ApiHelper.Base64_En("a"));
        }

        [Fact]
        public void JsonHelpers()
        {
            // Blank, broken or non-object input all give an empty dictionary rather than throwing.
            Assert.Empty(Json.ToDictionary(" "));
            Assert.Empty(Json.ToDictionary("{broken"));
            Assert.Empty(Json.ToDictionary("[1]"));
            Assert.Equal("1", Json.ToDictionary("{\"q_result\":\"1\"}")["q_result"]);
            Assert.Equal("{\"a\":\"1\",\"b\":\"2\"}", Json.ToJSON(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
            Assert.Equal("{}", Json.ToJSON(new Dictionary<string, string>()));
            Assert.Equal("", Json.ToJSON(null));
            Assert.Equal("say \"hi\" \\o/", Json.ToDictionary(Json.ToJSON(new Dictionary<string, string> { { "k", "say \"hi\" \\o/" } }))["k"]);
        }
    }
}
