/*
 * Request and response shapes with no behaviour: one request whose response returns a coupon list,
 * a paged app-list request with its response, and a request naming one app by appId. Each request
 * carries userId, token, time, lang and nonce, and each response puts status beside a fields
 * object.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaActivityConvertConfigTable
    {
        public long userId;
        public string token;
        public string activeSn;
        public string currency;
        public string time;
        public string lang;
        public string nonce;
    }

    /// <summary>
    /// Coupons reuse EvvetiaCouponListResponseTable.Coupon, so changing that type changes this
    /// response too.
    /// </summary>
    internal class EvvetiaActivityConvertResponseTable
    {
        public class Fields
        {
            public List<EvvetiaCouponListResponseTable.Coupon> coupons;
        }

        public int status;
        public string msg;
        public Fields fields;
    }

    internal class EvvetiaAppflatListConfigTable
    {
        public string token;

        public int position;

        public long userId;

        /// <summary>
        /// page and pageSize select the page; the response returns a position and paging details in
        /// the shared EvvetiaCommonPage shape.
        /// </summary>
        public int page;

        public int pageSize;

        public string time;

        public string lang;

        public string nonce;
    }

    /// <summary>
    /// Unlike most responses here, this one has no msg field.
    /// </summary>
    internal class EvvetiaAppflatListResponseTable
    {
        public class AppInfo
        {
            public string appId;
            public string name;
            public string desc;
            public string iconurl;
            public List<string> imgUrls;
            public decimal mbytes;
            public int rank;
            public int points;
            public string version;
            public string url;
        }

        public class Fields
        {
            public int position;
            public EvvetiaCommonPage page;

            public List<AppInfo> appInfo;
        }
        public Fields fields;
        public int status;
    }

    internal class EvvetiaAppflatNotifySelfConfigTable
    {
        public long userId;
        public string token;
        public string appId;
        public string time;
        public string lang;
        public string nonce;
    }
}
