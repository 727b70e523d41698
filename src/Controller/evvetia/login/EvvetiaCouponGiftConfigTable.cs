namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 优惠券赠送请求的类
    /// </summary>
    class EvvetiaCouponGiftConfigTable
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
        /// 优惠券Id
        /// </summary>
        public int couponId;

        /// <summary>
        /// 赠送给的账户
        /// </summary>
        public string give;

        /// <summary>
        /// 登录类型
        /// </summary>
        public int loginType;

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
