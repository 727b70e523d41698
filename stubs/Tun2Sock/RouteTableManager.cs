// Stand-in for the Tun2Sock helper of the tunnel device: only the members evvetia calls. The route
// table is kept in memory, starting from the system's default gateway; nothing is routed.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Tun2Sock
{
    public static class RouteTableConst
    {
        public const int ERROR_OBJECT_ALREADY_EXISTS = 5010;
    }

    /// <summary>One row of the IPv4 route table.</summary>
    public class IPForwardRow
    {
        internal IPAddress Dest { get; set; }

        internal IPAddress Mask { get; set; }

        public IPAddress NextHop { get; internal set; }

        internal int Metric { get; set; }
    }

    /// <summary>Reads, adds and deletes route table rows; the results are the Win32 error codes (0 is success).</summary>
    public static class RouteTableManager
    {
        private const int NO_ERROR = 0;
        private const int ERROR_NOT_FOUND = 1168;
        private static readonly IPAddress HostMask = IPAddress.Parse("255.255.255.255");
        private static readonly object _lock = new object();
        private static List<IPForwardRow> _rows;

        /// <summary>The row with the lowest metric whose destination is dest, or null.</summary>
        public static int GetIpForwardEntry(IPAddress dest, out IPForwardRow row)
        {
            lock (_lock)
            {
                row = Rows().Where(r => r.Dest.Equals(dest)).OrderBy(r => r.Metric).FirstOrDefault();
                return row != null ? NO_ERROR : ERROR_NOT_FOUND;
            }
        }

        public static int CreateIpForwardEntry(IPAddress dest, IPAddress nextHop, int metric)
        {
            return CreateIpForwardEntry(dest, HostMask, nextHop, metric);
        }

        public static int CreateIpForwardEntry(IPAddress dest, IPAddress mask, IPAddress nextHop, int metric)
        {
            lock (_lock)
            {
                List<IPForwardRow> rows = Rows();
                if (rows.Any(r => r.Dest.Equals(dest) && r.Mask.Equals(mask) && r.NextHop.Equals(nextHop)))
                {
                    return RouteTableConst.ERROR_OBJECT_ALREADY_EXISTS;
                }
                rows.Add(new IPForwardRow { Dest = dest, Mask = mask, NextHop = nextHop, Metric = metric });
                return NO_ERROR;
            }
        }

        /// <summary>Deletes every row whose destination is dest.</summary>
        public static int DeleteIpForwardEntry(IPAddress dest)
        {
            lock (_lock)
            {
                return Rows().RemoveAll(r => r.Dest.Equals(dest)) > 0 ? NO_ERROR : ERROR_NOT_FOUND;
            }
        }

        /// <summary>Deletes every row whose destination is dest and next hop is nextHop.</summary>
        public static int DeleteIpForwardEntry(IPAddress dest, IPAddress nextHop)
        {
            lock (_lock)
            {
                return Rows().RemoveAll(r => r.Dest.Equals(dest) && r.NextHop.Equals(nextHop)) > 0 ? NO_ERROR : ERROR_NOT_FOUND;
            }
        }

        private static List<IPForwardRow> Rows()
        {
            if (_rows == null)
            {
                _rows = new List<IPForwardRow>();
                IPAddress gateway = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .SelectMany(n => n.GetIPProperties().GatewayAddresses)
                    .Select(g => g.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(IPAddress.Any));
                if (gateway != null)
                {
                    _rows.Add(new IPForwardRow { Dest = IPAddress.Any, Mask = IPAddress.Any, NextHop = gateway, Metric = 0 });
                }
            }
            return _rows;
        }
    }
}
