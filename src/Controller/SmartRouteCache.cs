using System.Collections.Concurrent;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The smart-mode route choices (host to proxy or direct) of one connection; each new
    /// connection starts from an empty cache.
    /// </summary>
    public static class SmartRouteCache
    {
        private static readonly ConcurrentDictionary<string, bool> _routes = new ConcurrentDictionary<string, bool>();

        public static void Clear()
        {
            _routes.Clear();
        }
    }
}
