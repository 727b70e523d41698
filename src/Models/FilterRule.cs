namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// One rule the user added to the filter list, kept in the settings.
    /// </summary>
    public class FilterRule
    {
        public string FilterText { get; set; }
    }
}
