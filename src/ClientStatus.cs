namespace cc.brirazo.evvetia
{
    /// <summary>
    /// Login and connection state of the client; it drives the animations, the tray and the
    /// tunnel. ENone is the starting state.
    /// </summary>
    public enum ClientStatus
    {
        ENone,
        ELogSucceeded,
        ELogFailed,
        EGetInfoFailed,
        EConnecting,
        EConnected,
        EConnectFailed,
        EDisconnecting,
        EDisconnected
    }
}
