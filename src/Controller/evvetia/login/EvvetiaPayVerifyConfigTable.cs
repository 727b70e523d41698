/*
 * Request body for verifying a payment with the server. It holds session, order, time and platform
 * fields, plus verifyData.
 */
using System;

namespace cc.brirazo.evvetia.Controller.evvetia.login {
    internal class EvvetiaPayVerifyConfigTable {
        public long userId;
        public string token;
   
        public string orderId;
        public string orderCode;
        public string time;
        public string lang;
        public string nonce;
        public string payPlatform;
        /// <summary>
        /// Typed as Object so that either a StripeVerifyData or a VerifyData instance can be
        /// assigned; the JSON serializer writes the fields of whichever runtime type it holds.
        /// </summary>
        public Object verifyData;

        public class StripeVerifyData
        {
            public string edition;
            public string token; //stripe 每次生成的唯一code
            public string description;
            public string payAccount;
        }

        public class VerifyData
        {
            //通用 con
            public string verificationData;  //google lientId,sgn, metaData, Payer ID
            public string sign; //google sign
            public int orderStatus;
            public string productId;
            //ios
            public string receiptData;
            //paypal
            public string paypalId;
        }
    }
}
