/*
 * Carries one attribute value of an entity, keyed by its flag and code.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class AttributeDto : EntityDtoCustomKey<string>
    {

        public AttributeDto()
        {
        }

        public int EntityId { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
        public bool ApplyToUser { get; set; }

        public override string CustomKey()
        {
            // True with code "lang" gives "True-lang", so each flag gets its own key.
            return string.Format("{0}-{1}", ApplyToUser, AttributeCode);
        }
    }
}
