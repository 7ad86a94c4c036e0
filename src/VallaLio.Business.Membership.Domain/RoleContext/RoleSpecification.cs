/*
 * Builds reusable role filters, each a DirectSpecification wrapping a lambda expression, that
 * select roles by their application's code, by having no application, or by a role code within one
 * of those scopes. Every code comparison ignores case under the current culture.
 */
using System;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Business.Membership.Domain.ApplicationContext;

namespace VallaLio.Business.Membership.Domain.RoleContext
{
    public class RoleSpecification
    {
        public static ISpecification<Role> RolesByApplication(string appCode)
        {
            return new DirectSpecification<Role>(r => r.Application.Code.Equals(appCode, StringComparison.CurrentCultureIgnoreCase));
        }

        public static ISpecification<Role> RolesByNoApplication()
        {
            return new DirectSpecification<Role>(r => r.Application == null);
        }

        public static ISpecification<Role> RolesByApplicationAndGlobals(string appCode)
        {
            // Roles with no application also pass, so with appCode "crm" both roles of application
            // "CRM" and roles with no application match.
            return new DirectSpecification<Role>(r => (r.Application == null) || (r.Application.Code.Equals(appCode, StringComparison.CurrentCultureIgnoreCase)));
        }

        public static ISpecification<Role> RoleByApplication(string roleCode, string appCode)
        {
            return new DirectSpecification<Role>(r => r.Application.Code.Equals(appCode, StringComparison.CurrentCultureIgnoreCase) && r.Code.Equals(roleCode, StringComparison.CurrentCultureIgnoreCase));
        }

        public static ISpecification<Role> RoleByNoApplication(string roleCode)
        {
            // Only role-code matches among roles without an application.
            return new DirectSpecification<Role>(r => r.Application == null && r.Code.Equals(roleCode, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
