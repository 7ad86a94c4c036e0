/*
 * Carries a user account: names, email, identity document code and number, active state and last
 * login, plus collections of credentials, role codes and attribute values. The constructor fills
 * the collections with empty lists so the UserDtoExtension helpers can read and copy them right
 * away; those helpers later replace them with arrays.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class UserDto : EntityDto<System.Guid>
    {
        public UserDto()
        {
            Attributes = new List<AttributeValueDto>();
            AuthAttribute = new List<AuthAttributeDto>();
            Roles = new List<string>();
        }

        public string UserName { get; set; }

        public string AppCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string UidCode { get; set; }

        public string UidSerie { get; set; }

        public Guid MemberId { get; set; }

        public ICollection<AuthAttributeDto> AuthAttribute { get; set; }

        public ICollection<string> Roles { get; set; }

        public ICollection<AttributeValueDto> Attributes { get; set; }

        public bool IsActive { get; set; }

        public DateTimeOffset? LastLoginDate { get; set; }
    }
}
