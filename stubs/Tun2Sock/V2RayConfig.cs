// Stand-in for the V2Ray config types of Tun2Sock: only the fields evvetia reads from config.json.
using System.Collections.Generic;

namespace Tun2Sock
{
    /// <summary>The V2Ray config file, as far as its inbounds.</summary>
    public class V2RayConfig
    {
        public List<Inbound> inbounds { get; set; }
    }

    /// <summary>A local listener of V2Ray (the SOCKS port tun2socks connects to).</summary>
    public class Inbound
    {
        public string listen { get; set; }

        public int port { get; set; }
    }

    /// <summary>State shared between starting and stopping the tunnel.</summary>
    public static class GlobalTable
    {
        /// <summary>The server whose host route was added, or null when no routes are set.</summary>
        public static string PROXY_TARGET_SERVER;
    }
}
