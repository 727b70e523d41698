/*
 * The payload for the end of a VPN connection, with line details, a status and a message, for
 * EventJson.properties.
 */
namespace cc.brirazo.evvetia.Myga.events
{
    public class Event_EndConnectVPN
    {
        public int smart_mode;
        public string code;
        public string OperatorName;
        public string mcc;
        public string mnc;
        public string line;
        public string port;
        public string line_name;
        public int status;
        public string msg;
    }
}
