namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// The "auto" entry of a server group: a pseudo line that stands for the fastest line of
    /// ParentGroup.
    /// </summary>
    public class IneServerGroupAuto : IneServer
    {
        public IneServerGroup ParentGroup { get; set; }
    }
}
