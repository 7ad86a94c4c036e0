/*
 * Describes a user account. It has a required creation date and user name, and optional approval,
 * lock-out and last-login timestamps. It links to exactly one application and one member, and
 * holds collections of authentication values, roles and attribute values.
 */
namespace VallaLio.Business.Membership.Domain.UserContext
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using VallaLio.Business.Membership.Domain.ApplicationContext;
    using VallaLio.Business.Membership.Domain.AuthMethodContext;
    using VallaLio.Business.Membership.Domain.MemberContext;
    using AuthMethodValue = VallaLio.Business.Membership.Domain.AuthMethodContext.AuthMethodValue;
    using VallaLio.Business.Membership.Domain.RoleContext;
    using VallaLio.Business.Membership.Resources;
    using VallaLio.Seed.NLayer.Domain;

    public class User : EntityGuid
    {
        /// <summary>
        /// Only Roles is created here, and AuthValues and AttributeValues stay null until assigned.
        /// UserService.NewUser assigns all three.
        /// </summary>
        public User()
        {
            Roles = new HashSet<Role>();
        }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "CreatedDateCannotBeNull")]
        public DateTimeOffset CreatedDate { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "UserNameCannotBeNull")]
        public string UserName { get; set; }

        /// <summary>
        /// UserService.ApproveUser sets this once; any value means the user counts as approved and
        /// cannot be approved again.
        /// </summary>
        public DateTimeOffset? ApprovedDate { get; set; }

        /// <summary>
        /// UserService.DeactivateUser stamps this with the current UTC time and ActivateUser clears
        /// it back to null.
        /// </summary>
        public DateTimeOffset? LockedOutDate { get; set; }

        public DateTimeOffset? LastLoginDate { get; set; }

        public int ApplicationId { get; set; }
        public virtual Application Application { get; set; }

        public Guid MemberId { get; set; }
        public virtual Member Member { get; set; }

        public virtual ICollection<AuthMethodValue> AuthValues { get; set; }

        public virtual ICollection<Role> Roles { get; set; }

        public virtual ICollection<UserAttributeValue> AttributeValues
        { get; set; }
    }


}
