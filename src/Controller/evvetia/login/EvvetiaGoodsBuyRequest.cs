/*
 * Request and response shapes for buying goods. The request lists GoodsTable items with count,
 * category, remark and string properties. The response returns the order id and code, a sale price
 * as a string and a list of shortage ids.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class GoodsTable
    {
        public long goodsId;
        public int count;
        public long categoryId;
        public string remark;
        public Dictionary<string, string> properties;
    }

    internal class EvvetiaGoodsBuyConfigTable
    {
        public long userId;
        public string token;
        public int avaiablePoint;
        public List<GoodsTable> goods;
        public string time;
        public string lang;
        public string nonce;
    }

    internal class EvvetiaGoodsBuyResponseTable
    {
        public class Fields
        {
            public long orderid;
            public string orderCode;
            public string salePrice;
            public List<long> shortage;
        }
        public int status;
        public string msg;
        public Fields fields;
    }
}
