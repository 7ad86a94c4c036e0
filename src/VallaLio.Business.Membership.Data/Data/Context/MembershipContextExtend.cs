/*
 * Rebuilds indexes through the data-initialization context: unless noDrop is set, all indexes are
 * dropped first, then a two-column index on Member and a one-column index on User are created.
 */
using System.Linq.Expressions;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;

namespace VallaLio.Business.Membership.Data.Context
{
   public static class MembershipContextExtend
    {

       public static void CreateIndexes(this IEfDataInitializations context, bool noDrop = false)
       {
           if (!noDrop)
               context.DropAllIndexesEx();

           // The column names come from lambda expressions, so they follow the properties if these
           // are renamed.
           context.CreateIndexEx<Member>(new[] { MemberHelper.Name<Member>((c => c.UidCode)), MemberHelper.Name<Member>(e => e.UidSerie) }, true);
           context.CreateIndexEx<User>(x => x.UserName, true);

       }
    }
}
