/*
 * Attribute value that belongs to a member through its MemberId.
 */
using VallaLio.Business.Membership.Domain.BaseContext;

namespace VallaLio.Business.Membership.Domain.MemberContext {
    public class MemberAttributeValue : AttributeValue {
        public System.Guid MemberId { get; set; }
    }
}
