/*
 * Data shape for the pay-order reply. It holds status and message, plus fields with order id,
 * currency, prices and platform, and a nested PayData block carrying prepay id, nonce, timestamp,
 * signature and code URL for the payment step.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    class EvvetiaPayOrderResponseTable {
        public int status;
        public string msg;
        public Fields fields;

        public class PayData {
            public string currency;
            public string signedData;
            public string prePayId;
            public string appId;
            public string partnerId;
            public string packageValue;
            public string nonceStr;
            public string timestamp;
            public string sign;
            public string codeUrl;
        }
        public class Fields {
            public string currencyName;
            public string payPlatform;
            public string orderId;
            public string salePrice;
            public string brokage;
            public string exchangeRate;
            public PayData payData;
        }
    }
}
