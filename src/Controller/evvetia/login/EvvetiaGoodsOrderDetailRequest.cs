/*
 * Request and response shapes for one order's details. The request names the order by orderId and
 * gives a currency. The response's fields carry the order status and its text, points, a sale
 * price as a string, madeTime, orderLifeMillis and the order code.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    class EvvetiaGoodsOrderDetailConfigTable
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public long userId;

        /// <summary>
        /// token
        /// </summary>
        public string token;

        /// <summary>
        /// 订单Id
        /// </summary>
        public long orderId;

        /// <summary>
        /// 货币类型
        /// </summary>
        public string currency;
        /// <summary>
        /// 时间
        /// </summary>
        public string time;

        /// <summary>
        /// 语言
        /// </summary>
        public string lang;

        /// <summary>
        /// 随机串
        /// </summary>
        public string nonce;
    }

    internal class EvvetiaGoodsOrderDetailResponseTable
    {
        public class GoodProperty
        {
            public string propertyName;
            public string propertyValue;
        }

        /// <summary>
        /// Good carries display text, image and description links, remark, tips, name-value
        /// properties and a count.
        /// </summary>
        public class Good
        {
            public int categoryId;
            public string categoryName;
            public long goodsId;
            public string name;
            public string desc;
            public string descUrl;
            public string imageUrl;
            public string remark;
            public string tips;
            public List<GoodProperty> properties;
            public int count;
        }

        public class Fields
        {
            public long orderId;
            /// <summary>
            /// The order's own status is inside fields, separate from the outer status field, which
            /// is a long.
            /// </summary>
            public int status;
            public string statusInfo;
            public int avaiablePoint;
            public string salePrice;
            public long madeTime;
            public long orderLifeMillis;
            public string orderCode;
        }
        public long status;
        public Fields fields;
    }
}
