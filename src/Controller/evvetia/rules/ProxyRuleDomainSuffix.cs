/*
 * Matches a domain equal to the stored condition or any subdomain of it, and returns the
 * operation, or null otherwise.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.rules
{
    class ProxyRuleDomainSuffix : IProxyRule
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
            var compareString = domain.ToLower().Trim();
            if (compareString.Equals(this._condition))
            {
                return this._operation;
            }
            // The added dot keeps label boundaries: condition b.c matches a.b.c but not ab.c. The
            // condition is not lowered, so it must be stored in lower case.
            if (compareString.EndsWith("." + this._condition))
            {
                return this._operation;
            }
            return null;
        }
    }
}
