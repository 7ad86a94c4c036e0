/*
 * Reads and creates roles through the role data view of a shared IDataContext. A role either
 * belongs to an application or has none, which makes it global. Lookups are built from private
 * specifications that filter on that link, with codes matched case-insensitively. NewRole builds a
 * role and checks that its application exists. AddRole also stores the role and applies changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Seed.ExceptionHandling;
using VallaLio.Seed.NLayer.Data;
using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.RoleContext {
    public class RoleService {
        private readonly IDataContext context;

        public RoleService(IDataContext context) {
            this.context = context;
        }

        /// <summary>
        /// A view is fetched from the context on each access; nothing is cached.
        /// </summary>
        private IDataView<Role, int> DataView { get { return GetDataView(context); } }

        /// <summary>
        /// Static so code holding only a context can reach the role view.
        /// </summary>
        public static IDataView<Role, int> GetDataView(IDataContext context) { return context.GetView<Role, int>(); }

        public Role GetRole(int id) { return DataView.Get(id); }

        /// <summary>
        /// Returns null when no role has this code; the match ignores case and spans every
        /// application.
        /// </summary>
        public Role GetRole(string code) {
            return DataView.Query(
                                  role => role.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase)).
                            FirstOrDefault();
        }

        /// <summary>
        /// Global roles only, those whose Application is null.
        /// </summary>
        public IEnumerable<Role> GetRolesNoApp() { return DataView.Query(Specification.RolesByNoApplication()); }

        public IEnumerable<Role> GetRolesByApp(string appCode) { return DataView.Query(Specification.RolesByApplication(appCode)); }

        /// <summary>
        /// Roles of the given application plus all global roles.
        /// </summary>
        public IEnumerable<Role> GetRolesByAppAndGlobals(string appCode) { return DataView.Query(Specification.RolesByApplicationAndGlobals(appCode)); }

        /// <summary>
        /// With no appCode only global roles are searched, so a role of the same code inside an
        /// application does not count.
        /// </summary>
        public Boolean ExistsRole(String roleCode, String appCode = null) {
            if (appCode != null) { return DataView.Query(Specification.RoleByApplication(roleCode, appCode)).Any(); }
            return DataView.Query(Specification.RoleByNoApplication(roleCode)).Any();
        }

        /// <summary>
        /// Builds a role without storing it. A non-null appCode must name an existing application
        /// or AppException is thrown.
        /// </summary>
        public Role NewRole(String roleCode, String roleName, String roleDescription, String appCode = null) {
            Role role = new Role { Code = roleCode, Name = roleName, Description = roleDescription };
            if (appCode != null) {
                ApplicationService applicationService = new ApplicationService(context);
                Application app = applicationService.GetApplication(appCode);
                if (app == null) { throw new AppException($"[{appCode}] no es una Aplicación válida.", "InvalidApplication", null); }
                role.Application = app;
            }
            // Identity is generated after the application check, so an invalid appCode throws
            // before any id is made.
            role.GenerateNewIdentity();
            return role;
        }

        /// <summary>
        /// Throws before adding anything if appCode is invalid.
        /// </summary>
        public Role AddRole(String roleCode, String roleName, String roleDescription, String appCode = null) {
            Role role = NewRole(roleCode, roleName, roleDescription, appCode);
            DataView.Add(role);
            context.ApplyChanges();
            return role;
        }

        private static class Specification {
            public static ISpecification<Role> RolesByApplication(string appCode) { return new DirectSpecification<Role>(r => r.Application.Code.Equals(appCode, StringComparison.InvariantCultureIgnoreCase)); }

            public static ISpecification<Role> RolesByNoApplication() { return new DirectSpecification<Role>(r => r.Application == null); }

            /// <summary>
            /// The null check comes first, so global roles match before Application.Code is
            /// compared.
            /// </summary>
            public static ISpecification<Role> RolesByApplicationAndGlobals(string appCode) { return new DirectSpecification<Role>(r => r.Application == null || r.Application.Code.Equals(appCode, StringComparison.InvariantCultureIgnoreCase)); }

            public static ISpecification<Role> RoleByApplication(String roleCode, String appCode) { return new DirectSpecification<Role>(r => r.Application.Code.Equals(appCode, StringComparison.InvariantCultureIgnoreCase) && r.Code.Equals(roleCode, StringComparison.InvariantCultureIgnoreCase)); }

            public static ISpecification<Role> RoleByNoApplication(String roleCode) { return new DirectSpecification<Role>(r => r.Application == null && r.Code.Equals(roleCode, StringComparison.InvariantCultureIgnoreCase)); }
        }
    }
}
