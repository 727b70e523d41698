/*
 * Request body for reporting a share: session token, user id and share channel, plus time, lang
 * and nonce.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    internal class EvvetiaShareShareConfigTable {
        public string token;
        public long userId;
        public int channel; //1：邮件分享 2：facebook分享3：twitter分享 4：Google+分享 5：邀请码分享

        public string time;
        public string lang;
        public string nonce;
    }
}
