/*
 * Matches a domain name exactly against the stored condition and returns the operation on a match,
 * or null otherwise.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.rules
{
    class ProxyRuleDomain : IProxyRule
    {
        private string _condition = "";
        private string _operation = "";

        public void Load(string condition, string operation)
        {
            this._condition = condition;
            this._operation = operation;
        }

        public string Match(System.Net.IPAddress ip, string domain)
        {
            if (domain == null)
            {
                return null;
            }
            // Only the input is lowered and trimmed, so the condition must be stored in lower case
            // without spaces to ever match.
            if (domain.ToLower().Trim().Equals(this._condition))
            {
                return this._operation;
            }
            return null;
        }
    }
}
