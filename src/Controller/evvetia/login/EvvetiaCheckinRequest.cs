namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 签到请求的类
    /// </summary>
    class EvvetiaCheckinConfigTable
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
        /// lang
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

    internal class EvvetiaCheckinResponseTable
    {
        public class Fields
        {
            /// <summary>
            /// Kept as long because a millisecond count passes the int range after about 24.8 days.
            /// </summary>
            public long nextCheckinMillis;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
