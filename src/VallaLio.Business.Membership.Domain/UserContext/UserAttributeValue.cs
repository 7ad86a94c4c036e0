/*
 * Ties an inherited attribute value to a single user through that user's Guid.
 */
namespace VallaLio.Business.Membership.Domain.UserContext
{
    using VallaLio.Business.Membership.Domain.BaseContext;
    using VallaLio.Seed.NLayer.Domain;
    public class UserAttributeValue : AttributeValue
    {
        public System.Guid UserId { get; set; }
    }
}
