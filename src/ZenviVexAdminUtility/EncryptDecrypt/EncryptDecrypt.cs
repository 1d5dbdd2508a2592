using System;
using System.Security.Cryptography;
using System.Text;

namespace ZenviVexAdminUtility.EncryptDecrypt
{
    /// <summary>
    /// AES-256 in CBC mode, with the key and the initialization vector derived from the caller's
    /// secret. The vector is fixed per secret, which keeps the output the same for the same input.
    /// </summary>
    public class EncryptDecrypt : IEncrypDecrypt
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;

        public EncryptDecrypt(string secret)
        {
            byte[] hash = SHA512.HashData(Encoding.UTF8.GetBytes(secret));
            _key = hash[..32];
            _iv = hash[32..48];
        }

        public string Encrypt(string value)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), _iv));
            }
        }

        public string Decrypt(string value)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(value), _iv));
            }
        }
    }
}
