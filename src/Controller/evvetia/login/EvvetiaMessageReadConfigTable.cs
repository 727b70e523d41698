namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 消息已读请求的类
    /// </summary>
    class EvvetiaMessageReadConfigTable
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
        /// 消息id
        /// </summary>
        public long messageId;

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
