/*
 * Reply with share messages. It holds status and message, plus fields containing a plain string
 * list and a list of Info entries, each with target, title, image links, content and URL.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login {
    internal class EvvetiaShareShareMsgResponseTable {
      
        public int status;
        public string msg;
        public Fields fields;

        public class Info
        {
            public string target;
            public string title;

            public string imgUrl;

            public string bigImgUrl;

            public string content;

            public string url;

        }
        public class Fields
        {
            public List<string> list;
            public List<Info> info;
        }
    }
}
