/*
 * Handles application login: it opens a membership data context, lets UserService authenticate the
 * method data for the application code, and turns the returned user into a UserInfo.
 */
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.CodeValueContext;
using VallaLio.Business.Membership.Service.Helper;
using VallaLio.Business.Membership.Domain.UserContext;

namespace VallaLio.Business.Membership.Service
{
    public class UserAccessApplicationService : IUserAccessApplicationService
    {
        public UserInfo LoginUser(string appCode, AuthMethodData authMethodData)
        {

            // A context is requested on every login call and passed to the UserService that
            // performs it.
            var dataContext = ServiceHelper.CreateDataContext();
            var userService = new UserService(dataContext);
            var user = userService.LoginUser(appCode, authMethodData);

            return ServiceHelper.UserToUserInfo(user);
        }
    }
}
