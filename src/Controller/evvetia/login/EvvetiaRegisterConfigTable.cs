/*
 * Request body for account registration: credentials, SMS code and login type, plus the time, lang
 * and nonce fields.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    public class EvvetiaRegisterConfigTable {
        public string account;
        public string password;
        public string smsCode;
        public int loginType;

        public string time;
        public string lang;
        public string nonce;
    }
}
