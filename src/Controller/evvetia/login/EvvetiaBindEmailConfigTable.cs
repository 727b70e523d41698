/*
 * Request shape holding the current and new password, the current and new account, openId and
 * loginType, plus token, userId, time, lang and nonce.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class EvvetiaBindEmailConfigTable
    {
        public string password;
        public string newPassword;
        public string openId;
        public string account;
        public string newAccount;
        public long loginType;
        public string token;
        public long userId;
        public string time;
        public string lang;
        public string nonce;
    }
}
