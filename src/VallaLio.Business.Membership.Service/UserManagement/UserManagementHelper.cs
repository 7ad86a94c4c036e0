/*
 * Converts membership domain objects (users, members and roles) into DTOs. UserToDto fills member
 * data through MemberToDto, then merges user-level roles, application code and attributes into the
 * same dto. MemberToDto can also be called alone to build a dto from a Member. Role conversion
 * maps each Role field directly. Merges copy the arrays already on the dto and append to them, so
 * member entries come before user entries and content from a passed-in dto is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Domain.MemberContext;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio;
using VallaLio.Business.Membership.Domain.AuthMethodContext;


namespace VallaLio.Business.Membership.Service.UserManagement
{
    public static class UserManagementHelper
    {


        #region Dto User
        /// <summary>
        /// Returns null for a null user; a supplied dto is filled in place. Its Roles, AuthMethods
        /// and Attributes must be non-null, since each is copied into a List whose constructor
        /// rejects null.
        /// </summary>
        public static UserDto UserToDto(User user, UserDto userDto = null)
        {
            if (user == null)
            {
                return null;
            }
            if (userDto == null)
            {
                userDto = new UserDto();
            }
            userDto.Id = user.Id;
            // The return value is not needed because the same dto is filled; a null Member writes
            // nothing and returns null.
            MemberToDto(user.Member, userDto);
            var existingRoles = new List<string>(userDto.Roles);
            // Example: member roles [Admin] and user roles [Admin, Editor] give [Admin, Editor].
            // Codes are compared case-sensitively.
            userDto.Roles = existingRoles.Union(user.Roles.Select(r => r.Code)).Distinct().ToArray();
            // Application must be loaded here, unlike in RoleToDto, which allows it to be null.
            userDto.AppCode = user.Application.Code;
            AssignAttributesUser(user, userDto);
            return userDto;
        }
        /// <summary>
        /// Keeps the input order; a null sequence makes Select throw ArgumentNullException.
        /// </summary>
        public static RoleDto[] RolesToDto(IEnumerable<Role> roles)
        {
            return roles.Select(RoleToDto).ToArray();
        }
        public static RoleDto RoleToDto(Role role)
        {
            return new RoleDto
            {
                AppCode = role.Application == null ? null : role.Application.Code,
                Description = role.Description,
                Code = role.Code,
                Id = role.Id,
                Name = role.Name,
            };
        }
        #endregion
        #region Dto Member/UserInfoDto
        /// <summary>
        /// Returns null for a null member, otherwise the given or a newly created dto, so it works
        /// both alone and as a step of UserToDto.
        /// </summary>
        public static UserDto MemberToDto(Member member, UserDto userDto = null)
        {
            if (member == null)
            {
                return null;
            }
            if (userDto == null)
            {
                userDto = new UserDto();
            }
            userDto.Email = member.Email;
            userDto.FirstName = member.FirstName;
            userDto.LastName = member.LastName;
            userDto.MemberId = member.Id;
            userDto.UidCode = member.UidCode;
            userDto.UidSerie = member.UidSerie;

            var existingRoles = new List<string>(userDto.Roles);
            userDto.Roles = existingRoles.Union(member.Roles.Select(r => r.Code)).Distinct().ToArray();

            AssignAuthMethods(member, userDto);
            AssignAttributesMember(member, userDto);
            return userDto;
        }
        #endregion


        #region private Assigns
        private static void AssignAuthMethods(Member member, UserDto userDto)
        {
            // Existing entries stay and new ones are appended without checking codes, so calling
            // this twice on one dto duplicates each method.
            var existingAuthMethod = new List<AuthMethodDto>(userDto.AuthMethods);
            // Distinct ignores case under the current culture like the Where below, so codes
            // differing only in case produce one entry.
            var authMethodCodes = member.AuthValues.Select(av => av.AuthMethodCode).Distinct(StringComparer.CurrentCultureIgnoreCase);
            foreach (var methodCode in authMethodCodes)
            {
                existingAuthMethod.Add(new AuthMethodDto
                {
                    AuthMethodCode = methodCode,
                    AuthData = member.AuthValues.Where(av => av.AuthMethodCode.Equals(methodCode, StringComparison.CurrentCultureIgnoreCase)).Select(av => new CodeValueDto
                    {
                        Code = av.AttributeCode,
                        Value = av.Value
                    }).ToArray()
                });
            }
            userDto.AuthMethods = existingAuthMethod.ToArray();
        }

        private static void AssignAttributesMember(Member member, UserDto userDto)
        {
            var existingAttributes = new List<AttributeDto>(userDto.Attributes);

            // ApplyToUser false tags these values as member-level; Union compares AttributeDto
            // with its own Equals.
            userDto.Attributes = existingAttributes.Union(
                    member.AttributeValues.Select(
                        value => new AttributeDto
                        {
                            ApplyToUser = false,
                            Value = value.Value,
                            AttributeCode = value.AttributeCode
                        })).ToArray();
        }
        private static void AssignAttributesUser(User user, UserDto userDto)
        {
            var existingAttributes = new List<AttributeDto>(userDto.Attributes);
            // ApplyToUser true tags user-level values, which follow the member ones because
            // MemberToDto runs first.
            userDto.Attributes = existingAttributes.Union(
                    user.AttributeValues.Select(
                        value => new AttributeDto
                        {
                            ApplyToUser = true,
                            Value = value.Value,
                            AttributeCode = value.AttributeCode
                        })).ToArray();
        }
        #endregion
    }
}
