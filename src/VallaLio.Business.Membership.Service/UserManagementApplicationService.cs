/*
 * Implements the user-management contract by handing each call to a domain service for users,
 * members, roles, applications, auth methods or their attributes, each built over a data context
 * from ServiceHelper.CreateDataContext. Users and members come back as UserInfo through
 * ServiceHelper's mapping methods, while roles and identification types are converted by an
 * adapter from TypeAdapterFactory. Add and toggle operations forward their arguments unchanged,
 * and existence checks return the service's answer or test a lookup against null. The class has no
 * fields, so its methods can be called in any order and keep nothing between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Domain.AuthMethodAttributeContext;
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.MemberUserAttributeContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Service.Helper;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Seed.Adapter;

namespace VallaLio.Business.Membership.Service
{
    /// <summary>
    /// Every operation opens its own data context, so no call shares state or a transaction with
    /// another.
    /// </summary>
    public class UserManagementApplicationService : IUserManagementApplicationService
    {
        public UserInfo AddUser(UserInfo userInfo)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // Maps the user entity returned by the service, not the incoming DTO, so fields the
            // service sets appear in the result.
            return ServiceHelper.UserToUserInfo(userService.AddUser(userInfo));
        }

        public void DeactivateUser(UserInfo user)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // Only user.Id is read, so any other field in the UserInfo is ignored. A null user
            // fails here, after the context and service have already been created.
            userService.DeactivateUser(user.Id);
        }

        public void ActivateUser(UserInfo user)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // Like DeactivateUser, this uses only the Id carried by the UserInfo.
            userService.ActivateUser(user.Id);
        }

        public UserInfo ModifyUser(UserInfo userInfo)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // The result comes from the entity that ModifyUser returns, so it shows the stored
            // values rather than echoing userInfo back.
            return ServiceHelper.UserToUserInfo(userService.ModifyUser(userInfo));
        }

        public UserInfo GetMember(AuthMethodData authMethodData)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var memberService = new MemberService(dataContext);

            // Returns null when no member matches. The user lookups below instead throw when
            // nothing is found, because UserToUserInfo reads user.Id without checking.
            return ServiceHelper.MemberToUserInfo(memberService.GetMember(authMethodData));
        }

        public UserInfo GetUserByEmail(string appCode, string email)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // The lookup is scoped to appCode, unlike GetMemberByEmail, which searches members
            // with no application code.
            return ServiceHelper.UserToUserInfo(userService.GetUserByEmail(appCode, email));

        }

        public UserInfo GetUserByUid(string appCode, string uid)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // The uid string goes to the service as a single value, with the same application
            // scoping as GetUserByEmail.
            return ServiceHelper.UserToUserInfo(userService.GetUserByUid(appCode, uid));
        }

        /// <summary>
        /// The contract publishes this overload as GetUserByMember and the AuthMethodData overload
        /// as GetUserByAuthMethod, because a service contract needs a distinct name for each
        /// operation.
        /// </summary>
        public UserInfo GetUser(string appCode, Guid memberId)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            return ServiceHelper.UserToUserInfo(userService.GetUser(appCode, memberId));
        }

        public UserInfo GetUser(string appCode, AuthMethodData authMethodData)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            // Unlike GetMember, this lookup by authentication data is limited to the given
            // application.
            return ServiceHelper.UserToUserInfo(userService.GetUser(appCode, authMethodData));
        }

        public UserInfo GetUser(Guid userId)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);

            return ServiceHelper.UserToUserInfo(userService.GetUser(userId));
        }

        public UserInfo GetMemberByEmail(string email)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var memberService = new MemberService(dataContext);

            // Mapping goes through MemberToUserInfo, so the result holds member data rather than a
            // user of some application.
            return ServiceHelper.MemberToUserInfo(memberService.GetMemberByEmail(email));
        }

        public UserInfo GetMemberByUid(string uid)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var memberService = new MemberService(dataContext);

            return ServiceHelper.MemberToUserInfo(memberService.GetMemberByUid(uid));
        }

        /// <summary>
        /// When includeGlobals is true, the result also includes roles that belong to no
        /// application.
        /// </summary>
        public IEnumerable<RoleInfo> GetRoles(string appCode, bool includeGlobals = false)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var roleService = new RoleService(dataContext);
            // A single adapter instance is captured by the lambdas below and reused for every role
            // in the sequence.
            var adapter = TypeAdapterFactory.CreateTypeAdapter();

            if (includeGlobals)
            {
                // The Select is deferred, so roles are mapped only when the caller enumerates the
                // result, and the data context must still be usable at that point.
                return roleService.GetRolesByAppAndGlobals(appCode).Select(role => GetRoleInfoFromRole(role, adapter));
            }
            // Without includeGlobals, only the roles bound to appCode are queried. This result is
            // also deferred, just like the branch above.
            return roleService.GetRolesByApp(appCode).Select(role => GetRoleInfoFromRole(role, adapter));
        }

        public void AddApplication(string appCode, string appName, string appDescription)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var applicationService = new ApplicationService(dataContext);

            // The three values are forwarded unchanged, and any rule on duplicate codes is left to
            // ApplicationService.
            applicationService.AddApplication(appCode, appName, appDescription);
        }

        /// <summary>
        /// True only if GetApplication finds a record for appCode.
        /// </summary>
        public bool ExistsApplication(string appCode)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var applicationService = new ApplicationService(dataContext);

            // Existence is derived from a full lookup, so a found application counts as true
            // regardless of its other fields.
            return (applicationService.GetApplication(appCode) != null);
        }

        /// <summary>
        /// A null appCode is passed through to RoleService as is, so the role is created without an
        /// application.
        /// </summary>
        public void AddRole(string roleCode, string roleName, string roleDescription, string appCode = null)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var roleService = new RoleService(dataContext);

            roleService.AddRole(roleCode, roleName, roleDescription, appCode);
        }

        public bool ExistsRole(string roleCode, string appCode = null)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var roleService = new RoleService(dataContext);

            // A null appCode, the default, is forwarded unchanged, so the service decides whether
            // the check then covers roles without an application.
            return roleService.ExistsRole(roleCode, appCode);
        }

        public void AddMemberUserAttribute(string code, string name, string description)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var memberUserAttributeService = new MemberUserAttributeService(dataContext);

            // Member-user attributes are defined only by code, name and description, with no
            // application or auth method attached.
            memberUserAttributeService.AddMemberUserAttribute(code, name, description);
        }

        public bool ExistsMemberUserAttribute(string code)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var memberUserAttributeService = new MemberUserAttributeService(dataContext);

            // The check takes the code alone, matching how AddMemberUserAttribute stores it
            // without any further key.
            return memberUserAttributeService.ExistsMemberUserAttribute(code);
        }

        public void AddAuthMethod(string code, string name, string description)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var authMethodService = new AuthMethodService(dataContext);

            // This registers the auth method itself, and its attributes are added separately
            // through AddAuthMethodAttribute.
            authMethodService.AddAuthMethod(code, name, description);
        }

        public bool ExistsAuthMethod(string code)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var authMethodService = new AuthMethodService(dataContext);

            return authMethodService.ExistsAuthMethod(code);
        }

        public void AddAuthMethodAttribute(string code, string name, string description, string methodCode)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var authMethodAttributeService = new AuthMethodAttributeService(dataContext);

            // methodCode ties the new attribute to an auth method, so that method is expected to
            // be registered first through AddAuthMethod.
            authMethodAttributeService.AddAuthMethodAttribute(code, name, description, methodCode);
        }

        public bool ExistsAuthMethodAttribute(string code, string methodCode)
        {
            var dataContext = ServiceHelper.CreateDataContext();
            var authMethodAttributeService = new AuthMethodAttributeService(dataContext);

            // Existence is checked for the pair of attribute code and method code, the same pair
            // that AddAuthMethodAttribute receives.
            return authMethodAttributeService.ExistsAuthMethodAttribute(code, methodCode);
        }

        public IEnumerable<UidTypeInfo> GetUidTypes()
        {
            var dataContext = ServiceHelper.CreateDataContext();
            // This adapter is created per call, just like the one in GetRoles, rather than being
            // shared across calls.
            var adapter = TypeAdapterFactory.CreateTypeAdapter();
            var memberService = new MemberService(dataContext);

            // Adapted to a List here, so the result is fully built before the method returns.
            return adapter.Adapt<List<UidTypeInfo>>(memberService.GetUidTypes());
        }

        /// <summary>
        /// The type adapter does not set AppCode, so it is copied from the role's application.
        /// Roles with no application keep whatever the adapter set.
        /// </summary>
        private static RoleInfo GetRoleInfoFromRole(Role role, ITypeAdapter adapter)
        {
            // The adapter copies the role's own fields, and AppCode is filled in below when an
            // application is present.
            var roleInfo = adapter.Adapt<RoleInfo>(role);
            // Global roles have no application, so without this check reading Code would throw for
            // them.
            if (role.Application != null)
            {
                roleInfo.AppCode = role.Application.Code;
            }

            return roleInfo;
        }
    }
}
