/*
 * Exercises the user management and user access services end to end, as resolved from the
 * bootstrapped root container. The constructor runs before every test. It takes a six-character
 * random key so that application, role and user names differ from run to run, then creates the
 * application, its administrator and operator roles, and a global role. NewUser and Login build
 * DTOs with LoginPassword attributes, and Fails returns the code of the AppException a call
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Helper;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserAccess;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.ExceptionHandling;
using Xunit;

namespace VallaLio.Membership.Tests
{
    /// <summary>
    /// The service jobs through the configured services; each test has an application of its own
    /// with two roles, and a global role.
    /// </summary>
    public class ServiceJobTests
    {
        readonly IUserManagementApplicationService management;
        readonly IUserAccessApplicationService access;
        readonly string app, admin, oper, global, ana, ben;

        public ServiceJobTests()
        {
            UnityBootstrapping.Initialize();
            management = DiContainerFactory.RootContainer.Resolve<IUserManagementApplicationService>();
            access = DiContainerFactory.RootContainer.Resolve<IUserAccessApplicationService>();
            // The "N" format gives 32 hex digits with no hyphens, of which the first six are kept.
            var key = Guid.NewGuid().ToString("N").Substring(0, 6);
            app = "VallaLio.Business.ApplicationTest" + key;
            admin = app + ".Administrator";
            oper = app + ".Operator";
            // The global role is added without an application code.
            global = "Global" + app;
            ana = "ana" + key;
            ben = "ben" + key;
            management.AddApplication(app, "Aplicacion de prueba", null);
            management.AddRole(new RoleDto { AppCode = app, Code = admin, Name = "Administrador" });
            management.AddRole(new RoleDto { AppCode = app, Code = oper, Name = "Operador" });
            management.AddRole(new RoleDto { Code = global, Name = "Global" });
        }

        static List<AuthAttributeDto> Login(string userName, string password)
        {
            return new List<AuthAttributeDto>
            {
                new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "UserName", Value = userName },
                new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "Password", Value = password }
            };
        }

        UserDto NewUser(string login, string password = "secreto")
        {
            return new UserDto
            {
                AppCode = app, UserName = login, FirstName = "Ana", LastName = "Lopez", Email = "ana@example.com",
                UidCode = "Dni", UidSerie = login, Roles = { admin, oper, global }, AuthAttribute = Login(login, password),
                Attributes =
                {
                    new AttributeValueDto { AttributeCode = "Phone", Value = "555", ApplyToUser = true },
                    new AttributeValueDto { AttributeCode = "City", Value = "Rosario" }
                }
            };
        }

        static string Fails(Action call)
        {
            // ThrowsAny also accepts types derived from AppException.
            return Assert.ThrowsAny<AppException>(call).Code;
        }

        [Fact]
        public void AddUser()
        {
            var user = management.AddUser(NewUser(ana));
            Assert.Equal(new[] { "Ana", "Lopez", "ana@example.com", "Dni", ana, app, ana },
                new[] { user.FirstName, user.LastName, user.Email, user.UidCode, user.UidSerie, user.AppCode, user.UserName });
            // The returned roles list the global role before the application roles.
            Assert.Equal(new[] { global, admin, oper }, user.Roles);
            // CustomKey pairs the ApplyToUser flag with the code, so City's unset flag reads as
            // False.
            Assert.Equal(new[] { "False-City", "True-Phone" }, user.Attributes.Select(a => a.CustomKey()));
            // A new user stays inactive until approved.
            Assert.False(user.IsActive);
        }

        [Fact]
        public void LoginUser()
        {
            var user = management.AddUser(NewUser(ana));
            var logged = access.LoginUser(app, Login(ana, "secreto"));
            Assert.Equal(user.Id, logged.Id);
            // A successful login records a last login date.
            Assert.NotNull(logged.LastLoginDate);
            Assert.Equal("InvalidPassword", Fails(() => access.LoginUser(app, Login(ana, "otra"))));
            Assert.Equal("InvalidUserName", Fails(() => access.LoginUser(app, Login(ben, "secreto"))));
            Assert.Equal("InvalidApplication", Fails(() => access.LoginUser(app + "X", Login(ana, "secreto"))));
        }

        [Fact]
        public void DeactivateAndActivateUser()
        {
            // ApproveUser returns the user already active.
            var user = management.ApproveUser(management.AddUser(NewUser(ana)).Id);
            Assert.True(user.IsActive);
            management.DeactivateUser(user);
            Assert.False(management.GetUser(user.Id).IsActive);
            management.ActivateUser(user);
            Assert.True(management.GetUser(user.Id).IsActive);
        }

        [Fact]
        public void ModifyUser()
        {
            var dto = management.AddUser(NewUser(ana));
            dto.FirstName = "Ana Maria";
            dto.LastName = "Perez";
            dto.Email = "am@example.com";
            dto.Roles = new[] { oper };
            dto.Attributes = new[] { new AttributeValueDto { AttributeCode = "Phone", Value = "556", ApplyToUser = true } };
            dto.AuthAttribute = Login(ana, "nueva");
            // ModifyUser replaces the names, email, roles, attributes and password in a single
            // call.
            management.ModifyUser(dto);

            var user = management.GetUser(dto.Id);
            Assert.Equal(new[] { "Ana Maria", "Perez", "am@example.com" }, new[] { user.FirstName, user.LastName, user.Email });
            Assert.Equal(new[] { oper }, user.Roles);
            Assert.Equal("True-Phone=556", string.Join(",", user.Attributes.Select(a => a.CustomKey() + "=" + a.Value)));
            Assert.Equal(user.Id, access.LoginUser(app, Login(ana, "nueva")).Id);
            // After the change only the new password is accepted.
            Assert.Equal("InvalidPassword", Fails(() => access.LoginUser(app, Login(ana, "secreto"))));
        }

        [Fact]
        public void GetUserApproveUserAndGetMember()
        {
            var user = management.AddUser(NewUser(ana));
            Assert.Equal(ana, management.GetUser(user.Id).UserName);
            Assert.Equal(user.Id, management.GetUser(ana).Id);
            Assert.Equal(user.Id, management.GetUser(Login(ana, "secreto")).Id);
            // Looking a user up by login attributes gives null on a wrong password rather than an
            // error, while an empty list fails with AuthMethodUninformed.
            Assert.Null(management.GetUser(Login(ana, "otra")));
            Assert.Equal("AuthMethodUninformed", Fails(() => management.GetUser(new List<AuthAttributeDto>())));
            Assert.True(management.ApproveUser(user.Id).IsActive);
            // Approving an approved user fails with UserIsApproved.
            Assert.Equal("UserIsApproved", Fails(() => management.ApproveUser(user.Id)));
            var member = management.GetMember("Dni", ana);
            // The member is found by uid code and serie, and its DTO carries no user name.
            Assert.Equal(new object[] { user.MemberId, "Ana", null }, new object[] { member.MemberId, member.FirstName, member.UserName });
        }

        [Fact]
        public void DeleteUser()
        {
            var user = management.AddUser(NewUser(ana));
            var other = management.AddUser(NewUser(ben));
            management.DeleteUser(user.Id);
            Assert.Null(management.GetUser(user.Id));
            Assert.Null(management.GetUser(ana));
            Assert.Equal(new[] { global, admin, oper }, management.GetUser(other.Id).Roles);
            // Deleting one user leaves the other user's roles and the application's roles intact.
            Assert.Equal(new[] { admin, oper }, management.QueryRole(app).Select(r => r.Code));
            // A missing user is reported as ArgumentException, not AppException.
            Assert.Equal("User don't exists.", Assert.Throws<ArgumentException>(() => management.DeleteUser(user.Id)).Message);
        }

        [Fact]
        public void RolesApplicationsAndUidTypes()
        {
            // With false the global roles are left out; with true every role returned belongs to
            // the application or to none.
            Assert.Equal(new[] { admin, oper }, management.QueryRole(app, false).Select(r => r.Code));
            var withGlobals = management.QueryRole(app, true);
            Assert.Contains(global, withGlobals.Select(r => r.Code));
            Assert.All(withGlobals, r => Assert.Contains(r.AppCode, new[] { null, app }));
            Assert.True(management.ExistsApplication(app));
            Assert.False(management.ExistsApplication(app + "X"));
            Assert.True(management.ExistsRole(oper, app));
            Assert.True(management.ExistsRole(global));
            // A global role is not found when an application code is given.
            Assert.False(management.ExistsRole(global, app));
            Assert.Equal("InvalidApplication", Fails(() => management.AddRole(new RoleDto { AppCode = app + "X", Code = app + "X.Administrator", Name = "Administrador" })));
            Assert.Equal(new[] { "Dni", "Other", "Cuit", "Passport" }, management.QueryUidType().Select(t => t.Code));
        }

        [Fact]
        public void UserChecksStayInForce()
        {
            var user = management.AddUser(NewUser(ana));
            var dto = NewUser(ben);
            dto.UserName = "";
            // Empty names and names with spaces or "@" are refused.
            Assert.Equal("InvalidUserName", Fails(() => management.AddUser(dto)));
            dto.UserName = "ben lopez@x";
            Assert.Equal("InvalidUserName", Fails(() => management.AddUser(dto)));
            Assert.Equal("PasswordTooShort", Fails(() => management.AddUser(NewUser(ben, "abc"))));
            dto = NewUser(ben);
            dto.AuthAttribute = Login(ana, "secreto");
            // A login already used by another user is refused even though the uid differs.
            Assert.Equal("DuplicateLogin", Fails(() => management.AddUser(dto)));

            var other = management.AddUser(NewUser(ben));
            other.UidSerie = ana;
            // Changing a user's serie to one already in use fails on modify.
            Assert.Equal("DuplicateUid", Fails(() => management.ModifyUser(other)));
            Assert.Equal("User don't exists.", Assert.Throws<ArgumentException>(() => management.ApproveUser(Guid.NewGuid())).Message);
            // Approving or deactivating an unknown id throws ArgumentException.
            Assert.Throws<ArgumentException>(() => management.DeactivateUser(new UserDto { Id = Guid.NewGuid() }));
        }
    }
}
