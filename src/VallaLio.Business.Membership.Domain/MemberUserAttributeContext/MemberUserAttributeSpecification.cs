using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.MemberUserAttributeContext
{
    /// <summary>
    /// Holds no query filters for member user attributes yet; add them here.
    /// </summary>
    public class MemberUserAttributeSpecification
    {
    }
}
