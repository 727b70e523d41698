using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 更新消息状态请求的类
    /// </summary>
    class EvvetiaMessageUpdateStatusTable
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
        /// 0-Android,1-iOS
        /// </summary>
        public string os;

        /// <summary>
        /// 消息id集合
        /// </summary>
        public List<long> messageIds;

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
