/*
 * Abstract base for a coded attribute value: a required code of at most 100 characters paired with
 * a free-text value.
 */
using System.ComponentModel.DataAnnotations;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.BaseContext {
    public abstract class AttributeValue : EntityAutoInc {
        public string Value { get; set; }

        [StringLength(100), Required]
        public string AttributeCode { get; set; }
    }
}
