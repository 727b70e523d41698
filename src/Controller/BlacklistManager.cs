namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The hosts blacklisted for the day. Nothing in this client blacklists a host, so a new day
    /// has nothing to clear.
    /// </summary>
    public static class BlacklistManager
    {
        public static void StartNewDay()
        {
        }
    }
}
