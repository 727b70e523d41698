/*
 * Matches an IP address against one address range given as text, and returns the stored operation
 * when the address falls inside that range.
 */
using System;
using System.Net;

namespace cc.brirazo.evvetia.Controller.evvetia.rules
{
    class ProxyRuleCidr : IProxyRule
    {
        private string _condition = "";
        private string _operation = "";
        private IPNetwork _ipNetwork = null;

        /// <summary>
        /// A bare address is stored as a single-host range: /32 for IPv4, /128 for IPv6.
        /// </summary>
        public void Load(string condition, string operation)
        {
            if (!condition.Contains("/"))
            {
                // 表示单个IP
                condition += condition.Contains(":") ? "/128" : "/32";
            }

            this._condition = condition;
            this._operation = operation;

            try
            {
                // A condition that does not parse leaves _ipNetwork null; Match then returns null
                // for every address, so the rule never matches.
                this._ipNetwork = IPNetwork.Parse(this._condition);
            }
            catch (Exception e)
            {
                this._ipNetwork = null;
                return;
            }
        }

        public string Match(IPAddress ip, string domain)
        {
            {
                if (ip == null)
                {
                    return null;
                }
                if (this._ipNetwork != null && IPNetwork.Contains(this._ipNetwork, ip))
                {
                    return this._operation;
                }
                return null;
            }
        }
    }
}
