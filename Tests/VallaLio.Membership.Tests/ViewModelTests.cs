/*
 * Tests drive the login, member-registration and logged-in view models against the user-management
 * service resolved from the Unity root container. Management bootstraps the container and adds the
 * test application and its Admin and Operator roles only where they are missing, so repeated calls
 * and test runs add no duplicates. Register stores a user with a login-password credential through
 * that service, and Login prepares a login view model whose command the test then executes. Each
 * test builds logins with Unique, so tests don't depend on one another or on users left by earlier
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Helper;
using VallaLio.Business.Membership.Loged.ViewModel;
using VallaLio.Business.Membership.LoginUser.Dpo;
using VallaLio.Business.Membership.LoginUser.ViewModel;
using VallaLio.Business.Membership.RegisterUser.ViewModel;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.CodeTable;
using VallaLio.Seed.Dependency;
using Xunit;

namespace VallaLio.Membership.Tests
{
    /// <summary>
    /// The controls' view models over the configured services and the in-memory stand-in, as a new user would use them.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// The application code also prefixes every role code, so the Admin role is stored as App +
        /// ".Admin".
        /// </summary>
        const string App = "VallaLio.Business.ApplicationTest";
        /// <summary>
        /// Bare role names; the member view model is expected to list and add roles by these names,
        /// without the prefix.
        /// </summary>
        static readonly string[] Roles = { "Admin", "Operator" };

        static IUserManagementApplicationService Management()
        {
            // Bootstraps before resolving; tests call Management directly or through Register
            // before building any login or member view model.
            UnityBootstrapping.Initialize();
            var service = DiContainerFactory.RootContainer.Resolve<IUserManagementApplicationService>();
            if (!service.ExistsApplication(App)) service.AddApplication(App, "Application Test", "Application for the tests");
            // Existence is checked role by role, so an application with only some of its roles
            // seeded gets just the missing ones; Code carries the prefix while Name stays bare.
            foreach (var role in Roles.Where(r => !service.ExistsRole(App + "." + r, App)))
                service.AddRole(new RoleDto { Code = App + "." + role, Name = role, AppCode = App });
            return service;
        }

        /// <summary>
        /// "vm" plus the first 12 hex digits of a GUID in "N" format (no hyphens) gives a
        /// 14-character login.
        /// </summary>
        static string Unique() { return "vm" + Guid.NewGuid().ToString("N").Substring(0, 12); }

        static AuthAttributeDto Auth(CodeItem attribute, string value)
        {
            // Every credential attribute built here belongs to the login-password auth method.
            return new AuthAttributeDto { AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code, AttributeCode = attribute.Code, Value = value };
        }

        static UserDto Register(string login)
        {
            // UidSerie reuses the unique login, so each registered member's UidCode and UidSerie
            // pair stays distinct.
            var user = new UserDto { UserName = login, AppCode = App, FirstName = "Ana", LastName = "Diaz", Email = login + "@mail.com", UidCode = CodeConst.UidType.Dni.Code, UidSerie = login };
            user.Roles.Add(App + ".Admin");
            user.AuthAttribute = new[] { Auth(CodeConst.AuthAttribute.UserName, login), Auth(CodeConst.AuthAttribute.Password, "secret") };
            return Management().AddUser(user);
        }

        /// <summary>
        /// Only the credentials are set; callers subscribe to events before executing
        /// CheckUserCommand.
        /// </summary>
        static LoginUserViewModel Login(string login, string password)
        {
            var vm = new LoginUserViewModel();
            vm.CurrentLoginUser.UserName = login;
            vm.CurrentLoginUser.Password = password;
            return vm;
        }

        [Fact]
        public void LoginOfRegisteredUserRaisesSuccessWithThatUser()
        {
            var login = Unique();
            var added = Register(login);
            var vm = Login(login, "secret");
            UserDto user = null;
            // The event is raised during Execute, since the asserts read the captured user right
            // after it.
            vm.UserLoginSuccess += (s, e) => user = e.User;

            vm.CheckUserCommand.Execute(null);

            Assert.Equal(added.Id, user.Id);
            Assert.Same(user, vm.SelectedLoginUser);
            Assert.False(vm.LoginFail);
        }

        [Fact]
        public void LoginOfUnknownUserRaisesUserNotExist()
        {
            Management();
            var vm = Login(Unique(), "secret");
            LoginUserDpo missing = null;
            vm.UserNotExist += (s, e) => missing = e.User;

            vm.CheckUserCommand.Execute(null);

            // The event hands back the same CurrentLoginUser instance, and an unknown user is not
            // a failed attempt: LoginFail stays false and no message is set.
            Assert.Same(vm.CurrentLoginUser, missing);
            Assert.False(vm.LoginFail);
            Assert.Null(vm.ErrorMesagge);
        }

        [Fact]
        public void LoginWithWrongPasswordTwiceRaisesUserLoginFailed()
        {
            var login = Unique();
            Register(login);
            var vm = Login(login, "wrong");
            var failed = 0;
            vm.UserLoginFailed += (s, e) => failed++;

            // The first wrong password only sets LoginFail; the second raises UserLoginFailed
            // once, clears LoginFail and sets the password message followed by a newline.
            vm.CheckUserCommand.Execute(null);
            Assert.Equal(0, failed);
            Assert.True(vm.LoginFail);
            vm.CheckUserCommand.Execute(null);

            Assert.Equal(1, failed);
            Assert.False(vm.LoginFail);
            Assert.Equal("El password no es válido." + Environment.NewLine, vm.ErrorMesagge);
        }

        [Fact]
        public void LoginCommandIsDisabledWhileAFieldIsEmptyAndCloseRaisesRequestClose()
        {
            Management();
            // CheckUserCommand needs both user name and password to be non-empty.
            var vm = Login(string.Empty, string.Empty);
            Assert.False(vm.CheckUserCommand.CanExecute(null));
            vm.CurrentLoginUser.UserName = "ana";
            Assert.False(vm.CheckUserCommand.CanExecute(null));
            vm.CurrentLoginUser.Password = "secret";
            Assert.True(vm.CheckUserCommand.CanExecute(null));

            var closed = false;
            vm.RequestClose += (s, e) => closed = true;
            vm.CloseCommand.Execute(null);
            Assert.True(closed);
        }

        [Fact]
        public void LoginInitializeSetsItsMessages()
        {
            Management();
            var vm = new LoginUserViewModel();
            // The flag chooses the state: false gives the not-created message with LoginFail
            // false, true gives the success message with LoginFail true.
            vm.Initialize(false);
            Assert.False(vm.LoginFail);
            Assert.Equal("El usuario no se ha creado.", vm.ErrorMesagge);
            vm.Initialize(true);
            Assert.True(vm.LoginFail);
            Assert.Equal("El usuario ha sido dado de alta correctamente.", vm.ErrorMesagge);
        }

        [Fact]
        public void MemberRolesListShowsTheApplicationRolesWithoutPrefixAndRolesAreAddedAndDeleted()
        {
            Management();
            var vm = new MemberUserViewModel();
            // A subset check, since the application may hold roles beyond the two seeded here.
            Assert.Subset(new HashSet<string>(vm.RolesList), new HashSet<string>(Roles));
            Assert.DoesNotContain(vm.RolesList, r => r.StartsWith(App + "."));

            // AddRol is disabled until a role is selected.
            Assert.False(vm.AddRol.CanExecute(null));
            vm.SelectedRolToAdd = "Admin";
            vm.AddRol.Execute(null);
            // Adding the same role twice keeps one entry, so RolesAdded ends as Admin, Operator in
            // the order added.
            vm.AddRol.Execute(null);
            vm.SelectedRolToAdd = "Operator";
            vm.AddRol.Execute(null);
            Assert.Equal(Roles, vm.RolesAdded);

            // DeleteRol is likewise disabled until a role to delete is selected.
            Assert.False(vm.DeleteRol.CanExecute(null));
            vm.SelectedRolToDelete = "Admin";
            vm.DeleteRol.Execute(null);
            Assert.Equal(new[] { "Operator" }, vm.RolesAdded);
        }

        [Fact]
        public void MemberAddsNewUserWithPrefixedRolesAndLoginPassword()
        {
            var service = Management();
            var login = Unique();
            var vm = new MemberUserViewModel();
            var created = false;
            vm.UserCreateSuccess += (s, e) => created = e.Success;
            // True starts a new user; the space in the login is expected to become an underscore,
            // so "<login> x" is saved as "<login>_x".
            vm.Initialize(new LoginUserDpo { UserName = login + " x", Password = "secret" }, true);
            Assert.True(vm.IsVisibleMember);
            Assert.Equal(login + "_x", vm.UserToSave.UserName);

            var changed = new List<string>();
            vm.UserToSave.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            vm.UserToSave.FirstName = "Ana";
            vm.UserToSave.LastName = "Diaz";
            vm.UserToSave.Email = login + "@mail.com";
            vm.UserToSave.UidCode = CodeConst.UidType.Passport.Code;
            vm.UserToSave.UidSerie = login;
            // Each setter raises PropertyChanged once with its own name, in the order set.
            Assert.Equal(new[] { "FirstName", "LastName", "Email", "UidCode", "UidSerie" }, changed);
            // With every field filled, the command stays disabled until at least one role is
            // added.
            Assert.False(vm.AddMemberUserCommand.CanExecute(null));
            vm.SelectedRolToAdd = "Admin";
            vm.AddRol.Execute(null);
            Assert.True(vm.AddMemberUserCommand.CanExecute(null));

            vm.AddMemberUserCommand.Execute(null);

            Assert.True(created);
            // Success hides the member panel; stored roles get the application prefix back, and
            // the login-password values are the login and GetCryptoPass of login and password.
            Assert.False(vm.IsVisibleMember);
            var user = service.GetUser(login + "_x");
            Assert.Equal(new[] { App + ".Admin" }, user.Roles);
            Assert.Equal(login, user.UidSerie);
            Assert.Equal(new[] { login + "_x", UserHelper.GetCryptoPass(login + "_x", "secret") },
                user.AuthAttribute.Where(a => a.AuthMethodCode == CodeConst.AuthMethod.LoginPassword.Code).Select(a => a.Value));
        }

        [Fact]
        public void MemberAddRuleFailureSetsErrorMessage()
        {
            var login = Unique();
            Register(login);
            var vm = new MemberUserViewModel();
            var created = false;
            vm.UserCreateSuccess += (s, e) => created = true;
            // Two rules break at once, the three-character password and the login already taken by
            // Register; both messages are joined in that order, each ending with a newline, and
            // the panel stays open.
            vm.Initialize(new LoginUserDpo { UserName = login, Password = "abc" }, true);
            vm.UserToSave.FirstName = "Eva";
            vm.UserToSave.LastName = "Ruiz";
            vm.UserToSave.UidSerie = Unique();
            vm.SelectedRolToAdd = "Admin";
            vm.AddRol.Execute(null);

            vm.AddMemberUserCommand.Execute(null);

            Assert.False(created);
            Assert.True(vm.IsVisibleMember);
            Assert.Equal("La longitud del Password no puede ser menor a 4 caracteres." + Environment.NewLine
                + "El login de usuario ya esta usado." + Environment.NewLine, vm.ErrorMessage);
        }

        [Fact]
        public void MemberInitializeOfExistingUserLoadsItsMember()
        {
            var login = Unique();
            var added = Register(login);
            var vm = new MemberUserViewModel();

            // False loads the existing user's member into UserToSave instead of starting a new
            // one.
            vm.Initialize(new LoginUserDpo { UserName = login, Password = "secret" }, false);

            Assert.True(vm.IsVisibleMember);
            Assert.Equal(added.MemberId, vm.UserToSave.MemberId);
            Assert.Equal(new[] { login, "Ana", "Diaz", login + "@mail.com", CodeConst.UidType.Dni.Code, login },
                new[] { vm.UserToSave.UserName, vm.UserToSave.FirstName, vm.UserToSave.LastName, vm.UserToSave.Email, vm.UserToSave.UidCode, vm.UserToSave.UidSerie });
        }

        [Fact]
        public void LogedUserSetsIsAuthenticatedAndOtherChangeClearsErrorMessage()
        {
            var vm = new LogedViewModel();
            Assert.False(vm.IsAuthenticated);
            vm.ErrorMessage = new Exception("failed");
            Assert.NotNull(vm.ErrorMessage);

            // Setting a user clears the earlier ErrorMessage and sets IsAuthenticated; setting
            // null turns it off again.
            vm.LogedUser = new UserDto { UserName = "ana" };

            Assert.True(vm.IsAuthenticated);
            Assert.Null(vm.ErrorMessage);
            vm.LogedUser = null;
            Assert.False(vm.IsAuthenticated);
        }
    }
}
