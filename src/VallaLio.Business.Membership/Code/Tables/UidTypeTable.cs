/*
 * Lists the identity document types as readonly code items, each with a code and a display name.
 * Only Dni and Cuit also set a Description, so the other two leave it at its default.
 */
using VallaLio.Seed.CodeTable;

namespace VallaLio.Business.Membership.Code.Tables
{
    public class UidTypeTable : CodeTable
    {
        public readonly CodeItem Dni = new CodeItem { Code = "Dni", Name = "DNI", Description = "Documento nacional de identidad" };
        public readonly CodeItem Other = new CodeItem { Code = "Other", Name = "Otro" };
        public readonly CodeItem Cuit = new CodeItem { Code = "Cuit", Name = "CUIT", Description = "Código único de identificación tributaria" };
        public readonly CodeItem Passport = new CodeItem { Code = "Passport", Name = "Pasaporte" };
    }
}
