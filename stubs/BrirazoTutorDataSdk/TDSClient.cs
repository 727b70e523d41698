// Stand-in for the maker's analytics SDK: only the members evvetia calls. It sends nothing and
// queues nothing; it keeps the persistent string it is given so that it is saved back unchanged.
using System.Collections.Generic;

namespace BrirazoTutorDataSdk
{
    /// <summary>The analytics client singleton.</summary>
    public class TDSClient
    {
        private static readonly TDSClient _instance = new TDSClient();
        private string _persistentString;

        public static TDSClient Instance
        {
            get { return _instance; }
        }

        public string LoginId { get; set; }

        public void initWidthServerUrl(string serverUrl, string project, string appVersion, string osVersion)
        {
        }

        public void track(string eventName, string eventType, Dictionary<string, object> properties, bool isFirstTime)
        {
        }

        public void trackApiRequest(string eventName, string path, string status, string response, long msDelay, bool isFirstTime)
        {
        }

        public void trackViewOrClick(string eventType, string elementName, bool isFirstTime)
        {
        }

        public void Flush()
        {
        }

        public string GetPersistentString()
        {
            return _persistentString;
        }

        public void SetPersistentString(string content)
        {
            _persistentString = content;
        }
    }
}
