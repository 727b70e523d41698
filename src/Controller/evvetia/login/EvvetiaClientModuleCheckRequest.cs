using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// 拉取iOS模块功能配置的请求类
    /// </summary>
    class EvvetiaClientModuleCheckConfigTable
    {
        /// <summary>
        /// 推广平台码
        /// </summary>
        public string promoPlatformCode;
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
    /// fields.open is null when the server omits it, so check it before use.
    /// </summary>
    internal class EvvetiaClientModuleCheckResponseTable
    {
        public class Fields
        {
            public List<string> open;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
