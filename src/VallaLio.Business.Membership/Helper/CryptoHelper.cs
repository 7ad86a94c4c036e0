/*
 * Passes a secret and a second string to Crypto.GetCryptoKey, lowercasing the user name for
 * passwords or using a fixed constant when no second string is given.
 */
using VallaLio.Seed.Cryptography;

namespace VallaLio.Business.Membership.Helper
{
    public static class CryptoHelper
    {
        const string DefaultPublicKey = "Public-Key";

        public static string GetCryptoPass(string password, string userName)
        {
            // Lowercasing means differently cased user names give the same result; a null userName
            // throws here.
            var normalizedUserName = userName.ToLower();
            return Crypto.GetCryptoKey(password, normalizedUserName);
        }

        public static string GetCryptoKey(string privateKey)
        {
            // Every caller of this overload shares the same constant second argument.
            return Crypto.GetCryptoKey(privateKey, DefaultPublicKey);
        }

        public static string GetCryptoKey(string privateKey, string publicKey)
        {
            return Crypto.GetCryptoKey(privateKey, publicKey);
        }
    }
}
