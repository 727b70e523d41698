/*
 * Request and response shapes for a coupon list. The request filters by status and type and pages
 * with pageSize and lastId. The response nests coupons, with their properties, under fields beside
 * total and status.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 优惠券列表请求的类
    /// </summary>
    class EvvetiaCouponListConfigTable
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
        /// 优惠券的状态，0:未使用,10:已使用,20:已过期
        /// </summary>
        public int couponStatus;

        /// <summary>
        /// 优惠券的类型，0-流量优惠券,1-时长优惠券,2-物品优惠券,3-积分优惠券
        /// </summary>
        public int couponType;

        /// <summary>
        /// 分页大小
        /// </summary>
        public int pageSize;

        /// <summary>
        /// 最后一个的id
        /// </summary>
        public long lastId;

        /// <summary>
        /// 货币类型
        /// </summary>
        public string currency;

        /// <summary>
        /// 语言
        /// </summary>
        public string lang;

        /// <summary>
        /// 时间
        /// </summary>
        public string time;

        /// <summary>
        /// 随机串
        /// </summary>
        public string nonce;
    }

    public class EvvetiaCouponListResponseTable
    {
        public class CouponProperties
        {
            public double fee;
            public string desc;
            public double reachedPrice;
            /// <summary>
            /// usableRange appears both here and on Coupon as a list of untyped key-value maps, so
            /// readers must cast the values themselves.
            /// </summary>
            public List<Dictionary<string, object>> usableRange;
            public string origin;
            public string dest;
            public string duration;
            public string unit;
        }

        public class Coupon
        {
            /// <summary>
            /// id is a long, the same type as the request's lastId.
            /// </summary>
            public long id;
            public string title;
            public CouponProperties props;
            public List<Dictionary<string, object>> usableRange;
            public int giftable;
            public int couponType;
            public long startTime;
            public long expireTime;
            public int source;
            //门户券的名字
            public string sourceName;
        }

        public class Fields
        {
            public List<Coupon> coupons;
        }

        public Fields fields;
        /// <summary>
        /// total sits beside fields rather than inside it, and this response has no msg field.
        /// </summary>
        public int total;
        public int status;
    }
}
