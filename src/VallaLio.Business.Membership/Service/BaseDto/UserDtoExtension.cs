/*
 * Reads and edits a UserDto's credentials, attributes and roles by code, matching codes ignoring
 * case with the invariant culture. Each setter copies the current collection into a new list, adds
 * or updates one entry, then assigns the list back as an array. Callers must therefore read the
 * collection property again after a set rather than keep an old reference. The Include methods run
 * their input through the setters one item at a time, so a later item with the same key overwrites
 * an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Helper;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public static class UserDtoExtension
    {
        public static void IncludeAuthAttribute(this UserDto userDto, ICollection<AuthAttributeDto> attribs)
        {
            foreach (var item in attribs)
            {
                userDto.SetAuthAttributeValue(item.AuthMethodCode, item.AttributeCode, item.Value);
            }
        }

        public static void IncludeAttribute(this UserDto userDto, ICollection<AttributeValueDto> attribs)
        {
            foreach (var item in attribs)
            {
                // ApplyToUser of the incoming items is not passed on, so each value is stored
                // under the default true.
                userDto.SetAttributeValue(item.AttributeCode, item.Value);
            }
        }

        public static string GetAuthAttributeValue(this UserDto userDto, string authMethodCode, string attributeCode)
        {
            // An entry matches only when both the attribute code and the method code match. The
            // first match wins, and no match returns null.
            var item = userDto.AuthAttribute.FirstOrDefault(r => r.AttributeCode.Equals(attributeCode, StringComparison.InvariantCultureIgnoreCase) && r.AuthMethodCode.Equals(authMethodCode, StringComparison.InvariantCultureIgnoreCase));
            return item == null ? null : item.Value;
        }

        public static void IncludeRole(this UserDto userDto, ICollection<string> roles)
        {
            var list = new List<string>(userDto.Roles);
            // Union already drops exact duplicates but compares case-sensitively, so "Admin" and
            // "admin" both stay, and InRol finds either one ignoring case. Existing roles keep
            // their place ahead of the new ones.
            userDto.Roles = list.Union(roles).Distinct().ToArray();
        }

        public static bool InRol(this UserDto userDto, string rolCode)
        {
            return userDto.Roles.Any(s => s.Equals(rolCode, StringComparison.InvariantCultureIgnoreCase));
        }

        public static void SetAuthAttributeValue(this UserDto userDto, string authMethodCode, string attributeCode, string value)
        {
            var list = new List<AuthAttributeDto>(userDto.AuthAttribute);

            // With no matching pair, a new entry is added with its default Id. With a match, its
            // Value is replaced on the same object, so any other reference to that object sees the
            // change.
            var item = list.FirstOrDefault(r => r.AttributeCode.Equals(attributeCode, StringComparison.InvariantCultureIgnoreCase) && r.AuthMethodCode.Equals(authMethodCode, StringComparison.InvariantCultureIgnoreCase));
            if (item == null)
            {
                list.Add(new AuthAttributeDto() { Value = value, AttributeCode = attributeCode, AuthMethodCode = authMethodCode });
            }
            else
            {
                item.Value = value;
            }

            userDto.AuthAttribute = list.ToArray();
        }

        public static void RemoveAllAuthAttributeValue(this UserDto userDto, string authMethodCode)
        {
            var list = new List<AuthAttributeDto>(userDto.AuthAttribute);

            // Drops every credential stored under the given method, whatever its attribute code.
            // For example, removing "Facebook" drops both the FacebookKey and the
            // CryptoFacebookKey entries stored under it.
            list.RemoveAll(r => r.AuthMethodCode.Equals(authMethodCode, StringComparison.InvariantCultureIgnoreCase));

            userDto.AuthAttribute = list.ToArray();
        }

        public static string GetAttributeValue(this UserDto userDto, string attributeCode)
        {
            // Unlike the setter, this lookup ignores ApplyToUser, so when a code has both a true
            // and a false entry, whichever comes first in the list is returned.
            var item = userDto.Attributes.FirstOrDefault(r => r.AttributeCode.Equals(attributeCode, StringComparison.InvariantCultureIgnoreCase));
            return item == null ? null : item.Value;
        }

        public static void SetAttributeValue(this UserDto userDto, string attributeCode, string value, bool applyToUser = true)
        {
            var list = new List<AttributeValueDto>(userDto.Attributes);

            // Entries are matched on code plus ApplyToUser, the same pair as
            // AttributeValueDto.CustomKey, so setting "Color" once with true and once with false
            // keeps two separate entries.
            var item = list.FirstOrDefault(info => info.AttributeCode.Equals(attributeCode, StringComparison.InvariantCultureIgnoreCase) && (info.ApplyToUser == applyToUser));
            if (item == null)
            {
                list.Add(new AttributeValueDto() { ApplyToUser = applyToUser, AttributeCode = attributeCode, Value = value });
            }
            else
            {
                item.Value = value;
            }

            userDto.Attributes = list.ToArray();
        }

        public static string GetUid(this UserDto userDto)
        {
            // Example: UidCode "Dni" with UidSerie "123" gives "Dni::123".
            return UidHelper.Encode(userDto.UidCode, userDto.UidSerie);
        }

        public static string GetFullName(this UserDto userDto)
        {
            // Example: LastName "B" with FirstName "A" gives "B, A"; a null part becomes an empty
            // string.
            return string.Format("{0}, {1}", userDto.LastName, userDto.FirstName);
        }
    }
}
