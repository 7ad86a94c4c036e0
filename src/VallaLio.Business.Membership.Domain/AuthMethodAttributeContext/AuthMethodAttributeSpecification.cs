/*
 * Builds a specification that matches an attribute only when both its own code and its method's
 * code equal the given values, each compared ignoring case under the current culture.
 */
using System;

using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.AuthMethodAttributeContext
{
    public class AuthMethodAttributeSpecification
    {
        public static ISpecification<AuthMethodAttribute> ByCodeAndMethod(
            string code, string methodCode)
        {
            return new DirectSpecification<AuthMethodAttribute>(attribute =>
                attribute.Code.Equals(code, StringComparison.CurrentCultureIgnoreCase) &&
                attribute.Method.Code.Equals(methodCode, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
