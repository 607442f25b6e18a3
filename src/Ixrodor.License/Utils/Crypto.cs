using System;
using System.IO;
using System.Security.Cryptography;

namespace Ixrodor.License.Utils
{
    /// <summary>
    /// AES encryption of text with a shared secret. The result is Base64 text of: salt, IV, cipher.
    /// </summary>
    public static class Crypto
    {
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            // A new 16-byte salt is made on each call, so the same text and secret give different
            // output. The layout is salt (16), IV (16), then cipher.
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            using (Aes aes = Aes.Create())
            {
                // PBKDF2 with SHA-256 and 1000 rounds gives KeySize / 8 bytes (32 for the default
                // 256-bit key). DecryptStringAES must derive it the same way.
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, salt, 1000, HashAlgorithmName.SHA256, aes.KeySize / 8);
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(plainText);
                    }
                    // The bytes are read only after the CryptoStream is disposed, since disposing
                    // it writes the final padded block.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            byte[] bytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                byte[] salt = bytes.AsSpan(0, 16).ToArray();
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, salt, 1000, HashAlgorithmName.SHA256, aes.KeySize / 8);
                aes.IV = bytes.AsSpan(16, 16).ToArray();
                // The cipher starts at byte 32, after the salt and IV; input shorter than 32 bytes
                // throws.
                using (MemoryStream ms = new MemoryStream(bytes, 32, bytes.Length - 32))
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
