/*
 * Seeds the membership database with reference rows: one UidType for each code constant and the
 * Membership application, each upserted by its Code so repeated runs update rather than duplicate
 * them, with every change saved in one call at the end.
 */
using System.Data.Entity.Migrations;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;

namespace VallaLio.Business.Membership.Data.Context
{
    public static class MembershipContextCoreInitializer
    {
        public static void Seed(MembershipContext context)
        {
            foreach (var codeItem in CodeConst.UidType.Values())
            {
                // AddOrUpdate matches existing rows on Code alone, so a constant whose Code
                // changes inserts a new row instead of renaming the old one.
                context.UidType.AddOrUpdate(r => r.Code, new UidType
                {
                    Code = codeItem.Code,
                    Description = codeItem.Description,
                    Name = codeItem.Name
                });
            }

            // APPLICATIONS
            var membership = new Application
            {
                Code = CodeConst.Application.Membership.Code,
                Name = CodeConst.Application.Membership.Name,
                Description = CodeConst.Application.Membership.Description
            };

            context.Application.AddOrUpdate(app => app.Code, membership);

            context.SaveChanges();
        }
    }
}
