/*
 * Defines the application entity: a required name, a required code of at most 120 characters, an
 * optional description, and collections of the users and roles linked to it. Validation fails with
 * the Spanish messages attached to each attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VallaLio.Seed.NLayer;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Domain.RoleContext;

namespace VallaLio.Business.Membership.Domain.ApplicationContext
{
    public class Application: EntityAutoInc
    {
        /// <summary>
        /// Nombre
        /// </summary>
        [Required(ErrorMessage = "El [Nombre] es requerido.")]
        public String Name { get; set; }

        /// <summary>
        /// Código
        /// </summary>
        [Required(ErrorMessage = "El [Codigo] es requerido.")]
        [StringLength(120, ErrorMessage = "El [Codigo] no puede ser mas extenso de 120 caracteres.")]
        public String Code { get; set; }

        /// <summary>
        /// Descripción
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Invocador(es).
        /// </summary>
        public virtual ICollection<User> Users { get; set; }

        /// <summary>
        /// Roles de aplicación.
        /// </summary>
        public virtual ICollection<Role> Roles { get; set; }
    }
}
