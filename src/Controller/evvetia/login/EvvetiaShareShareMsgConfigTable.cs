/*
 * Request body asking for share messages, with user id, token, time, lang and nonce.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    class EvvetiaShareShareMsgConfigTable {
        public long userId;
        public string token;

        public string time;
        public string lang;
        public string nonce;
    }
}
