using System;
using System.Security.Cryptography;
using System.Text;

namespace VallaLio.Seed.Cryptography
{
    public static class Crypto
    {
        /// <summary>
        /// One-way salted hash: SHA-256 of salt and value, in Base64.
        /// </summary>
        public static string GetHash(string value, string salt)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + value)));
        }

        /// <summary>
        /// Key derived from a private key under a public key: HMAC-SHA-256, in Base64.
        /// </summary>
        public static string GetCryptoKey(string privateKey, string publicKey)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(publicKey)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(privateKey)));
        }
    }
}
