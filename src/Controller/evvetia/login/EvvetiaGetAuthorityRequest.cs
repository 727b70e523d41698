namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    /// <summary>
    /// Same fields as EvvetiaAuthorityResultTable.Fields, but port is int here. Keep both in step
    /// when the server shape changes.
    /// </summary>
    public class GetAuthorityInnerFields
    {
        public long expireTime;

        public string token;

        public long flowLimit;

        public long flowCurrent;

        public string ip;

        public int port;

        public string areas;

        public string freeFlowFlag;

        public string appTag;

        public string authKey;

        public string baseTimeStamp;

        public string cpOrderNo;
    }

    internal class EvvetiaGetAuthorityResponseTable
    {
        public int status;
        public string msg;
        public GetAuthorityInnerFields fields;
    }
}
