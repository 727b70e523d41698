namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 检查客户端版本的请求类
    /// </summary>
    class EvvetiaClientVersionCheckConfigTable
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string userId;

        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string clientVersion;

        /// <summary>
        /// 0-Android,1-iOS
        /// </summary>
        public int os;

        /// <summary>
        /// 时间
        /// </summary>
        public string time;

        /// <summary>
        /// 客户端语种
        /// </summary>
        public string lang;

        /// <summary>
        /// 随机串
        /// </summary>
        public string nonce;
    }

    /// <summary>
    /// fields is null when absent, leaving enforce and url unread.
    /// </summary>
    internal class EvvetiaClientVersionCheckResponseTable
    {
        public class Fields
        {
            public bool enforce;
            public string url;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
