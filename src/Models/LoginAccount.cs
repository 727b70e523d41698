namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// An account as the account list shows it.
    /// </summary>
    public class LoginAccount
    {
        public string DisplayName { get; set; }

        public string ExpireNotification { get; set; }
    }
}
