/*
 * Builds a query specification that selects applications whose Code equals the given code,
 * ignoring case under the current culture.
 */
using System;

using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.ApplicationContext
{
    public class ApplicationSpecification
    {
        public static ISpecification<Application> ByCode(string code)
        {
            return new DirectSpecification<Application>(
                a => a.Code.Equals(code, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
