/*
 * Declares the code item that identifies the membership subsystem as an application, built on the
 * shared CodeTable base.
 */
using VallaLio.Seed.CodeTable;

namespace VallaLio.Business.Membership.Code.Tables
{
    public class ApplicationTable : CodeTable
    {
        public readonly CodeItem Membership = new CodeItem { Code = "VallaLio.Business.Membership", Name = "Subsistema de Membresia para los Sistemas" };
    }
}
