/*
 * Request body for a password change: user id, current and new password, token, login type as a
 * string, plus time, lang and nonce.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    public class EvvetiaUpdatePasswordConfigTable {
        public long userId;
        public string password;
        public string newPassword;
        public string token;
        public string loginType;
        public string time;
        public string lang;
        public string nonce;
    }
}
