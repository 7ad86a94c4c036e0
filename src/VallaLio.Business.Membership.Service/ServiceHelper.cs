/*
 * Maps membership domain entities (users, members, roles, authentication values and attribute
 * values) onto the DTOs returned by the application services. UserToDto copies the user's own
 * fields and then hands the same DTO to MemberToDto, so the member's details, roles and attributes
 * are added first and the user's roles and attributes are merged on top. The merges add to the
 * DTO's existing Roles and Attributes arrays instead of replacing them. Attributes carry an
 * ApplyToUser flag that records whether they came from the user (true) or from the member (false).
 */
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.BaseContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Service.BaseDto;
using System.Collections.Generic;
using System.Linq;

namespace VallaLio.Business.Membership.Service
{
    public static class ServiceHelper
    {
        public static UserDto UserToDto(User user)
        {
            // A null user yields a null DTO, so callers can pass a lookup result straight through.
            if (user == null)
            {
                return null;
            }

            // IsActive is true only when the user is approved and not locked out: ApprovedDate set
            // and LockedOutDate null gives true, while any LockedOutDate gives false.
            var retVal = new UserDto
            {
                Id = user.Id,
                UserName = user.UserName,
                IsActive = user.LockedOutDate == null && user.ApprovedDate != null,
                AppCode = user.Application.Code,
                LastLoginDate = user.LastLoginDate
            };

            // Runs before the user's roles and attributes are merged, so those are unioned onto
            // what the member already added to retVal.
            MemberToDto(user.Member, retVal);

            var retValRoles = new List<string>(retVal.Roles);
            // Union keeps one copy of each code: member roles {A, B} plus user roles {B, C} give
            // {A, B, C}.
            retVal.Roles = retValRoles.Union(user.Roles.Select(r => r.Code)).Distinct().ToArray();

            AssignAuthAttributes(user, retVal);
            AssignAttributes(user.AttributeValues, retVal, true);

            return retVal;
        }

        public static ICollection<RoleDto> RolesToDto(IEnumerable<Role> roles)
        {
            return roles.Select(RoleToDto).ToList();
        }

        public static RoleDto RoleToDto(Role role)
        {
            return new RoleDto
            {
                Id = role.Id,
                AppCode = role.Application==null ? null : role.Application.Code,
                Description = role.Description,
                Code = role.Code,
                Name = role.Name
            };
        }

        /// <summary>
        /// Fills member fields into the given DTO, or into a new one when none is passed; a null
        /// member returns userDto unchanged, so MemberToDto(null) returns null.
        /// </summary>
        public static UserDto MemberToDto(Member member, UserDto userDto = null)
        {
            if (member != null)
            {
                userDto = userDto ?? new UserDto();
                userDto.Email = member.Email;
                userDto.FirstName = member.FirstName;
                userDto.LastName = member.LastName;
                userDto.MemberId = member.Id;
                userDto.UidCode = member.UidCode;
                userDto.UidSerie = member.UidSerie;

                // new List<string> throws on a null source, so userDto.Roles must be non-null
                // here.
                var userDtoRoles = new List<string>(userDto.Roles);
                userDto.Roles = userDtoRoles.Union(member.Roles.Select(r => r.Code)).Distinct().ToArray();

                AssignAttributes(member.AttributeValues, userDto, false);
            }

            return userDto;
        }

        private static void AssignAuthAttributes(User user, UserDto userDto)
        {
            // Unlike Roles and Attributes, AuthAttribute is replaced outright, not merged.
            userDto.AuthAttribute = user.AuthValues.Select(r => new AuthAttributeDto
            {
                Id = r.Id,
                AttributeCode = r.AttributeCode,
                AuthMethodCode = r.AuthMethodCode,
                Value = r.Value
            }).ToArray();
        }

        /// <summary>
        /// Appends the projected values to userDto.Attributes, which must be non-null for the List
        /// constructor; applyToUser tags each new entry with its origin.
        /// </summary>
        private static void AssignAttributes(IEnumerable<AttributeValue> attributes, UserDto userDto, bool applyToUser)
        {
            var userDTOAttributes = new List<AttributeValueDto>(userDto.Attributes);
            userDto.Attributes = userDTOAttributes.Union(
                                    attributes.Select(value => new AttributeValueDto
                                    {
                                        ApplyToUser = applyToUser,
                                        Value = value.Value,
                                        AttributeCode = value.AttributeCode,

                                    })).ToArray();
        }
    }
}
