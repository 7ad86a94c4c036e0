/*
 * Carries one identity document type as a code, a name and a description.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class UidTypeDto : EntityDto<int>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}
