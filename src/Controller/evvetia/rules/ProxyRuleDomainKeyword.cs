/*
 * Matches when the stored condition occurs anywhere in the domain name, and returns the operation,
 * or null otherwise.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.rules
{
    class ProxyRuleDomainKeyword : IProxyRule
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
            // For example, condition "oo" matches "Foo.Bar" after lowering. The condition itself
            // is not lowered, so it must be stored in lower case.
            if (domain.ToLower().Trim().Contains(this._condition))
            {
                return this._operation;
            }
            return null;
        }
    }
}
