/*
 * Turns one coupon from the coupon list reply into values the pages can show. The constructor
 * copies the reply fields and converts both times to local DateTime values. It takes fee, duration
 * and unit only when props is present; otherwise they stay 0 and null. GetDiscountLabel gives the
 * number and GetDiscountUnitLabel the matching unit text, so the two are shown together.
 */
using System;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// A coupon as the pages show it, built from one coupon of the coupon list reply. Type 2 takes
    /// an amount off the price; the other types add time, counted in unit.
    /// </summary>
    public class IneCoupon
    {
        public const int COUPON_TYPE_REDUCE_PRICE = 2;

        public long id;
        public string title;
        public int couponType;
        public DateTime startTime;
        public DateTime expireTime;
        public double fee;
        public string duration;
        public string unit;

        public IneCoupon()
        {
        }

        public IneCoupon(EvvetiaCouponListResponseTable.Coupon coupon)
        {
            id = coupon.id;
            title = coupon.title;
            couponType = coupon.couponType;
            startTime = FromEpochMilliseconds(coupon.startTime);
            expireTime = FromEpochMilliseconds(coupon.expireTime);
            if (coupon.props != null)
            {
                fee = coupon.props.fee;
                duration = coupon.props.duration;
                unit = coupon.props.unit;
            }
        }

        /// <summary>
        /// Server times are Unix epoch milliseconds in UTC, shown in local time.
        /// </summary>
        private static DateTime FromEpochMilliseconds(long ms)
        {
            // Example: 86400000 ms is one day past the epoch in UTC, which is then shifted by the
            // machine's offset, giving 08:00 that day at UTC+8.
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);
        }

        public string GetDiscountLabel()
        {
            // A price coupon, or a time coupon without a duration, shows fee with at most two
            // decimals: 10 gives "10" and 3.456 gives "3.46".
            if (couponType == COUPON_TYPE_REDUCE_PRICE || string.IsNullOrEmpty(duration))
            {
                return fee.ToString("0.##");
            }
            return duration;
        }

        public string GetDiscountUnitLabel()
        {
            if (couponType == COUPON_TYPE_REDUCE_PRICE)
            {
                return evvetiaTranslate.GetString("S_Label_RmbPriceUnit");
            }
            // Matching ignores case, so "Month" gives the month label; a null unit is matched as
            // an empty string.
            switch ((unit ?? "").ToLower())
            {
                case "year":
                    return evvetiaTranslate.GetString("S_Label_UnitYear");
                case "month":
                    return evvetiaTranslate.GetString("S_Label_UnitMonth");
                case "day":
                    return evvetiaTranslate.GetString("S_Label_UnitDay");
                case "hour":
                    return evvetiaTranslate.GetString("S_Label_UnitHour");
                case "minute":
                    return evvetiaTranslate.GetString("S_Label_UnitMinute");
                case "second":
                    return evvetiaTranslate.GetString("S_Label_UnitSecond");
                // An unknown unit such as "week" is shown as sent, in its original case; a null
                // unit gives an empty string.
                default:
                    return unit ?? "";
            }
        }
    }
}
