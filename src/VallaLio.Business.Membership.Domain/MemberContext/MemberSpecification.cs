/*
 * Builds member specifications by uid, by uid code and serie, or by email. Every string comparison
 * here ignores case under the current culture.
 */
using System;

using VallaLio.Business.Membership.Helper;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.MemberContext
{
    public class MemberSpecification
    {
        public static ISpecification<Member> MemberByUid(string uid)
        {
            string code, serie;
            // UidHelper.Decode splits the uid into a code and a serie, which are then matched
            // against the member's UidCode and UidSerie by MemberByUidCodeSerie.
            UidHelper.Decode(uid, out code, out serie);
            return MemberByUidCodeSerie(code, serie);
        }

        public static ISpecification<Member> MemberByUidCodeSerie(string code, string serie)
        {
            return new DirectSpecification<Member>(
                m => m.UidCode.Equals(code, StringComparison.CurrentCultureIgnoreCase) &&
                m.UidSerie.Equals(serie, StringComparison.CurrentCultureIgnoreCase));
        }

        public static ISpecification<Member> MemberByEmail(string email)
        {
            return new DirectSpecification<Member>(
                m => m.Email.Equals(email, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
