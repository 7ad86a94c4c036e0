/*
 * Turns a User and its Member into one flat UserInfo record, and supplies data contexts to the
 * service layer. UserToUserInfo sets the user id and then calls MemberToUserInfo, which copies
 * member fields and adds member roles, auth methods and member attributes. After that, the user's
 * own roles, application code and attributes are added on top, so member entries always come
 * before user entries in the lists.
 */
using System;
using System.Linq;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.MemberUserAttributeContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.CodeValueContext;

namespace VallaLio.Business.Membership.Service.Helper
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Fills the given userInfo in place, or a new one when none is passed. Role codes are
        /// merged in order: member roles A,B and user roles B,C give A,B,C.
        /// </summary>
        public static UserInfo UserToUserInfo(User user, UserInfo userInfo = null)
        {
            if (userInfo == null)
            {
                userInfo = new UserInfo();
            }

            userInfo.Id = user.Id;
            // The return value is ignored because the same instance is filled. When user.Member is
            // null, this call copies nothing.
            MemberToUserInfo(user.Member, userInfo);
            userInfo.Roles = userInfo.Roles.Union(user.Roles.Select(r => r.Code)).Distinct().ToList();
            userInfo.AppCode = user.Application.Code;
            AssignAttributesUser(user, userInfo);

            return userInfo;
        }

        /// <summary>
        /// Returns null for a null member and leaves userInfo untouched. Otherwise it overwrites
        /// the identity fields and appends roles, auth methods and attributes to what userInfo
        /// already holds.
        /// </summary>
        public static UserInfo MemberToUserInfo(Member member, UserInfo userInfo = null)
        {
            if (member == null)
            {
                return null;
            }

            if (userInfo == null)
            {
                userInfo = new UserInfo();
            }

            userInfo.Email = member.Email;
            userInfo.FirstName = member.FirstName;
            userInfo.LastName = member.LastName;
            userInfo.MemberId = member.Id;
            userInfo.UidCode = member.UidCode;
            userInfo.UidSerie = member.UidSerie;
            userInfo.Roles = userInfo.Roles.Union(member.Roles.Select(r => r.Code)).Distinct().ToList();

            AssignAuthMethods(member, userInfo);
            AssignAttributesMember(member, userInfo);

            return userInfo;
        }

        public static IDataContext CreateDataContext()
        {
            // Each call builds a new container and resolves the IDataContext registered under the
            // name "MembershipContext".
            IDiContainer container = DiContainerFactory.CreateDiContainer();
            return container.Resolve<IDataContext>("MembershipContext");
        }

        /// <summary>
        /// Adds one AuthMethodData for each method code, keeping the spelling seen first. Each one
        /// holds the attribute code/value pairs of every auth value whose method code matches,
        /// ignoring case. For example, Pwd(a), PWD(b) and Otp(c) give Pwd with two pairs and Otp
        /// with one.
        /// </summary>
        private static void AssignAuthMethods(Member member, UserInfo userInfo)
        {

            // Distinct ignores case like the filter below, so codes "Pwd" and "PWD" give one entry.
            foreach (var methodCode in member.AuthValues.Select(av => av.Attribute.Method.Code).Distinct(StringComparer.CurrentCultureIgnoreCase))
            {
                userInfo.AuthMethods.Add(new AuthMethodData
                {
                    MethodCode = methodCode,
                    AuthData = member.AuthValues.Where(av => av.Attribute.Method.Code.Equals(methodCode, StringComparison.CurrentCultureIgnoreCase)).Select(av => new CodeValue { Code = av.Attribute.Code, Value = av.Value }).ToList()
                });
            }

        }

        private static void AssignAttributesMember(Member member, UserInfo userInfo)
        {
            // Member-level attributes are marked ApplyToUser = false so they can be told apart
            // from the user-level ones added later.
            userInfo.Attributes = userInfo.Attributes.Union(member.AttributeValues.Select(value => new AttributeInfo
            {
                ApplyToUser = false,
                Value = value.Value,
                AttributeCode = value.Attribute.Code,
                AttributeDescription = value.Attribute.Description,
                AttributeName = value.Attribute.Name
            })).ToList();
        }

        private static void AssignAttributesUser(User user, UserInfo userInfo)
        {
            // User-level attributes are marked ApplyToUser = true and are appended after the
            // member attributes.
            userInfo.Attributes = userInfo.Attributes.Union(user.AttributeValues.Select(value => new AttributeInfo
            {
                ApplyToUser = true,
                Value = value.Value,
                AttributeCode = value.Attribute.Code,
                AttributeDescription = value.Attribute.Description,
                AttributeName = value.Attribute.Name
            })).ToList();
        }
    }
}
