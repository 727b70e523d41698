/*
 * Reply carrying the client ids and public keys used to set up payment, with a long status and a
 * message.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    class EvvetiaPayResourceResponseTable {
       
        public long status;
        public string msg;
        public Fields fields;

        public class Fields
        {
            public string clientId;
            public string appId;
            public string googlePublicKey;
            public string publishKey;
        }
    }
}
