/*
 * Builds a specification that selects authentication methods whose Code equals the given code,
 * ignoring case under the current culture.
 */
using System;

using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    public class AuthMethodSpecification
    {
        public static ISpecification<AuthMethod> ByCode(string code)
        {
            return new DirectSpecification<AuthMethod>(
                method => method.Code.Equals(code, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
