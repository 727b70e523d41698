namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Codes of the proxy mode, as GetVpnMode returns and SetVpnMode takes them.
    /// </summary>
    public static class VpnMode
    {
        public const int RunApp = 0;
        public const int BrowserSmart = 1;
        public const int BrowserGlobal = 2;
        public const int Sockscap = 3;
        public const int V2Ray_Vpn = 4;
    }
}
