/*
 * Manages user accounts through one shared IDataContext: lookup, creation, login, approval,
 * locking, editing and deletion. Each helper service (authentication, member, application, role)
 * is built per call from that same context, so their pending changes are saved together by
 * context.ApplyChanges. Creation and modification both go through ApplyUserValues, which checks
 * the application and user name and then syncs authentication values, roles and user attributes.
 * NewUser only builds an entity, while AddUser adds it to the user view and saves.
 */
namespace VallaLio.Business.Membership.Domain.UserContext
{
    using VallaLio.Seed.NLayer.Domain.Specification;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VallaLio.Business.Membership.Domain.AuthMethodContext;
    using VallaLio.Business.Membership.Domain.RoleContext;
    using VallaLio.Seed.NLayer.Domain;
    using Seed.NLayer.Data;
    using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
    using Helper;
    using VallaLio.Business.Membership.Domain.MemberContext;
    using AuthMethodValue = VallaLio.Business.Membership.Domain.AuthMethodContext.AuthMethodValue;
    using System.Text.RegularExpressions;
    using VallaLio.Seed.NLayer.ExceptionHandling;
    using Resources;

    using Seed.NLayer.Application;
    
    using ApplicationContext;
    using Service.BaseDto;
    
    using BaseContext;

    public class UserService
    {
        readonly IDataContext context;
        public UserService(IDataContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Each access asks the context for a fresh typed view, and these three properties give
        /// access to users, authentication values and user attribute values.
        /// </summary>
        private IDataView<User, Guid> User { get { return context.GetView<User, Guid>(); } }
        private IDataView<AuthMethodValue, int> AuthMethodValue { get { return context.GetView<AuthMethodValue, int>(); } }
        private IDataView<UserAttributeValue, int> UserAttributeValue { get { return context.GetView<UserAttributeValue, int>(); } }

        /// <summary>
        /// Checks only that the app code exists, then lets AuthMethodService authenticate. The user
        /// is passed through Reload(user, true) on the user view, and the returned instance gets
        /// LastLoginDate set in UTC before saving.
        /// </summary>
        public User LoginUser(string appCode, ICollection< AuthAttributeDto> authAttributeInfo)
        {
            ValidateAppCode(appCode);

            var authService = new AuthMethodService(context);
            var user = authService.AuthUser(authAttributeInfo);
            user = context.GetView<User, Guid>().Reload(user, true);
            user.LastLoginDate = DateTimeOffset.UtcNow;
            context.ApplyChanges();
            return user;
        }

        /// <summary>
        /// Looks up an existing member first by MemberId when it is not Guid.Empty, then by UidCode
        /// and UidSerie. A new member is built from the same DTO only when both lookups return
        /// null. Nothing is added to a view or saved here.
        /// </summary>
        public User NewUser(UserDto userInfo)
        {
            Member member = null;
            var memberService = new MemberService(context);

            if (userInfo.MemberId != Guid.Empty)
            {
                member = memberService.GetMember(userInfo.MemberId);
            }

            if (member == null)
            {
                member = memberService.GetMember(userInfo.UidCode, userInfo.UidSerie);
            }

            // All three collections are assigned explicitly because the User constructor fills
            // only Roles. ApplyUserValues then adds to them.
            var user = new User
                {
                    CreatedDate = DateTimeOffset.UtcNow,
                    Roles = new System.Collections.ObjectModel.Collection<Role>(),
                    AuthValues = new System.Collections.ObjectModel.Collection<AuthMethodValue>(),
                    AttributeValues = new System.Collections.ObjectModel.Collection<UserAttributeValue>()
                };
            user.GenerateNewIdentity();

            if (member == null)
            {
                // The link to the newly built member is carried by the Member navigation property
                // set below, not by this id.
                user.MemberId = Guid.Empty;
                member = memberService.NewMember(userInfo);
            }

            user.Member = member;
            // Throws BusinessRulesException for an unknown app code or an invalid user name, in
            // which case no user is returned.
            ApplyUserValues(user, userInfo);
            return user;
        }

        /// <summary>
        /// Get User by Authentication info.
        /// </summary>
        /// <param name="authAttributeInfo">Information used formate [Attr.code|Value]</param>
        /// <returns>When user is valid return User, otherwise return null.</returns>
        public User GetUser(ICollection<AuthAttributeDto> authAttributeInfo)
        {
            var authService = new AuthMethodService(context);

            try
            {
                // Refused credentials yield null instead of an exception; other failures reach the caller.
                return authService.AuthUser(authAttributeInfo);
            }
            catch (BusinessRulesException)
            {
                return null;
            }
        }


        /// <summary>
        /// Add new user.
        /// </summary>
        public User AddUser(UserDto userInfo)
        {
            // Validation happens inside NewUser, so the add and ApplyChanges run only when it
            // returns.
            var user = NewUser(userInfo);

            this.User.Add(user);
            context.ApplyChanges();

            return user;
        }


        /// <summary>
        /// Get user by it's identity.
        /// </summary>
        /// <param name="id">User identity.</param>
        /// <returns>User if exist.</returns>
        public User GetUser(Guid id)
        {
            return this.User.Get(id);
        }

        /// <summary>
        /// Get user by it's userName.
        /// </summary>
        /// <param name="userName">UserName.</param>
        /// <returns>User if exist.</returns>
        public User GetUser(string userName)
        {
            // The specification ignores case, so "Admin" and "admin" find the same user; if
            // several users match, the first one returned is used.
            return this.User.Query(UserByUserName(userName)).FirstOrDefault();
        }

        private static ISpecification<User> UserByUserName(string userName)
        {
            return new DirectSpecification<User>(u => u.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Checks that the app code exists, then delegates to AuthMethodService.GetUser. Unlike
        /// GetUser(authAttributeInfo), no BusinessRulesException is caught here.
        /// </summary>
        public User GetUser(string appCode, ICollection<AuthAttributeDto> authAttributeInfo)
        {
            ValidateAppCode(appCode);

            var authService = new AuthMethodService(context);

            return authService.GetUser(authAttributeInfo);
        }

        /// <summary>
        /// Aprove a User for use of application
        /// </summary>
        /// <param name="id">User id</param>
        /// <returns>Aproved user</returns>
        public User ApproveUser(Guid id)
        {
            var user = GetUser(id);
            if (user == null)
                throw new ArgumentException("User don't exists.");

            if (user.ApprovedDate.HasValue)
                throw new BusinessRulesException("Usuario ya aprobado", "UserIsApproved");

            user.ApprovedDate = DateTimeOffset.UtcNow;
            context.ApplyChanges();
            return user;
        }

        /// <summary>
        /// Locking is recorded only as a timestamp, so calling this on an already locked user just
        /// moves LockedOutDate to the current time.
        /// </summary>
        public void DeactivateUser(Guid id)
        {
            var user = GetUser(id);
            if (user == null)
                throw new ArgumentException("User don't exists.");

            user.LockedOutDate = DateTimeOffset.UtcNow;
            context.ApplyChanges();
        }

        /// <summary>
        /// Clearing LockedOutDate to null is what reactivates the user; ApprovedDate is left
        /// unchanged.
        /// </summary>
        public void ActivateUser(Guid id)
        {
            var user = GetUser(id);
            if (user == null)
                throw new ArgumentException("User don't exists.");

            user.LockedOutDate = null; 
            context.ApplyChanges();
        }

        /// <summary>
        /// Member values are applied before user values. If ApplyUserValues throws, ApplyChanges is
        /// never reached.
        /// </summary>
        public User ModifyUser(UserDto userDto)
        {
            var user = GetUser(userDto.Id);

            if (user == null)
                throw new ArgumentException("User don't exists.");

            var memberService = new MemberService(context);
            memberService.ApplyMemberValue(user.Member, userDto);
            
            ApplyUserValues(user, userDto);

            context.ApplyChanges();

            return user;
        }

        /// <summary>
        /// Does not call ApplyChanges itself; AddUser (through NewUser) and ModifyUser save
        /// afterwards.
        /// </summary>
        public void ApplyUserValues(User user, UserDto userInfo)
        {
            var appService = new ApplicationService(context);
            var app = appService.GetApplication(userInfo.AppCode);
            if (app == null)
                throw new BusinessRulesException(
                    string.Format(ValidationMsg.InvalidApplication, userInfo.AppCode),
                    "InvalidApplication");

            // Rejects an empty name, or one containing whitespace or any of the listed symbols.
            // For example, "ana.perez" passes because dot, hyphen and underscore are not in the
            // set, while "ana perez" and "ana@x" fail. A null UserName throws
            // NullReferenceException on Length before the regex runs.
            if (userInfo.UserName.Length <= 0 ||
                Regex.Match(userInfo.UserName, @"[\s\^@+#,*'<>;=\[\]:¿?/|\(\)""~$%&{}¡!]+").Length != 0)
            {
                throw new BusinessRulesException(ValidationMsg.InvalidUserName, "InvalidUserName");
            }

            user.Application = app;

            user.UserName = userInfo.UserName;

            var authService = new AuthMethodService(context);
            authService.LocateAndApplyAuthMethod(userInfo.AuthAttribute, user);

            var roleService = new RoleService(context);
            // Only roles belonging to the DTO's application are handed to
            // RoleEntityHelper.ApplyRoles, along with the requested roles.
            var appRoles = roleService.GetRolesByApp(userInfo.AppCode).ToArray();

            RoleEntityHelper.ApplyRoles(user.Roles, appRoles, userInfo.Roles);

            // Only DTO attributes flagged ApplyToUser are synced onto the user.
            ApplyAttributeValues(user.AttributeValues, userInfo.Attributes.Where(attr => attr.ApplyToUser).ToArray());

        }


        /// <summary>
        /// Syncs the user's attributes with the DTO list by attribute code in three steps: remove
        /// codes no longer listed, update the values of codes present in both, then add new codes.
        /// Example: existing {A=1, B=2} and input {B=5, C=7} removes A, sets B to 5 and adds C with
        /// value 7.
        /// </summary>
        private void ApplyAttributeValues(ICollection<UserAttributeValue> attributeValues,
                                          ICollection<AttributeValueDto> attributeInfoToApply)
        {
            var attributesToRemove = attributeValues.Select(attrib => attrib.AttributeCode).Except(
                attributeInfoToApply.Select(attrInfo => attrInfo.AttributeCode)).ToList();

            var attributesToAdd = attributeInfoToApply.Select(attrInfo => attrInfo.AttributeCode).Except(
                attributeValues.Select(attrib => attrib.AttributeCode)).Select(code => attributeInfoToApply.FirstOrDefault(attrInfo => attrInfo.AttributeCode.Equals(code, StringComparison.InvariantCultureIgnoreCase))).ToList();

            // Removal goes through the UserAttributeValue view rather than through the collection.
            attributesToRemove.ForEach(
                code =>
                this.UserAttributeValue.Remove(attributeValues.FirstOrDefault(
                    attrib => attrib.AttributeCode.Equals(code, StringComparison.InvariantCultureIgnoreCase))));

            // ToList copies the collection before iterating. An attribute with no matching code in
            // the DTO keeps its current value.
            attributeValues.ToList().ForEach(
                attrib =>
                    {
                        var attributeInfo = attributeInfoToApply.FirstOrDefault(attrInfo => attrInfo.AttributeCode.Equals(attrib.AttributeCode, StringComparison.InvariantCultureIgnoreCase));
                        if (attributeInfo != null)
                            attrib.Value = attributeInfo.Value;
                    });

            // New values get only Value and AttributeCode; UserId is not set here.
            attributesToAdd.ForEach(
                attrInfo =>
                attributeValues.Add(
                    new UserAttributeValue{Value = attrInfo.Value, AttributeCode = attrInfo.AttributeCode}));

        }

        /// <summary>
        /// Throws BusinessRulesException with code InvalidApplication, the same code
        /// ApplyUserValues uses for an unknown application.
        /// </summary>
        private void ValidateAppCode(string appCode)
        {
            var appService = new ApplicationService(context);
            if (appService.GetApplication(appCode) == null)
            {
                throw new BusinessRulesException(string.Format("[{0}] no es una Aplicación válida", appCode), "InvalidApplication");
            }
        }


        /// <summary>
        /// Removes attribute values and authentication values through their views and clears the
        /// role links before removing the user itself. A single ApplyChanges saves all of it.
        /// </summary>
        public void DeleteUser(Guid userId)
        {
            var user = this.User.Get(userId);
            if (user == null)
                throw new ArgumentException("User don't exists.");

            // ToList copies each collection so that removals do not disturb the loop.
            foreach (var value in user.AttributeValues.ToList())
            {
                this.UserAttributeValue.Remove(value);
            }

            foreach (var value in user.AuthValues.ToList())
            {
                AuthMethodValue.Remove(value);
            }

            // Only the user's links to its roles are removed here; the Role rows are shared
            // with other users and stay.
            foreach (var role in user.Roles.ToList())
            {
                user.Roles.Remove(role);
            }


            this.User.Remove(userId);

            context.ApplyChanges();
        } 
    }
}
