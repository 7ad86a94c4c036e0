/*
 * Entity for an authentication method, looked up elsewhere by its Code, which is required and
 * limited to 100 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using VallaLio.Business.Membership.Domain.AuthMethodAttributeContext;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    public class AuthMethod : EntityAutoInc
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
        /// Attributes whose Method points to this method; the attribute side holds the AuthMethodId
        /// foreign key.
        /// </summary>
        public virtual ICollection<AuthMethodAttribute> Attributes { get; set; }
        #endregion
    }
}
