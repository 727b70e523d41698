/*
 * Tests the translation table and the error statuses clients rely on. One test reads the private
 * table by reflection and checks that every key resolves in all three languages. It also checks
 * that the one-argument GetString follows the configured language. The others sign up through
 * Backend, then check the statuses for a wrong password and a stale token. The last test points
 * ws_domain at a StandInServer taken from the standin extern alias and checks that calls fail.
 * RulesManager then succeeds once a DNS answer has been stored.
 */
extern alias standin;

using System;
using System.Collections.Generic;
using System.Reflection;
using cc.brirazo.evvetia;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;
using Xunit;
using StandInServer = standin::evvetia.Server.StandInServer;

namespace evvetia.Tests
{
    /// <summary>The translation table, and the error paths the jobs rest on.</summary>
    [Collection("program statics")]
    public class TranslationAndErrorTests
    {
        [Fact]
        public void TranslationTableHasEveryLanguage()
        {
            // The two-argument form takes the language directly and ignores the configured one.
            Assert.Equal("Login info error, please login again.", evvetiaTranslate.GetString("S_Label_TokenError", "en"));
            // The private static table maps each key to a list of strings. The test reads it by
            // reflection so it can loop over every key.
            var table = (Dictionary<string, List<string>>)typeof(evvetiaTranslate).GetField("_table", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(table.Count > 400);
            foreach (string lang in new[] { "zh-cn", "zh-tw", "en" })
            {
                foreach (string key in table.Keys)
                {
                    // "INVALID" is treated as the result for a missing entry, so each key must
                    // resolve in each language.
                    Assert.NotEqual("INVALID", evvetiaTranslate.GetString(key, lang));
                }
                // In every language the format string must end with its argument, so the inserted
                // value comes last.
                Assert.EndsWith("2027.01.31", string.Format(evvetiaTranslate.GetString("S_Label_ExpireAfter", lang), "2027.01.31"));
            }

            var config = Backend.Config;
            // The one-argument form follows evvetia_lang. The value here is written "zh-TW" even
            // though the loop above used "zh-tw".
            config.evvetia_lang = "zh-TW";
            Assert.Equal("登入資訊失效咯，請重新登錄帳號吧", evvetiaTranslate.GetString("S_Label_TokenNotExist"));
            config.evvetia_lang = "zh-CN";
            Assert.Equal("登录信息失效咯，请重新登录帐号吧", evvetiaTranslate.GetString("S_Label_TokenNotExist"));
            config.evvetia_lang = "en";
            Assert.Equal("Login info expired, please login again.", evvetiaTranslate.GetString("S_Label_TokenNotExist"));
            Assert.Equal("en", LanguageManager.getActiveServerLang());
            // Cleared so later tests fall back to the default language.
            config.evvetia_lang = null;
        }

        [Fact]
        public void WrongPasswordAndInvalidTokenAreRefused()
        {
            using var b = new Backend();
            long userId = b.SignUp("err@mail.test", "pw").fields.userId;
            var wrong = b.Login("err@mail.test", "not-pw");
            // A wrong password returns status -3 along with a message that is not empty.
            Assert.Equal(-3, wrong.status);
            Assert.False(string.IsNullOrEmpty(wrong.msg));

            b.Manager.GetAuthority("stale", userId, b.Replies);
            Assert.Equal(-5, b.Replies.Status("OnGetAuthorityResult"));
            // The view model is given the stale token, so LinesManager sends it and gets the same
            // -5. The test decodes the reply and deserializes it with WithoutWpfMembers.Settings.
            MyMainViewModel.Instance.VpnLoginTable = new IneVpnLoginTable { userId = userId, evvetiaToken = "stale", evvetiaLogin = true };
            new LinesManager().QueryLines(b.Replies);
            Assert.Equal(-5, JsonConvert.DeserializeObject<EvvetiaLinesConfigTable>(TotalEvvetiaLineServerConfig.decode(b.Replies.Next("OnGetLineResult")), WithoutWpfMembers.Settings).status);
        }

        /// <summary>
        /// With the API host down, calls end with the client's own failure codes (-102..-108)
        /// and no reply reaches a receiver as success. A known DNS answer gives RulesManager its
        /// one retry at that address. (UserAction and LinesManager retry only when writing the
        /// body fails, which .NET Framework reports for a refused connection; .NET 10 buffers the
        /// body and reports it at the response, so they do not retry here.)
        /// </summary>
        [Fact]
        public void NoReplyAndTheDnsRetry()
        {
            using var b = new Backend();
            b.SignUp("dns@mail.test", "pw");
            // UserAction returns the raw JSON reply as a string. The DNS endpoint gives an
            // address, and an unknown path returns -103.
            var dns = JsonConvert.DeserializeObject<EvvetiaHttpDnsResponseTable>(b.Manager.UserAction("/v4/utils/dns.do", "{\"domain\":\"ws.vendor.example\"}"));
            Assert.Equal(1, dns.status);
            Assert.Equal(-103, (int)Newtonsoft.Json.Linq.JObject.Parse(b.Manager.UserAction("/v4/no/such.do", "{}"))["status"]);

            // ws_domain is pointed at the port of a fresh StandInServer created with port 0.
            Backend.Config.ws_domain = "http://127.0.0.1:" + new StandInServer(0).Port;
            var login = b.Login("dns@mail.test", "pw");
            // Login fails with a client code between -108 and -102 and has no fields. Lines and
            // rules then hand no reply to the receiver.
            Assert.InRange(login.status, -108, -102);
            Assert.Null(login.fields);
            new LinesManager().QueryLines(b.Replies);
            Assert.Null(b.Replies.Next("OnGetLineResult"));
            new RulesManager().QueryRules(b.Replies);
            Assert.Null(b.Replies.Next("OnGetRuleResult"));
            Assert.NotEqual("0", b.Replies.LastDetail);

            // With the DNS address stored, RulesManager's retry reaches the rules. The reply
            // contains "[Rule]", and LastDetail becomes "0".
            Backend.Config.evvetia_httpDnsResult = dns.fields.ip;
            new RulesManager().QueryRules(b.Replies);
            Assert.Contains("[Rule]", b.Replies.Next("OnGetRuleResult"));
            Assert.Equal("0", b.Replies.LastDetail);
        }
    }
}
