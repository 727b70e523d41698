namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// Wrapper object the main view model keeps among its cosmetic state.
    /// </summary>
    public class MyDoubleWrapper
    {
    }
}
