using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// Field names are the JSON keys, so renaming one changes the request. os is a string here,
    /// while several other requests send it as int.
    /// </summary>
    public class EvvetiaLoginConfigTable
    {
        /// <summary>
        /// 第三方登录获得的openId作为账户，必须
        /// </summary>
        public string openId;

        /// <summary>
        /// 账户名，必须
        /// </summary>
        public string account;

        /// <summary>
        /// 登录类型： 账户ID(默认0),
		/// 微博 - WEIBO(1),
		/// QQ用户 - QQ(2),
		/// 微信用户 - WEIXIN(3),
		/// Google - GOOGLE(4),
		/// FaceBook - FACEBOOK(5),
		/// Twitter - TWITTER(6),
		/// Brirazo账户(10)
        /// 必须
        /// </summary>
        public int loginType;

        /// <summary>
        /// 密码
        /// </summary>
        public string password;

        /// <summary>
        /// 设备码
        /// </summary>
        public string deviceId;

        /// <summary>
        /// mac地址
        /// </summary>
        public string mac;

        /// <summary>
        /// imei码 android
        /// </summary>
        public string imei;

        /// <summary>
        /// udid ios
        /// </summary>
        public string udid;

        /// <summary>
        /// OpenUDID ios
        /// </summary>
        public string openUdid;

        /// <summary>
        /// 登陆用的设备的uuid
        /// </summary>
        public string uuid;

        /// <summary>
        /// 苹果IDFA广告独立标识符，客户端需要传入
        /// </summary>
        public string idfa;

        /// <summary>
        /// 系统标识：0-Android,1-iOS，必须
        /// </summary>
        public string os;

        /// <summary>
        /// 操作系统版本，必须
        /// </summary>
        public string osVersion;

        /// <summary>
        /// 设备型号，必须
        /// </summary>
        public string deviceType;

        /// <summary>
        /// 客户端版本号，必须
        /// </summary>
        public string clientVersion;

        /// <summary>
        /// 客户端推广平台码，包括android的市场名，ios的联盟名等，必须
        /// </summary>
        public string promoPlatformCode;

        /// <summary>
        /// 时间，必须
        /// </summary>
        public string time;

        /// <summary>
        /// 校验和，防止内容在传输过程被篡改，必须
        /// </summary>
        public string verify;

        /// <summary>
        /// 签名，先将完整协议内容进行md5，然后将md5后的结果以秘钥(key)进行aes加密，最后再base64生成签名
        /// </summary>
        public string signature;

        /// <summary>
        /// 设备认证id，在android上制作了unique device证后，客户端登录所需的标识
        /// </summary>
        public string certification;

        /// <summary>
        /// 包名称（android一定要，防止证书伪造）
        /// </summary>
        public string packageName;

        /// <summary>
        /// 语言，必须
        /// </summary>
        public string lang;

        /// <summary>
        /// 分配给第三方sdk的key
        /// </summary>
        public string sdkPartnerKey;

        /// <summary>
        /// 渠道唯一的userId
        /// </summary>
        public string sdkPartnerUserId;

        /// <summary>
        /// 版本类型
        /// 测试版-betaedtion 正式版 edition
        /// </summary>
        public string edition;

        /// <summary>
        /// 随机串，防止盗用会话，必须
        /// </summary>
        public string nonce;

        /// <summary>
        /// userId is a string here, but the login response returns it as long.
        /// </summary>
        public string userId;
    }

    /// <summary>
    /// token and userId from fields have the same names as those carried by the other requests.
    /// </summary>
    internal class EvvetiaLoginResponseTable
    {
        public class AuthorityNickname
        {
            public string qq;
            public string sina;
        }
        public class VipGroup
        {
            public long groupId;
            public string groupName;
            public string start;
            public string end;
        }
        public class Fields
        {
            public string token;
            public string openId;
            /// <summary>
            /// Uses the same loginType codes as the request.
            /// </summary>
            public int loginType;
            public long userId;
            public string lastConnectionTime;
            public string lastCheckInTime;
            public string smsPhone;
            /// <summary>
            /// isVip comes as its own flag; the VIP start and end times stay strings and are not
            /// compared here.
            /// </summary>
            public bool isVip;
            public string vipStartTime;
            public string vipEndTime;
            /// <summary>
            /// Each group has its own start and end, separate from vipStartTime and vipEndTime.
            /// </summary>
            public List<VipGroup> vipGroups;
        }

        public Fields fields;
        public string msg;
        public int status;
    }
}
