/*
 * Carries a request's path action and its delay in milliseconds for tracking.
 */
namespace cc.brirazo.evvetia.Controller.evvetia
{
    public class UserActionData
    {
        public string pathAction;
        public double msDelay;
    }
}
