using VallaLio.Seed.CodeTable;

namespace VallaLio.Business.Membership.Code.Tables
{
    /// <summary>
    /// Attribute codes for AuthAttributeDto.AttributeCode. Each one is meant to pair with a method
    /// in AuthMethodTable, and the helpers compare them ignoring case. The Crypto-prefixed codes are
    /// stored forms of the plain key codes, kept as separate attributes.
    /// </summary>
    public class AuthAttributeTable : CodeTable
    {
        public readonly CodeItem UserName = new CodeItem { Code = "UserName", Name = "Nombre de usuario" };

        public readonly CodeItem Password = new CodeItem { Code = "Password", Name = "Clave de acceso" };

        /// <summary>
        /// Holds a value built by UserHelper.GetCryptoPass, while Password holds the value as
        /// entered.
        /// </summary>
        public readonly CodeItem CryptoPass = new CodeItem { Code = "CryptoPass", Name = "Clave cifrada" };

        public readonly CodeItem FacebookKey = new CodeItem { Code = "FacebookKey", Name = "Facebook Key" };

        public readonly CodeItem CryptoFacebookKey = new CodeItem { Code = "CryptoFacebookKey", Name = "Facebook Key cifrada" };

        public readonly CodeItem AppleKey = new CodeItem { Code = "AppleKey", Name = "Apple Key" };

        public readonly CodeItem CryptoAppleKey = new CodeItem { Code = "CryptoAppleKey", Name = "Apple Key cifrada" };

        public readonly CodeItem FacebookUserName = new CodeItem { Code = "FacebookUserName", Name = "Nombre de usuario para autenticación facebook" };

        public readonly CodeItem BriredexUserId = new CodeItem { Code = "BriredexUserId", Name = "Id Usuario de Briredex" };

        public readonly CodeItem CryptoBriredexKey = new CodeItem { Code = "CryptoBriredexKey", Name = "Id Usuario de Briredex cifrado" };
    }
}
