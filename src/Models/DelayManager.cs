namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// Rates the answers of one round of delay tests over the lines. A failed probe is reported
    /// as 500 ms and rates as a timeout. Lines are ranked by their Delay (GetFastestServers).
    /// </summary>
    public class DelayManager
    {
        public enum DelayStatus
        {
            eDelayUnknown,
            eDelayWaiting,
            eDelayTimeout,
            eDelayWeak,
            eDelayMedium,
            eDelayStrong
        }

        private const long STRONG_DELAY_MS = 150;
        private const long MEDIUM_DELAY_MS = 300;
        private const long TIMEOUT_DELAY_MS = 500;

        /// <summary>
        /// count is the number of lines tested in this round; each is rated on its own.
        /// </summary>
        public DelayManager(int count)
        {
        }

        /// <summary>
        /// Called once per line when its test ends, from any thread.
        /// </summary>
        public DelayStatus OnFeedback(long delay)
        {
            if (delay >= TIMEOUT_DELAY_MS || delay < 0)
            {
                return DelayStatus.eDelayTimeout;
            }
            if (delay <= STRONG_DELAY_MS)
            {
                return DelayStatus.eDelayStrong;
            }
            if (delay <= MEDIUM_DELAY_MS)
            {
                return DelayStatus.eDelayMedium;
            }
            return DelayStatus.eDelayWeak;
        }
    }
}
