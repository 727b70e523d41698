/*
 * Response shape for an authority request: status, msg and a fields object with token, expiry,
 * flow counts, ip, port and string settings. GetAuthorityInnerFields holds the same fields but
 * with an int port.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class EvvetiaAuthorityResultTable
    {
        public class Fields
        {
            public string token;
            public long expireTime;
            public long flowLimit;
            public long flowCurrent;
            public string ip;
            public long port;
            public string areas;
            public string freeFlowFlag;
            public string appTag;
            public string authKey;
            public string baseTimeStamp;
            public string cpOrderNo;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}
