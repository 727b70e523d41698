namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 修改账户请求的类
    /// </summary>
    class EvvetiaChangeAccountConfigTable
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string account;

        /// <summary>
        /// 密码
        /// </summary>
        public string password;

        /// <summary>
        /// 登录类型： 账户ID(默认0),
		/// 微博 - WEIBO(1),
		/// QQ用户 - QQ(2),
		/// 微信用户 - WEIXIN(3),
		/// Google - GOOGLE(4),
		/// FaceBook - FACEBOOK(5),
		/// Twitter - TWITTER(6),
		/// Brirazo账户(10);
        /// </summary>
        public int loginType;

        /// <summary>
        /// 要更换的账户
        /// </summary>
        public string newAccount;

        /// <summary>
        /// token
        /// </summary>
        public string token;

        /// <summary>
        /// 语言
        /// </summary>
        public string lang;

        /// <summary>
        /// 用户id
        /// </summary>
        public long userId;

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
