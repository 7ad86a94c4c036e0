/*
 * Lists the authentication method codes as readonly code items, each with a code and a display
 * name; the UserDto extension helpers match method codes against these ignoring case.
 */
using VallaLio.Seed.CodeTable;

namespace VallaLio.Business.Membership.Code.Tables
{
    public class AuthMethodTable : CodeTable
    {
        public readonly CodeItem LoginPassword = new CodeItem { Code = "LoginPassword", Name = "Login y password" };
        public readonly CodeItem Facebook = new CodeItem { Code = "Facebook", Name = "Facebook" };
        public readonly CodeItem Apple = new CodeItem { Code = "Apple", Name = "Apple" };
        public readonly CodeItem Briredex = new CodeItem { Code = "Briredex", Name = "Briredex" };
    }
}
