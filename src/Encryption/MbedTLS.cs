namespace cc.brirazo.evvetia.Encryption
{
    /// <summary>
    /// The digests the client needs. They come from the framework's managed code, so no native
    /// library has to be loaded.
    /// </summary>
    public static class MbedTLS
    {
        /// <summary>
        /// Kept for the start-up order; with managed digests there is nothing to load.
        /// </summary>
        public static void Init()
        {
        }

        public static byte[] MD5(byte[] input)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(input);
            }
        }
    }
}
