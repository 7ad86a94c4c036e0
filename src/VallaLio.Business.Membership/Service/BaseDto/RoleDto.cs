/*
 * Carries a role's code, name and description, together with the code of the application it
 * belongs to.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class RoleDto : EntityDto<int>
    {
        public string AppCode { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}
