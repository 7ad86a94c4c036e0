/*
 * Carries one credential value, found by its attribute code together with its auth method code.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class AuthAttributeDto : EntityDto<int>
    {
        public string AttributeCode { get; set; }

        public string Value { get; set; }

        public string AuthMethodCode { get; set; }
    }
}
