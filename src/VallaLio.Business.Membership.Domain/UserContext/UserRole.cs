/*
 * Join entity that links a user, keyed by Guid, to a role, keyed by int, with foreign keys and
 * navigation properties on both sides, in the same shape as MemberRole.
 */
using System;

using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.UserContext
{
    public class UserRole : EntityAutoInc
    {
        #region Navigation Properties
        public virtual Guid UserId { get; set; }
        public virtual User User { get; set; }
        
        public virtual int RoleId { get; set; }
        public virtual Role Role { get; set; }
        #endregion
    }
}
