/*
 * Builds the membership store's unique indexes through the data-initialization context. Unless
 * told otherwise, it first calls DropAllIndexesEx, then adds unique indexes on application, role
 * and UID-type codes, plus one index over a member's UidCode and UidSerie together.
 */
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;

namespace VallaLio.Business.Membership.Data.Context.Helper
{
    public static class MembershipContextHelper
    {
        /// <summary>
        /// noDrop defaults to false, so a plain call drops indexes before recreating them; passing
        /// true skips that step.
        /// </summary>
        public static void CreateIndexes(IEfDataInitializations context, bool noDrop = false)
        {
            if (!noDrop)
            {
                context.DropAllIndexesEx();
            }

            // Application.
            context.CreateIndexEx<Application>(x => x.Code, true);

            // MEMBER ***************************************************************
            context.CreateIndexEx<Member>(new[] {
                    MemberHelper.Name<Member>(x => x.UidCode),
                    MemberHelper.Name<Member>(x => x.UidSerie)},
                true);

            // Unicidade dos códigos dentro da agregação.
            context.CreateIndexEx<Role>(x => x.Code, true);

            // UIDTYPE ***************************************************************

            // Unicidade dos códigos dentro da agregação.
            context.CreateIndexEx<UidType>(x => x.Code, true);

        }

    }

}
