/*
 * Request and response shapes for a paged list of orders. The request pages with page and pageSize
 * and gives a currency. Fields returns paging details and orders, each with status, points, a
 * decimal sale price, update time, count and the goods it contains.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaGoodsOrderListConfigTable
    {
        /// <summary>
        /// token
        /// </summary>
        public string token;

        /// <summary>
        /// 用户id
        /// </summary>
        public long userId;

        /// <summary>
        /// 页数
        /// </summary>
        public int page;

        /// <summary>
        /// 页大小
        /// </summary>
        public int pageSize;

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

    internal class EvvetiaGoodsOrderListResponseTable
    {
        /// <summary>
        /// A name-value pair with the same two fields as the order-detail GoodProperty, but
        /// declared as a separate type.
        /// </summary>
        public class GoodProperty
        {
            public string propertyName;
            public string propertyValue;
        }

        public class Good
        {
            public long goodsId;
            public int categoryId;
            public string categoryName;
            public string Name;
            public string desc;
            public string descUrl;
            public string imageUrl;
            public string helpImageUrl;
            /// <summary>
            /// price here, like salePrice on Order, is decimal, while the order-detail response
            /// keeps salePrice as a string.
            /// </summary>
            public decimal price;
            public string remark;
            public string tips;
            public List<GoodProperty> properties;
        }

        public class Order
        {
            public long orderId;
            public string orderCode;
            public int orderStatus;
            public string orderStatusInfo;
            public int avaiablePoint;
            public decimal salePrice;
            public string updateTime;
            public List<Good> goods;
            public int count;
        }

        public class Fields
        {
            /// <summary>
            /// Uses the shared EvvetiaCommonPage paging shape.
            /// </summary>
            public EvvetiaCommonPage page;
            public List<Order> orders;
        }
    }
}
