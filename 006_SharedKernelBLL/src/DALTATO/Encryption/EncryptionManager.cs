using System;
using System.Security.Cryptography;
using System.Text;

namespace DALTATO.Encryption
{
    /// <summary>
    /// Encrypts values placed in links with AES under a key taken from the application's settings.
    /// </summary>
    public static class EncryptionManager
    {
        /// <summary>
        /// The secret the AES key is derived from (SHA-256); the program sets it from its settings.
        /// </summary>
        public static string Key { get; set; }

        /// <summary>
        /// AES-CBC with a random IV; returns IV and cipher text as URL-safe Base64.
        /// </summary>
        public static string EncryptUrl(string value)
        {
            if (string.IsNullOrEmpty(Key))
            {
                throw new InvalidOperationException("EncryptionManager.Key is not set.");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Key));
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
                byte[] output = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(output, 0);
                cipher.CopyTo(output, aes.IV.Length);
                return Convert.ToBase64String(output).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }
    }
}
