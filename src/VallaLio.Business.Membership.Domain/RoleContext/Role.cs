/*
 * Describes a role entity with a required name, a required code of at most 200 characters, an
 * optional description, an optional link to one application, and the users and members that hold
 * it.
 */
namespace VallaLio.Business.Membership.Domain.RoleContext
{
    using ApplicationContext;
    using MemberContext;
    using VallaLio.Seed.NLayer.Domain;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using UserContext;
    public class Role : EntityAutoInc
    {
        /// <summary>
        /// Both collections start empty so that code can add users or members to a new role without
        /// checking for null.
        /// </summary>
        public Role()
        {
            Users = new HashSet<User>();
            Members = new HashSet<Member>();
        }
        [Required(ErrorMessage = "El [Nombre] es requerido.")]
        public String Name { get; set; }

        [Required(ErrorMessage = "El [Codigo] es requerido.")]
        [StringLength(200, ErrorMessage = "El [Codigo] no puede ser mas extenso de 200 caracteres.")]
        public String Code { get; set; }

        public String Description { get; set; }

        public virtual Application Application { get; set; }
        /// <summary>
        /// This id is nullable, so a role can exist without any application.
        /// </summary>
        public Nullable<int> ApplicationId { get; set; }

        public virtual ICollection<User> Users { get; set; }

        public virtual ICollection<Member> Members { get; set; }

    }
}
