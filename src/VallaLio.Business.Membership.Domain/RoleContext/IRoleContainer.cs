/*
 * Defines a contract for types that expose one Role through a getter.
 */
namespace VallaLio.Business.Membership.Domain.RoleContext
{
    public interface IRoleContainer
    {
        Role Role { get; }
    }
}
