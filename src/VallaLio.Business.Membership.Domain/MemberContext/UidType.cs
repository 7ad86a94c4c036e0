/*
 * Entity for a kind of personal uid, with a required name and a required code of at most 50
 * characters. MemberService returns the full list of them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Domain.MemberContext {
    public class UidType : EntityAutoInc {
        [Required(ErrorMessage = "El [Nombre] es requerido.")]
        public String Name { get; set; }

        [Required(ErrorMessage = "El [Codigo] es requerido.")]
        [StringLength(50, ErrorMessage = "El [Codigo] no puede ser mas extenso de 50 caracteres.")]
        public String Code { get; set; }

        public String Description { get; set; }
    }
}
