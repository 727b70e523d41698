/*
 * The app start event's payload for EventJson.properties; it has public fields only and no logic.
 */
namespace cc.brirazo.evvetia.Myga.events
{
    public class Event_AppStart
    {
        public bool is_first_time;
        public string manufacturer;
        public string model;
        public string ip;
        public string promo_platform_code;
    }
}
