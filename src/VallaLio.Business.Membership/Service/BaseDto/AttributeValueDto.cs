/*
 * Carries one attribute value of an entity. Its custom key joins ApplyToUser and AttributeCode,
 * for example "True-Color", the same pair SetAttributeValue uses to find an entry.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class AttributeValueDto : EntityDtoCustomKey<string>
    {
        public int EntityId { get; set; }

        public string AttributeCode { get; set; }

        public string Value { get; set; }

        public bool ApplyToUser { get; set; }

        public override string CustomKey()
        {
            return string.Format("{0}-{1}", this.ApplyToUser, this.AttributeCode);
        }
    }
}
