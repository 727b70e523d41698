using System.Net;

namespace cc.brirazo.evvetia.Controller.evvetia.rules
{
    /// <summary>
    /// One line of the rule file: Load takes its condition and operation, Match returns the
    /// operation when the address or domain fits the condition, otherwise null.
    /// </summary>
    interface IProxyRule
    {
        void Load(string condition, string operation);

        string Match(IPAddress ip, string domain);
    }
}
