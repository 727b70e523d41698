/*
 * Reply to a payment verification: a status code and a message.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    public class EvvetiaPayVerifyResponseTable {
      
        public long status;
        public string msg;
    }
}
