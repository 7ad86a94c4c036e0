/*
 * Builds a specification that selects members who have a "LoginPassword.UserName" auth value equal
 * to the given user name.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    public class LoginPasswordAuthMethodSpecification
  
    {
        public static ISpecification<Member> MemberByUserName(string userName)
        {
            // The attribute code must match exactly, but the value ignores case under the current
            // culture, so "Alice" matches "alice"; any one matching entry is enough.
            return new DirectSpecification<Member>(m => m.AuthValues.
                FirstOrDefault(d => d.Attribute.Code.Equals("LoginPassword.UserName")
                && d.Value.Equals(userName,StringComparison.CurrentCultureIgnoreCase))!=null);
        }

    }
}
