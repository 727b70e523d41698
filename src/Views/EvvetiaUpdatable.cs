namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// A row of the lines lists whose bindings are refreshed by hand.
    /// </summary>
    public interface EvvetiaUpdatable
    {
        void UpdateBindings();
    }
}
