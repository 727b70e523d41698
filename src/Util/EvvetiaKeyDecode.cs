/*
 * Encrypts and decrypts strings with ClsCrypto, using one fixed key, salt and IV.
 * TotalEvvetiaLineServerConfig passes its decode and encode calls through here.
 */
namespace cc.brirazo.evvetia.Util
{
    /// <summary>
    ///     Summary description for EvvetiaKeyDecode
    /// </summary>
    internal class EvvetiaKeyDecode
    {
        private static string key = "KEY_PLACEHOLDER";
        private static string salt = "SALT_PLACEHOLDER"; // would normally be more random, say 32+ chars
        private static string iv = "IV_PLACEHOLDER16";

        /// <summary>
        /// Any base64 or padding error from ClsCrypto is passed on to the caller, because this
        /// method does not catch it.
        /// </summary>
        public static string decode(string authKey)
        {
            var rijndaelCipher = new ClsCrypto(key, salt, iv);
            return rijndaelCipher.Decrypt(authKey);
        }

        public static string encode(string content)
        {
            var rijndaelCipher = new ClsCrypto(key, salt, iv);
            return rijndaelCipher.Encrypt(content);
        }
    }
}
