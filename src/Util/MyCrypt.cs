/*
 * Encrypts and decrypts strings with Rijndael in CBC mode. The key is derived on each call from a
 * passphrase, salt, hash name and iteration count through PasswordDeriveBytes. Decrypt only
 * reverses Encrypt when it gets the same passphrase, salt, hash, iterations, IV and key size.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace cc.brirazo.evvetia.Util
{
    public class MyCrypt
    {
        public string Encrypt( string passtext, string passPhrase, string saltV, string hashstring, int Iterations, string initVect, int keysize)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVect);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltV);

            byte[] plainTextBytes = Encoding.UTF8.GetBytes(passtext);


            // The passphrase, the ASCII salt, the named hash and the iteration count together fix
            // the derived key bytes.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashstring, Iterations);

            // keysize is in bits, so 256 asks for 32 key bytes.
            byte[] keyBytes = password.GetBytes(keysize / 8);

            // RijndaelManaged defaults to a 128-bit block with PKCS7 padding, so initVect must
            // ASCII-encode to 16 bytes.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
            MemoryStream memStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // FlushFinalBlock writes the padded last block; memStream.ToArray would miss it if
            // read before this call.
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memStream.ToArray();

            memStream.Close();

            cryptoStream.Close();


            return Convert.ToBase64String(cipherTextBytes);
        }
        public string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);



            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            byte[] keyBytes = password.GetBytes(keySize / 8);


            RijndaelManaged symmetricKey = new RijndaelManaged();

            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            MemoryStream memStream = new MemoryStream(cipherTextBytes);


            CryptoStream cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read);

            // The expression works out to cipherTextBytes.Length + 128, because the -1 and +1
            // cancel. Decrypted text is never longer than its ciphertext, so it fits in this
            // buffer.
            byte[] plainTextBytes = new byte[((cipherTextBytes.Length + 128)) - 1 + 1];

            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
            memStream.Close();

            cryptoStream.Close();

            // Only the decryptedByteCount bytes returned by the one Read call are decoded.
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
    }

}
