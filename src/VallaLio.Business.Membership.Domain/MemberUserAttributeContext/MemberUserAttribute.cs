/*
 * Entity defining a member user attribute by name and code, with Name required and Code required
 * and limited to 200 characters, twice the limit used for auth method codes.
 */
using System.ComponentModel.DataAnnotations;

using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.MemberUserAttributeContext
{
    public class MemberUserAttribute : EntityAutoInc
    {
        [Required(ErrorMessage =
            "El [Nombre] es requerido.")]
        public string Name { get; set; }
        [Required(ErrorMessage =
            "El [Codigo] es requerido.")]
        [StringLength(200, ErrorMessage =
            "El [Codigo] no puede ser mas extenso de 200 caracteres.")]
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
