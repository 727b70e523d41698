namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 获取未读消息的请求类
    /// </summary>
    class EvvetiaMessageUnreadConfigTable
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

    internal class EvvetiaMessageUnreadResponseTable
    {
        public class Fields
        {
            /// <summary>
            /// 0 when the key is missing, the same as having nothing unread.
            /// </summary>
            public int unread;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
