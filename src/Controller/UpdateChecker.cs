using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Model;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// Asks the server through /v4/client/versionCheck.do whether a newer client exists. A new
    /// version that is not in evvetia_ingnoredUpdates has its installer downloaded. Then
    /// CheckUpdateCompleted is raised, with null when the server gave no answer.
    /// </summary>
    public class UpdateChecker : ClientManagerResultReceiver
    {
        public const string Version = "1.0.0";

        /// <summary>
        /// The os code this client sends: the request tables list 0 for Android and 1 for iOS.
        /// </summary>
        public const int OsWindows = 2;

        private static readonly TimeSpan WatchInterval = TimeSpan.FromHours(24);

        public static string OSVersion
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public event EventHandler CheckUpdateCompleted;

        public bool NewVersionFound { get; set; }
        public bool ForceUpdate { get; private set; }
        public bool SilenceUpdate { get; private set; }

        /// <summary>
        /// The server names a release only by its installer url, so the url stands for its version.
        /// </summary>
        public string LatestVersionNumber { get; private set; }
        public string LatestDesc { get; private set; }
        public string LatestMultiDesc
        {
            get { return "S_Format_NewVersionFound"; }
        }
        public string LatestVersionLocalName { get; private set; }

        private UserLoginManager _loginManager = new UserLoginManager();
        private Configuration _config;
        private Timer _watchTimer;

        public void StartWatchingUpdate(Configuration config, int delayMs)
        {
            _config = config;
            _watchTimer?.Dispose();
            _watchTimer = new Timer(state => QueryVersion(), null, TimeSpan.FromMilliseconds(delayMs), WatchInterval);
        }

        public void CheckUpdate(Configuration config, int delayMs)
        {
            _config = config;
            Task.Delay(delayMs).ContinueWith(t => QueryVersion());
        }

        private void QueryVersion()
        {
            _loginManager.ClientVersionCheck(Version, OsWindows, this);
        }

        public void OnClientModuleCheckResult(UserActionData userActionData, string result)
        {
        }

        public void OnClientVersionCheckResult(UserActionData userActionData, string result)
        {
            EvvetiaClientVersionCheckResponseTable table = null;
            try
            {
                table = JsonConvert.DeserializeObject<EvvetiaClientVersionCheckResponseTable>(result);
            }
            catch (Exception)
            {
            }
            NewVersionFound = false;
            if (table == null || table.status != 1)
            {
                CheckUpdateCompleted?.Invoke(this, null);
                return;
            }

            if (table.fields != null && !StringEx.IsNullOrEmpty(table.fields.url) && !IsIgnored(table.fields.url))
            {
                ForceUpdate = table.fields.enforce;
                LatestDesc = StringEx.IsNullOrEmpty(table.msg) ? null : table.msg;
                NewVersionFound = DownloadInstaller(table.fields.url);
            }
            CheckUpdateCompleted?.Invoke(this, EventArgs.Empty);
        }

        private bool IsIgnored(string version)
        {
            Configuration config = _config;
            if (config == null || config.evvetia_ingnoredUpdates == null)
            {
                return false;
            }
            lock (config)
            {
                return config.evvetia_ingnoredUpdates.Contains(version);
            }
        }

        /// <summary>
        /// Saves the installer in the temp folder under the name the url gives it. A release
        /// already downloaded is not fetched again.
        /// </summary>
        private bool DownloadInstaller(string url)
        {
            try
            {
                string fileName = Path.GetFileName(new Uri(url).AbsolutePath);
                if (StringEx.IsNullOrEmpty(fileName))
                {
                    fileName = "evvetia_update.exe";
                }
                string localName = Path.Combine(Path.GetTempPath(), fileName);
                if (url != LatestVersionNumber || !File.Exists(localName))
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(url, localName);
                    }
                }
                LatestVersionNumber = url;
                LatestVersionLocalName = localName;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
