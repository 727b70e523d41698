/*
 * Response shape holding a status and one ip string under fields.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaHttpDnsResponseTable
    {
        public class HttpDnsFields
        {
            public string ip;
        }
        public int status;
        public HttpDnsFields fields;
    }
}
