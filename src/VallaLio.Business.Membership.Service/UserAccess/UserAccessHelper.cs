/*
 * Flattens a User and the Member it belongs to into a single UserDto, merging roles,
 * authentication data and attribute values from both levels. UserToDto is the public entry point.
 * It first copies member-level data through MemberToDto, then adds the user's roles, application
 * code and attributes, so member entries come before user entries in each merged array. Each merge
 * copies the array already on the dto and writes a new array back, so content in a passed-in dto
 * is kept.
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


namespace VallaLio.Business.Membership.Service.UserAccess
{
    public static class UserAccessHelper
    {
        #region Dto User
        /// <summary>
        /// Returns null for a null user; a supplied userDto is filled in place and returned,
        /// otherwise a new one is made. Roles, AuthMethods and Attributes on the dto must be
        /// non-null, because each is copied into a List whose constructor rejects null.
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
            // Runs before the user-level merges so member roles and attributes take the earlier
            // positions; a null user.Member leaves the member fields untouched.
            MemberToDto(user.Member, userDto);
            var existingRoles = new List<string>(userDto.Roles);
            // Union keeps existing codes first and drops duplicates, so member roles from
            // MemberToDto are kept and a code held by both member and user appears once; the
            // comparison is case-sensitive.
            userDto.Roles = existingRoles.Union(user.Roles.Select(r => r.Code)).Distinct().ToArray();
            // user.Application is read without a null check, so it must be loaded.
            userDto.AppCode = user.Application.Code;
            AssignAttributesUser(user, userDto);
            return userDto;
        }
        #endregion
        /// <summary>
        /// Writes the member's identity and contact fields, then merges roles, auth methods and
        /// attributes into the given dto.
        /// </summary>
        private static void MemberToDto(Member member, UserDto userDto = null)
        {

            if (member == null)
            {
                return;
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

        }


        #region private Assigns
        private static void AssignAuthMethods(Member member, UserDto userDto)
        {
            // Existing entries are kept and new ones are appended without comparing codes, so
            // running this twice on one dto repeats each method.
            var existingAuthMethod = new List<AuthMethodDto>(userDto.AuthMethods);
            // Codes are deduplicated ignoring case like the grouping below, so "Pwd" and "PWD"
            // become one entry.
            var authMethodCodes = member.AuthValues.Select(av => av.AuthMethodCode).Distinct(StringComparer.CurrentCultureIgnoreCase);
            // Example: AuthValues with method codes Pwd, PWD and Otp give two entries, Pwd (the
            // first spelling seen) holding both Pwd and PWD values in source order, and Otp
            // holding its own.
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
            // Union compares AttributeDto with its own Equals; ApplyToUser false marks these
            // values as member-level, apart from the user-level ones added later.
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
