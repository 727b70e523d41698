/*
 * Request and response shapes for a paged goods list in one category, with a price helper on each
 * good. Good carries its prices as strings, SKUs with double prices, properties and tags.
 * GetOneMonthCost parses originalPrice with the invariant culture and divides it by monthFromTag.
 * It then uses getDecimalCount on both numbers to cut the result to no more decimals than the
 * price had.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaGoodsGoodsListConfigTable
    {
        public int page;
        public int pageSize;
        public long categoryId;
        public string currency;
        public string time;
        public string lang;
        public string os;
        public string nonce;
    }

    public class EvvetiaGoodsGoodsListResponseTable
    {

        public class GoodProperty
        {
            public long id;
            public string propertyType;
            public string propertyName;
            public string propertyValue;
        }

        public class Skue
        {
            public long id;
            public string propIds;
            public long inventory;
            public double originalPrice;
            public double discountPrice;
        }

        public class Tag
        {
            public long id;
            public string title;
            public string titleImageUrl;
            public string headImageUrl;
            public string desc;
            public long type;
        }

        public class Good
        {
            public string originalPrice;
            public long goodsId;
            public string bigImageUrl;
            public string discountPrice;
            public int count;
            public string payPlatform;
            public string categoryName;
            public List<Skue> skues;
            public bool sale;
            public bool removed;
            public long goodsTypeId;
            public string descUrl;
            public string imageUrl;
            public int goodsLv;
            public string name;
            public int avaiablePoint;
            public string goodsCode;
            public int categoryId;
            public List<GoodProperty> properties;
            public string desc;
            public List<Tag> tags;

            /// <summary>
            /// Divisor for GetOneMonthCost; a value at or below 0.0001 makes that method return 0.
            /// </summary>
            public double monthFromTag;

            public double GetMonthCount()
            {
                return this.monthFromTag;
            }

            /// <summary>
            /// Counts digits after '.' in the invariant ToString form, whose decimal mark is '.'.
            /// </summary>
            private int getDecimalCount(double value)
            {
                var s = value.ToString(CultureInfo.InvariantCulture) ?? "";
                var index = s.IndexOf(".");
                if (index < 0)
                {
                    return 0;
                }
                // For example, "12.345" has '.' at index 2 in a string of length 6, giving 3; "30"
                // has no '.' and gives 0.
                return s.Length - index - 1;
            }

            public double GetOneMonthCost()
            {
                // Zero, negative and tiny month counts skip the division and yield 0.
                if (monthFromTag > 0.0001)
                {
                    // originalPrice must use '.' as its decimal mark, since it is parsed with the
                    // invariant culture.
                    var originPrice = Convert.ToDouble(this.originalPrice, CultureInfo.InvariantCulture) / this.monthFromTag;
                    var originPriceDecimalCount = getDecimalCount(Convert.ToDouble(this.originalPrice, CultureInfo.InvariantCulture));
                    var perMonthPriceDecimalCount = getDecimalCount(originPrice);
                    if(perMonthPriceDecimalCount > originPriceDecimalCount) {
                        var tempStr = (originPrice.ToString(CultureInfo.InvariantCulture) ?? "");
                        // Dropping trailing characters truncates rather than rounds. For example,
                        // originalPrice 19.9 over 2 months gives 9.95, which has two decimals
                        // against one, so one character is cut and 9.9 is returned.
                        tempStr = tempStr.Substring(0, tempStr.Length - (perMonthPriceDecimalCount - originPriceDecimalCount));

                        originPrice = Convert.ToDouble(tempStr, CultureInfo.InvariantCulture);
                    }

                    return originPrice;
                }
                return 0;
            }

            /// <summary>
            /// A WPF image held beside the data for display; the price logic does not use it.
            /// </summary>
            public System.Windows.Media.Imaging.BitmapImage evvetia_TitleImage;
        }

        public class Fields
        {
            public EvvetiaCommonPage page;
            public List<Good> goods;
        }

        public int status;
        public Fields fields;
    }
}
