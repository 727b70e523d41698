/*
 * Reply holding a status, a message and a root category id.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login {
    class EvvetiaRootCategoryResponseTable {
      
        public int status;
        public string msg;
        public Fields fields;

        public class Fields
        {
            public int rootCategoryId;
        }
    }
}
