using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 签到历史请求的类
    /// </summary>
    class EvvetiaCheckinHistoryConfigTable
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
        /// 几个月前
        /// </summary>
        public int monthAgo;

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

    /// <summary>
    /// The checkins list and the two counters come separately from the server; neither is computed
    /// from the other here.
    /// </summary>
    internal class EvvetiaCheckinHistoryResponseTable
    {
        public class Fields
        {
            public List<long> checkins;
            public int continuousCheckins;
            public int awardCheckins;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
