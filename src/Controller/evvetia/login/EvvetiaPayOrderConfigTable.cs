/*
 * Request shape that names an order by both orderId and orderCode, with payPlatform, edition and
 * subject.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaPayOrderConfigTable
    {
        public string token;
        public long userId;
        public string edition;
        public string payPlatform;
        public string orderCode;
        public long orderId;
        public string subject;
        public string time;
        public string lang;
        public string nonce;
    }
}
