namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// An entry of the account action list.
    /// </summary>
    public class AccountAction
    {
    }
}
