/*
 * Fetches the rule file from the server and stores rule text locally. A timer fires every five
 * minutes, and a check also runs once at start. A fetch happens only when 24 hours have passed
 * since config.evvetia_lastCheckRuleTime, which is stamped before each fetch. QueryRules GETs the
 * rule path from the ws domain and retries once against the IP from GetHttpDnsResult on failure.
 * It reports the text with "0", or null with a status name or error message, to an
 * IRuleResultReceiver. Load and Save keep the text in ir.ini under the config path, passed through
 * AuthKeyDecode.
 */
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Timers;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    class RulesManager
    {
        private CheckRuleTimer _watchTimer;

        #region 规则文件查询

        /// <summary>
        /// Disables any earlier timer before replacing it, then starts a new one and runs a first
        /// check at once on the calling thread.
        /// </summary>
        public void StartWatchingUpdate(Configuration config)
        {
            if (_watchTimer != null)
            {
                _watchTimer.Enabled = false;
            }

            Utils.ShowDebugDialog("startup step 8.3.5.1");
            // 300 * 1000 ms gives a five-minute polling interval; the 24-hour test decides whether
            // a tick actually fetches anything.
            _watchTimer = new CheckRuleTimer(300 * 1000);
            _watchTimer.config = config;

            _watchTimer.AutoReset = true;
            _watchTimer.Elapsed +=
                new ElapsedEventHandler(WatchTimerOnElapsed);

            _watchTimer.Enabled = true;
            Utils.ShowDebugDialog("startup step 8.3.5.2");

            // The direct call passes the timer as sender so the handler can read config from it;
            // the event args are null here.
            WatchTimerOnElapsed(_watchTimer, null);
        }

        /// <summary>
        ///     查询规则更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="elapsedEventArgs"></param>
        private void WatchTimerOnElapsed(object sender,
            ElapsedEventArgs elapsedEventArgs)
        {
            // Config is read from the timer object, not from a field, so the sender must be a
            // CheckRuleTimer.
            Configuration config = ((CheckRuleTimer) sender).config;

            Utils.ShowDebugDialog("startup step 8.3.5.3");

            bool needCheck = false;
            // For example, a last check 23.9 hours ago skips this tick, while 24 hours or more
            // triggers a fetch.
            if ((DateTime.Now.Subtract(config.evvetia_lastCheckRuleTime)).TotalHours >= 24)
            {
                needCheck = true;
            }

            Utils.ShowDebugDialog("startup step 8.3.5.4");

            if (needCheck)
            {
                Utils.ShowDebugDialog("startup step 8.3.5.5 " + (config == null));
                lock (config)
                {
                    // The time is stamped before the query, so a failed fetch still waits another
                    // 24 hours before the next try.
                    config.evvetia_lastCheckRuleTime = DateTime.Now;
                }

                Utils.ShowDebugDialog("startup step 8.3.5.5.1");
                QueryRules(MainViewController.Instance);

                Utils.ShowDebugDialog("startup step 8.3.5.6");

            }
        }
        #endregion 规则文件查询

        /// <summary>
        /// GETs domain + "/rule_evvetia/evvetia.rule". On a retry the host is replaced by ipTarget
        /// while the http or https scheme is kept, and Host carries the authority of the original
        /// domain.
        /// </summary>
        public void QueryRules(IRuleResultReceiver receiver, bool useIpRetry = false, string ipTarget = null)
        {
            string domain = MainViewController.Instance.GetWsDomain();
            string originalDomain = domain;
            if (useIpRetry)
            {
                //保持协议头
                if (domain.StartsWith("https"))
                {
                    domain = "https://" + ipTarget;
                }
                else
                {
                    domain = "http://" + ipTarget;
                }
            }

            HttpWebRequest request =
                (HttpWebRequest) WebRequest.Create(domain + "/rule_evvetia/evvetia.rule");
            request.Proxy = new WebProxy();

            if (useIpRetry)
            {
                request.Host = new Uri(originalDomain).Authority;
            }
            request.Method = "GET";
            request.UserAgent = "SPEEDIN";

            try
            {
                request.BeginGetResponse(ar =>
                {
                    try
                    {
                        using HttpWebResponse response = ((ar.AsyncState as HttpWebRequest)?.EndGetResponse(ar)) as HttpWebResponse;
                        // Success reports the content with "0" as the second argument.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using StreamReader respStreamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8,
                                false);
                            String content = respStreamReader.ReadToEnd();
                            respStreamReader.Close();
                            response.Close();

                            receiver?.OnGetRuleResult(content, "0");
                        }
                        else
                        {
                            response.Close();
                            // A non-OK reply reports null with the status code's name.
                            receiver?.OnGetRuleResult(null, response.StatusCode.ToString());
                        }

                    }
                    catch (Exception e)
                    {
                        (e as WebException)?.Response?.Close();
                        // Any failure while getting or reading the response retries once against
                        // the HTTP-DNS IP; a failed retry, or a missing IP, reports null with the
                        // exception message.
                        string ip = MainViewController.Instance.GetHttpDnsResult();
                        if (!useIpRetry && ip != null)
                        {
                            QueryRules(receiver, true, ip);
                        }
                        else
                        {
                            receiver?.OnGetRuleResult(null, e.Message);
                        }
                    }
                }, request);
            }
            catch (Exception e)
            {
                // A synchronous throw from BeginGetResponse reports at once, with no retry.
                receiver?.OnGetRuleResult(null, e.Message);
            }
        }

        /// <summary>
        /// Reads ir.ini and decodes it; any failure, including a missing file, returns null.
        /// </summary>
        public string Load()
        {
            try
            {
                return AuthKeyDecode.decode(File.ReadAllText(Path.Combine(Utils.GetConfPath(), CONFIG_FILE)));
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Encodes the text and overwrites ir.ini; errors are swallowed, so the caller is not told
        /// when a write fails.
        /// </summary>
        public void Save(string content)
        {


            try
            {
                string path = Path.Combine(Utils.GetConfPath(), CONFIG_FILE);
                string contentBase64 = AuthKeyDecode.encode(content);
                File.WriteAllText(path, contentBase64);
            }
            catch (Exception e)
            {


            }
        }

        /// <summary>
        /// File name joined to Utils.GetConfPath() by both Load and Save.
        /// </summary>
        private const string CONFIG_FILE = "ir.ini";

        #region 内部类

        /// <summary>
        /// Timer subclass that carries the Configuration to the elapsed handler.
        /// </summary>
        private class CheckRuleTimer : System.Timers.Timer
        {
            public Configuration config;


            public CheckRuleTimer(int interval)
                : base(interval)
            {
            }

        }
        #endregion
    }
}
