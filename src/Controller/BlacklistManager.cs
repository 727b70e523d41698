using System.Collections.Concurrent;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The hosts blacklisted for the day; a new day starts with an empty list.
    /// </summary>
    public static class BlacklistManager
    {
        private static readonly ConcurrentDictionary<string, bool> _hosts = new ConcurrentDictionary<string, bool>();

        public static void StartNewDay()
        {
            _hosts.Clear();
        }
    }
}
