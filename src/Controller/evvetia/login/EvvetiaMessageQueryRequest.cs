using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 获取消息内容请求的类
    /// </summary>
    class EvvetiaMessageQueryConfigTable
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
        /// 消息类型：0-消息列表，1-系统新闻消息
        /// </summary>
        public int type;

        /// <summary>
        /// 0-Android,1-iOS
        /// </summary>
        public string os;

        /// <summary>
        /// 页
        /// </summary>
        public int page;

        /// <summary>
        /// 页大小
        /// </summary>
        public int pageSize;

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

    /// <summary>
    /// Messages are paged through fields.page.
    /// </summary>
    public class EvvetiaMessageQueryResponseTable
    {
        public class Message
        {
            /// <summary>
            /// This is the id the read request sends back.
            /// </summary>
            public long messageId;
            public string title;
            public string content;
            public string url;
            public string createTime;

            /// <summary>
            /// read is an int flag, 0 when absent.
            /// </summary>
            public int read;
            /// <summary>
            /// This is filled only when the JSON has a matching evvetia_type key; otherwise it is 0.
            /// </summary>
            public int evvetia_type;
        }

        public class Fields
        {
            public EvvetiaCommonPage page;
            public List<Message> list;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
