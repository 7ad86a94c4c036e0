/*
 * Entity storing one value for an authentication method attribute, tied to that attribute by its
 * integer key and to a member by a Guid.
 */
using System;

using VallaLio.Business.Membership.Domain.AuthMethodAttributeContext;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.MemberContext
{
    public class AuthMethodValue : EntityAutoInc
    {
        public string Value { get; set; }

        #region Navigation Properties
        public virtual int AuthMethodAttributeId { get; set; }
        public virtual AuthMethodAttribute Attribute { get; set; }

        /// <summary>
        /// Only the member key is held here, with no Member navigation property.
        /// </summary>
        public virtual Guid MemberId { get; set; }
        #endregion
    }
}
