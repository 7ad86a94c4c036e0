/*
 * Stores one authentication attribute value for a user. The value is tied to a method code and an
 * attribute code. The value may hold up to 1024 characters and each code up to 100.
 */
using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Seed.NLayer;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Business.Membership.Domain.UserContext;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    public class AuthMethodValue : EntityAutoInc
    {
        [Required, StringLength(1024)]
        public string Value { get; set; }

        [Required, StringLength(100)]
        public string AuthMethodCode { get; set; }

        [Required, StringLength(100)]
        public string AttributeCode { get; set; }

        /// <summary>
        /// Ties the value to a user by that user's Guid identifier.
        /// </summary>
        [Required]
        public Guid UserId { get; set; }
    }
}
