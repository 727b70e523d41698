using System;
using System.Security.Cryptography;
using System.Text;


namespace cc.brirazo.evvetia.Util
{
    public class ClsCrypto
    {
        private readonly Aes myRijndael = Aes.Create();
        private int iterations;
        private byte[] salt;

        public ClsCrypto(string strPassword, string strSalt, string strIV, int keySize = 256)
        {
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.BlockSize = 128;
            myRijndael.KeySize = keySize;

            // The IV bytes must number exactly 16 to match the 128-bit block, or setting IV
            // throws.
            var iv = Encoding.ASCII.GetBytes(strIV);
            myRijndael.IV = iv;
            myRijndael.Padding = PaddingMode.PKCS7;
            myRijndael.Mode = CipherMode.CBC;

            // Iterations and salt must be set before GenerateKey runs, because it reads both
            // fields.
            iterations = 100;
            salt = Encoding.ASCII.GetBytes(strSalt);
            myRijndael.Key = GenerateKey(strPassword);
        }

        /// <summary>
        ///     Encrypts a clear text string into a base64  encoded string
        /// </summary>
        /// <param name="strPlainText">string to encrypt</param>
        /// <returns>base64 encpyted string</returns>
        public string Encrypt(string strPlainText)
        {
            try
            {
                var iData = new UTF8Encoding().GetBytes(strPlainText);
                var iEnrypt = myRijndael.CreateEncryptor().TransformFinalBlock(iData, 0, iData.Length);
                return Convert.ToBase64String(iEnrypt);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public byte[] DecryptToBuffer(string encryptedText)
        {
            var expectedTextLength = encryptedText.Length;
            // Restores stripped Base64 padding: a length of 22 leaves remainder 2, so "==" makes
            // 24. A remainder of 1 is never valid Base64 and FromBase64String throws.
            var reminder = expectedTextLength % 4;
            if (reminder > 0)
            {
                encryptedText += new string('=', 4 - reminder);
            }

            var encrypted = Convert.FromBase64String(encryptedText);
            // A wrong key or corrupt data throws here, and the exception is not caught.
            var plain = myRijndael.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
            return plain;
        }

        public string Decrypt(string encryptedText)
        {
            var plain = DecryptToBuffer(encryptedText);
            return Encoding.UTF8.GetString(plain);
        } 

        /// <summary>
        ///     Converts a hex string to a byte array
        /// </summary>
        /// <param name="strHex">hex string to convert to byte array</param>
        /// <returns>byte array of the functions input</returns>
        public static byte[] HexStringToByteArray(string strHex)
        {
            var bytes = new byte[strHex.Length/2];
            for (var i = 0; i <= strHex.Length - 1; i += 2)
            {
                bytes[i/2] = Convert.ToByte(Convert.ToInt32(strHex.Substring(i, 2), 16));
            }
            return bytes;
        }

        /// <summary>
        ///     Helper function to Create a hash key from a password and then converts to an array of bytes
        /// </summary>
        /// <param name="strPassword">Password to use as base for Creating the key</param>
        /// <returns>byte array of the key</returns>
        private byte[] GenerateKey(string strPassword)
        {
            var rfc = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(strPassword), salt, iterations);
            // This is always 32 bytes, an AES-256 key.
            return rfc.GetBytes(32);
        }
    }
}
