/*
 * Extension methods read and write the attributes, per-authentication-method attributes and roles
 * that a UserDto holds as arrays. Each setter copies its array into a list, changes a matching
 * entry in place or appends a new one, then assigns a new array back. The bulk Include methods
 * feed each item through those setters. Code lookups use current-culture, case-insensitive
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;

namespace VallaLio.Business.Membership.Helper
{
    public static class UserDtoExtension
    {
        /// <summary>
        /// Items are applied in list order, so a later item with the same method and attribute
        /// codes overwrites an earlier item's value.
        /// </summary>
        public static void IncludeAuthAttribute(this UserDto userDto, IList<AuthAttributeDto> attribs)
        {
            foreach (AuthAttributeDto info in attribs)
            {
                userDto.SetAuthAttributeValue(info.AuthMethodCode, info.AttributeCode, info.Value);
            }
        }
        public static void IncludeAttribute(this UserDto userDto, IList<AttributeDto> attribs)
        {
            foreach (AttributeDto info in attribs)
            {
                // The optional flag is not passed, so each value is stored under the entry with
                // ApplyToUser true for its code.
                userDto.SetAttributeValue(info.AttributeCode, info.Value);
            }
        }
        public static string GetAuthAttributeValue(this UserDto userDto, string authMethodCode, string attributeCode)
        {
            var info = userDto.AuthAttribute.FirstOrDefault(r => r.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && r.AuthMethodCode.Equals(authMethodCode, StringComparison.CurrentCultureIgnoreCase));
            // Returns null when no entry matches both codes.
            return info != null ? info.Value : null;
        }
        public static void IncludeRole(this UserDto userDto, IList<string> roles)
        {
            var currentRoles = new List<string>(userDto.Roles);
            // Union compares strings case-sensitively, so an existing "Admin" plus an incoming
            // "admin" keeps both, while InRol treats them as one role.
            userDto.Roles =  currentRoles.Union(roles).Distinct().ToArray();
        }
        public static bool InRol(this UserDto userDto, string rolCode)
        {
            return userDto.Roles.Any(s => s.Equals(rolCode, StringComparison.CurrentCultureIgnoreCase));
        }

        public static void SetAuthAttributeValue(this UserDto userDto, string authMethodCode, string attributeCode, string value)
        {
            var authAttributes = new List<AuthAttributeDto>(userDto.AuthAttribute);
            var info = authAttributes.FirstOrDefault(r => r.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && r.AuthMethodCode.Equals(authMethodCode, StringComparison.CurrentCultureIgnoreCase));

            // A match is updated on the object the old array already held, and only a new entry
            // changes the array length.
            if (info != null)
                info.Value = value;
            else
            {
                authAttributes.Add(new AuthAttributeDto
                {
                    Value = value,
                    AttributeCode = attributeCode,
                    AuthMethodCode = authMethodCode
                });
            }

            userDto.AuthAttribute = authAttributes.ToArray();
        }

        public static string GetAttributeValue(this UserDto userDto, string attributeCode)
        {
            // An entry flagged ApplyToUser wins, otherwise the first entry with the code is used:
            // given values "a" (false) and "b" (true), the result is "b".
            var info = userDto.Attributes.FirstOrDefault(attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && attribute.ApplyToUser) ??
                userDto.Attributes.FirstOrDefault(attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase));

            return info != null ? info.Value : null;
        }

        public static void SetAttributeValue(this UserDto userDto, string attributeCode, string value, bool applyToUser = true)
        {
            var attributes = new List<AttributeValueDto>(userDto.Attributes);
            // The flag is part of the match, so one code can hold two entries; setting with false
            // never touches the true entry.
            var info = attributes.FirstOrDefault(attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && (attribute.ApplyToUser == applyToUser));

            if (info != null)
                info.Value = value;
            else
            {
                attributes.Add(new AttributeValueDto
                {
                    ApplyToUser = applyToUser,
                    AttributeCode = attributeCode,
                    Value = value
                });
            }

            userDto.Attributes = attributes.ToArray();
        }

        public static string GetUid(this UserDto userDto)
        {
            return  UidHelper.Encode(userDto.UidCode, userDto.UidSerie);
        }

        public static string GetFullName(this UserDto userDto)
        {
            // LastName "B" and FirstName "A" give "B, A".
            return string.Format("{0}, {1}", userDto.LastName, userDto.FirstName);
        }
    }
}
