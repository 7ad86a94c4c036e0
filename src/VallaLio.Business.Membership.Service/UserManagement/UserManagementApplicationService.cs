/*
 * Application-level facade for managing users, members, roles, applications and UID types. Each
 * method creates a new domain service (UserService, MemberService, RoleService or
 * ApplicationService) over the MembershipCtx property, delegates the work to it, and maps any
 * returned entity to a DTO through ServiceHelper. The data context is the only state the class
 * holds, so it must be assigned before any method is called. Lookups that return a null entity
 * come back as null DTOs, because the ServiceHelper mappers pass null through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Business.Membership.Service.UserManagement
{
    public class UserManagementApplicationService : IUserManagementApplicationService
    {
        /// <summary>
        /// Shared by every domain service this class creates; each call builds its service from the
        /// current value.
        /// </summary>
        public IDataContext MembershipCtx { get; set; }

        public UserDto AddUser(UserDto userDto)
        {
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).AddUser(userDto));
        }

        /// <summary>
        /// Only user.Id reaches the domain service; the DTO's other fields are ignored.
        /// </summary>
        public void DeactivateUser(UserDto user)
        {
            new UserService(MembershipCtx).DeactivateUser(user.Id);
        }

        /// <summary>
        /// Clears the lock that DeactivateUser sets.
        /// </summary>
        public void ActivateUser(UserDto user)
        {
            // Like DeactivateUser, this passes only the Id of the given DTO.
            new UserService(MembershipCtx).ActivateUser(user.Id);
        }

        public UserDto ModifyUser(UserDto userDto)
        {
            // The returned DTO is rebuilt from the entity the domain service returns, not copied
            // from the input.
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).ModifyUser(userDto));
        }

        public UserDto GetUser(ICollection<AuthAttributeDto> authAttributeInfo)
        {
            // The GetUser overloads differ only in the lookup key passed to UserService; all map
            // the result with UserToDto.
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).GetUser(authAttributeInfo));
        }

        public UserDto GetUser(string userName)
        {
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).GetUser(userName));
        }

        public UserDto GetUser(string appCode, ICollection<AuthAttributeDto> authAttributeInfo)
        {
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).GetUser(appCode, authAttributeInfo));
        }

        public UserDto GetUser(Guid userId)
        {
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).GetUser(userId));
        }

        public UserDto ApproveUser(Guid userId)
        {
            return ServiceHelper.UserToDto(new UserService(MembershipCtx).ApproveUser(userId));
        }

        public void DeleteUser(Guid userId)
        {
            new UserService(MembershipCtx).DeleteUser(userId);
        }

        public UserDto GetMember(string uidCode, string uidSerie)
        {
            // Fills only the member fields of a UserDto, because MemberToDto is called without a
            // user DTO.
            return ServiceHelper.MemberToDto(new MemberService(MembershipCtx).GetMember(uidCode, uidSerie));
        }

        /// <summary>
        /// includeGlobals picks the query: GetRolesByAppAndGlobals when true, otherwise
        /// GetRolesByApp for appCode alone.
        /// </summary>
        public ICollection<RoleDto> QueryRole(string appCode, bool includeGlobals = false)
        {
            var roleService = new RoleService(MembershipCtx);

            if (includeGlobals)
            {
                return ServiceHelper.RolesToDto(roleService.GetRolesByAppAndGlobals(appCode));
            }

            return ServiceHelper.RolesToDto(roleService.GetRolesByApp(appCode));
        }

        public void AddApplication(string appCode, string appName, string appDescription)
        {
            new ApplicationService(MembershipCtx).AddApplication(appCode, appName, appDescription);
        }

        public bool ExistsApplication(string appCode)
        {
            // Existence is tested by looking up the application and checking for a non-null
            // result.
            return new ApplicationService(MembershipCtx).GetApplication(appCode) != null;
        }

        public RoleDto AddRole(RoleDto role)
        {
            // Only Code, Name, Description and AppCode are taken from the input; the returned DTO,
            // including its Id, comes from the created role.
            return ServiceHelper.RoleToDto(new RoleService(MembershipCtx).AddRole(role.Code, role.Name, role.Description, role.AppCode));
        }

        public bool ExistsRole(string roleCode, string appCode = null)
        {
            // appCode defaults to null, which is passed unchanged to RoleService.ExistsRole.
            return new RoleService(MembershipCtx).ExistsRole(roleCode, appCode);
        }

        public ICollection<UidTypeDto> QueryUidType()
        {
            // Projects each UID type entity into a UidTypeDto and returns them as a list.
            return new MemberService(MembershipCtx).QueryUidType().Select(r => new UidTypeDto
                {
                    Id = r.Id,
                    Code = r.Code,
                    Description = r.Description,
                    Name = r.Name,
                }).ToList();
        }
    } 
}
