namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The smart-mode route choices of one connection. The v2ray core makes them itself and this
    /// client keeps none, so there is nothing to clear.
    /// </summary>
    public static class SmartRouteCache
    {
        public static void Clear()
        {
        }
    }
}
