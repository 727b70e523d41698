/*
 * Response shape listing pay metadata entries, each with a platform, ratio, extra and note as
 * strings; status is a long.
 */
using System.Collections.Generic;
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class EvvetiaPayExtraResponseTable
    {

        public class MetaData
        {
            public string payPlatform;
            public string ratio;
            public string extra;
            public string note;
        }

        public class Fields
        {
            public List<MetaData> payMetadata;
        }

        public long status;
        public Fields fields;
    }
}
