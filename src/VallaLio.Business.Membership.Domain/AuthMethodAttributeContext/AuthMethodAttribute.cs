/*
 * Entity for one named attribute of an authentication method, with Name required and Code required
 * and limited to 100 characters through data annotations.
 */
using System.ComponentModel.DataAnnotations;

using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.AuthMethodAttributeContext
{
    public class AuthMethodAttribute : EntityAutoInc
    {
        [Required(ErrorMessage =
            "El [Nombre] es requerido.")]
        public string Name { get; set; }
        [Required(ErrorMessage =
            "El [Codigo] es requerido.")]
        [StringLength(100, ErrorMessage =
            "El [Codigo] no puede ser mas extenso de 100 caracteres.")]
        public string Code { get; set; }
        public string Description { get; set; }

        #region Navigation Properties
        /// <summary>
        /// Foreign key to the owning AuthMethod. AuthMethodAttributeService sets the Method
        /// navigation property rather than this id when it creates an attribute.
        /// </summary>
        public virtual int AuthMethodId { get; set; }
        public virtual AuthMethod Method { get; set; }
        #endregion
    }
}
