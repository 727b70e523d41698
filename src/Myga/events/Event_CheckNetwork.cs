/*
 * The network check event's payload for EventJson.properties: the smart mode, the ping outcome and
 * the line tested.
 */
namespace cc.brirazo.evvetia.Myga.events
{
    public class Event_CheckNetwork
    {
        public int smart_mode;
        public bool ping_result;
        public string telephony;
        public string line;
        public string port;
        public string line_name;
    }
}
