namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// Holds the V2Ray server the tunnel runs through.
    /// </summary>
    public class V2RayLineTarget
    {
        public V2RayServer Server { get; set; }
    }
}
