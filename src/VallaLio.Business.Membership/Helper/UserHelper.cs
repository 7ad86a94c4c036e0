/*
 * Hashes a password with the lower-cased user name, so "ABC" and "abc" give the same hash.
 */
using VallaLio.Seed.Cryptography;

namespace VallaLio.Business.Membership.Helper
{
    public static class UserHelper
    {
        public static string GetCryptoPass(string userName, string password)
        {
            return Crypto.GetHash(password, userName.ToLower());
        }
    }
}
