/*
 * Logs a user in by building a UserService over MembershipCtx, letting it resolve the user from
 * the app code and auth attributes, and mapping the result through ServiceHelper.UserToDto, so no
 * match gives null.
 */
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Service.BaseDto;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Business.Membership.Service.UserAccess
{
    public class UserAccessApplicationService : IUserAccessApplicationService
    {
        public IDataContext MembershipCtx { get; set; }

        public UserDto LoginUser(string appCode, ICollection<AuthAttributeDto> authAttributeInfo)
        {
           return ServiceHelper.UserToDto(new UserService(MembershipCtx).LoginUser(appCode, authAttributeInfo));
        }
    }
}
