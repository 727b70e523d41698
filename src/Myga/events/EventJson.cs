namespace cc.brirazo.evvetia.Myga.events
{
    /// <summary>
    /// An analytics event; properties holds one of the Event_* classes.
    /// </summary>
    public class EventJson
    {
        public object properties;
    }
}
