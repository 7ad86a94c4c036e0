/*
 * Builds a specification selecting users of a given member within one application, matching the
 * application code ignoring case and the member id exactly.
 */
using System;

using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;


namespace VallaLio.Business.Membership.Domain.UserContext
{
    public class UserSpecification
    {
        public static ISpecification<User> UserByMember(string appCode, Guid memberId)
        {
            return new DirectSpecification<User>(
                u => u.Application.Code.Equals(appCode, StringComparison.CurrentCultureIgnoreCase) &&
                u.Member.Id == memberId);
        }
    }
}
