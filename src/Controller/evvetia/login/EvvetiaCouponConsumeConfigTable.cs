namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 优惠券消费请求的类
    /// </summary>
    class EvvetiaCouponConsumeConfigTable
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public long userId;

        /// <summary>
        /// token
        /// </summary>
        public string token;

        /// <summary>
        /// 优惠券Id
        /// </summary>
        public int couponId;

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
}
