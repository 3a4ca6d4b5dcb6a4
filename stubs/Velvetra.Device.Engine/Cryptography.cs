// Replacement of the maker's device SDK (Velvetra.Device.Engine): string encryption with AES (System.Security.Cryptography).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Velvetra.Device.Engine.Unity.Cryptography
{
    public class CryptographyManager
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Velvetra device engine local key"));

        // Base64 of a random IV followed by the AES-CBC cipher of the UTF-8 text.
        public string EncryptString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), aes.IV);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        // The empty string (what a caller gets from a missing file) decrypts to the empty string.
        public string DecryptString(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return string.Empty;
            }
            byte[] data = Convert.FromBase64String(base64);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
