namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 取消下单请求的类
    /// </summary>
    class EvvetiaGoodsOrderCancelConfigTable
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
        /// 订单id
        /// </summary>
        public long orderId;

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
}
