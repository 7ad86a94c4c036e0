/*
 * Join entity that links a member, keyed by Guid, to a role, keyed by int, exposing both the
 * foreign keys and the navigation properties.
 */
using System;

using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.MemberContext
{
    public class MemberRole : EntityAutoInc
    {
        #region Navigation Properties
        public virtual Guid MemberId { get; set; }
        public virtual Member Member { get; set; }
        
        public virtual int RoleId { get; set; }
        public virtual Role Role { get; set; }
        #endregion
    }
}
