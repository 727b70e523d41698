/*
 * Request and response shapes for placing an order. The request adds coupon, address, freight
 * type, remark, currency and a promotion flag to the goods list. The response returns the order id
 * and code, sale, freight and preferential amounts as strings, a pay platform and shortage ids.
 */
using System;
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class EvvetiaOrderConfigTabel
    {
        public class Good
        {
            public long goodsId;
            public long count;
            public long categoryId;
            /// <summary>
            /// Each good can name its properties three ways: a list of ids, an id string and a list
            /// of untyped maps.
            /// </summary>
            public List<long> propertyIds;
            public string propIds;
            public List<Dictionary<string, Object>> properties;
        }

        public long userId;
        public string token;
        /// <summary>
        /// Spelled availablePoint here but avaiablePoint in EvvetiaGoodsBuyConfigTable; each must
        /// match its own request's key.
        /// </summary>
        public long availablePoint;
        public long rootCategoryId;
        public bool salesPromotion;
        public long couponId;
        public long receivingAddrId;
        public long freightType;
        public string remark;
        public string currency;
        public List<Good> goods;
        public string time;
        public string lang;
        public string nonce;
    }

    public class EvvetiaOrderResponseTable
    {
        public class Fields
        {
            public long orderId;
            public string orderCode;
            public string salePrice;
            public string freightPrice;
            public string preferential;
            public string payPlatform;
            public List<long> shortage;
        }

        public long status;
        public string msg;
        public Fields fields;
    }
}
