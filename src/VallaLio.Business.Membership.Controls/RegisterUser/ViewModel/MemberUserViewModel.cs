/*
 * Drives the member panel. It holds login credentials in SelectedUser, member details in
 * UserToSave, and the roles picked from the application's role list, then sends them all to the
 * user-management service as one new user. Setting SelectedUser, directly or through Initialize,
 * runs CheckMemberExists. For a new member this copies the login name into UserToSave; for an
 * existing member it loads that member's details from the service by username and password. AddRol
 * and DeleteRol edit RolesAdded. AddMemberUserCommand builds a UserDto with prefixed role codes
 * and login-password attributes, raises UserCreateSuccess when the save succeeds, and otherwise
 * puts business-rule messages in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.RegisterUser.Dpo;
using VallaLio.Business.Membership.LoginUser.Dpo;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.ViewModel.Observable;
using VallaLio.Seed.ViewModel.Command;

namespace VallaLio.Business.Membership.RegisterUser.ViewModel
{
    public class MemberUserViewModel : ObservableBase
    {

        #region Attributes

        /// <summary>
        /// Resolved from the root DI container at the end of the constructor. It stays null in
        /// designer mode, where GetRolesListFromApplication returns sample roles instead of calling
        /// it.
        /// </summary>
        private readonly IUserManagementApplicationService userManagementApplicationService;
       
        /// <summary>
        /// Member details to be saved. For a new member they get the login name; for an existing
        /// member they are replaced by the service's record.
        /// </summary>
        private UserDpo userToSave;
        /// <summary>
        /// Login credentials entered by the user. Their UserName and Password become the
        /// login-password auth attributes of the saved user.
        /// </summary>
        private LoginUserDpo selectedUser;
        private ICommand addMemberUserCommand;
        private ICommand addRol;
        private ICommand deleteRol;
        private RelayCommand closeCommand;
        private ObservableCollection<string> rolesList;
        /// <summary>
        /// Roles chosen for the user, as short names without the application prefix. It stays null
        /// until the first AddRol.
        /// </summary>
        private ObservableCollection<string> rolesAdded;
        private string selectedRolToAdd;
        private string selectedRolToDelete;

        private string errorMessage;
        private string appCodeName;
        private bool isVisibleMember;
        /// <summary>
        /// True means a new member is being created. False means the credentials belong to an
        /// existing member whose details are fetched from the service.
        /// </summary>
        private bool memberNotExists;
        #endregion

        #region Properties


        #region Commands
        public ICommand CloseCommand
        {
            get
            {
                // Created once on first read and then cached, like the other commands. Executing
                // it raises RequestClose.
                return closeCommand
                       ?? (closeCommand = new RelayCommand(OnRequestClose));
            }
        }

        public ICommand AddRol
        {
            get
            {
                return addRol ?? (addRol = new RelayCommand(AddRolExecute, AddRolCanExecute));
            }
        }

        public ICommand DeleteRol
        {
            get
            {
                return deleteRol ?? (deleteRol = new RelayCommand(DeleteRolExecute, DeleteRolCanExecute));
            }
        }
        #endregion

        public LoginUserDpo SelectedUser
        {
            get
            {
                return selectedUser;
            }
            set
            {
                SetProperty(ref selectedUser, value, MemberHelper.Name(() => SelectedUser));
                // The space replacement works on selectedUser after it is set, so "john doe"
                // becomes "john_doe" here and in any UserToSave.UserName copied from it.
                if (SelectedUser != null)
                {
                    selectedUser.UserName = selectedUser.UserName.Replace(" ", "_");
                }
                // Any assignment, even null or the same user, makes the panel visible and reruns
                // the member check.
                IsVisibleMember = true;
                CheckMemberExists();
            }
        }

        public string SelectedRolToAdd
        {
            get
            {
                return selectedRolToAdd;
            }
            set
            {
                SetProperty(ref selectedRolToAdd, value, MemberHelper.Name(() => SelectedRolToAdd));
            }
        }

        public string SelectedRolToDelete
        {
            get
            {
                return selectedRolToDelete;
            }
            set
            {
                SetProperty(ref selectedRolToDelete, value, MemberHelper.Name(() => SelectedRolToDelete));
            }
        }

        public string AppCodeName
        {
            get
            {
                return appCodeName;
            }
            set
            {
                SetProperty(ref appCodeName, value, MemberHelper.Name(() => AppCodeName));
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                SetProperty(ref errorMessage, value, MemberHelper.Name(() => ErrorMessage));
            }
        }
        public ObservableCollection<string> RolesList
        {
            get
            {
                // Loaded lazily on first read, using AppCodeName as it is at that moment; later
                // changes to AppCodeName do not reload the list.
                return rolesList ?? (rolesList = GetRolesListFromApplication());
            }
            set
            {
                SetProperty(ref rolesList, value, MemberHelper.Name(() => RolesList));
            }
        }

        public ObservableCollection<string> RolesAdded
        {
            get
            {
                return rolesAdded;
            }
            set
            {
                SetProperty(ref rolesAdded, value, MemberHelper.Name(() => RolesAdded));
            }
        }

        public ICommand AddMemberUserCommand
        {
            get
            {
                return addMemberUserCommand ?? (addMemberUserCommand = new RelayCommand(AddMemberUserExcecute, AddMemberUserCanExcecute));
            }
        }

        public UserDpo UserToSave
        {
            get
            {
                return userToSave;
            }
            set
            {
                SetProperty(ref userToSave, value, MemberHelper.Name(() => UserToSave));
            }
        }

        public bool IsVisibleMember
        {
            get
            {
                // Designer mode forces true, so the member section is visible on the design
                // surface whatever the field holds.
                return IsInDesignerMode || isVisibleMember;
            }
            set
            {
                SetProperty(ref isVisibleMember, value, MemberHelper.Name(() => IsVisibleMember));
            } 
        }

        public bool MemberNotExists
        {
            get
            {
                return memberNotExists;
            }
            set
            {
                SetProperty(ref memberNotExists, value, MemberHelper.Name(() => MemberNotExists));
            }
        }
        #endregion
        /// <summary>
        /// Raised only after AddUser returns without throwing.
        /// </summary>
        public event EventHandler<UserCreateSuccessEventArgs> UserCreateSuccess;
       
        /// <summary>
        /// Raised by CloseCommand before the panel is hidden.
        /// </summary>
        public event EventHandler RequestClose;


        #region Constructor

        public MemberUserViewModel()
        {
            // MemberNotExists must be true before InitializeList. Setting SelectedUser there runs
            // CheckMemberExists, and the existing-member branch would call the service, which is
            // not resolved yet.
            MemberNotExists = true;
            InitializeList();
            // Undoes the IsVisibleMember = true that the SelectedUser setter left behind during
            // InitializeList.
            IsVisibleMember = false;
            if (IsInDesignerMode)
            {
                return;
            }

            // Skipped in designer mode, which leaves the service null.
            userManagementApplicationService = DiContainerFactory.RootContainer.Resolve<IUserManagementApplicationService>();
        }

        #endregion


        public void Initialize(LoginUserDpo user, bool membersNotExists)
        {
            // Set first because the SelectedUser setter reads it to choose between copying the
            // login name and loading the existing member.
            MemberNotExists = membersNotExists;
            SelectedUser = user;

        }

        private ObservableCollection<string> GetRolesListFromApplication()
        {
            if (IsInDesignerMode)
            {
                return new ObservableCollection<string>()
                {
                    "Role1",
                    "Role2"
                };
            }
            // Stored role codes carry the application code as a prefix, which is stripped for
            // display. "VallaLio.Business.ApplicationTest.Admin" shows as "Admin", and
            // AddMemberUserExcecute adds the prefix back.
            return new ObservableCollection<string>(userManagementApplicationService.QueryRole(AppCodeName, false).Select(s=> s.Code.Replace(AppCodeName+".",string.Empty)));
        }

        #region Private Functions

        private void OnRequestClose()
        {

            // Copying the delegate to a local keeps a subscriber that unsubscribes between the
            // null check and the call from causing a null invocation.
            var handler = RequestClose;
            if (handler != null) handler(this, EventArgs.Empty);
            IsVisibleMember = false;

        }

        private void InitializeList()
        {
           // Assigned through the property, so the setter runs. UserToSave is still null at this
           // point, so GetUserNameForUserToSave has nothing to update.
           SelectedUser = new LoginUserDpo()
            {
                UserName = string.Empty,
                Password = string.Empty,
            };
           
            UserToSave = new UserDpo()
            {
                Email = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                UserName = string.Empty,
            };
            // Also serves as the prefix added to and stripped from role codes, and as the AppCode
            // sent with the new user.
            AppCodeName = "VallaLio.Business.ApplicationTest";

        }

        private bool AddMemberUserCanExcecute()
        {
           // New-member path: it needs credentials, member details and at least one role, and then
           // UserToSave.IsValid decides. With details set but no roles, the result is false.
           if(MemberNotExists)
           {
               if (SelectedUser != null && UserToSave != null && RolesAdded != null && RolesAdded.Count > 0)
               {
                   return UserToSave.IsValid;
               }
               return UserToSave == null;
           }
           // Existing-member path: the member details came from the service, so only a non-empty
           // login name, at least one role and SelectedUser.IsValid are checked.
           if (SelectedUser.UserName != String.Empty && RolesAdded != null && RolesAdded.Count > 0)
           {
               return SelectedUser.IsValid;
           }
            return SelectedUser == null;
        }

        private bool AddRolCanExecute()
        {
            // A null selection disables the command, which keeps null out of RolesAdded.
            return RolesList != null && SelectedRolToAdd != null;
        }

        private bool DeleteRolCanExecute()
        {
            return SelectedRolToDelete != null;
        }

        private void AddMemberUserExcecute()
        {
            // Repeats the role check, so no save goes out without roles even if the command is
            // invoked directly.
            if (UserToSave == null || RolesAdded == null || RolesAdded.Count == 0)
            {
                return;
            }

            try
            {
                // Member details and identifiers come from UserToSave, while the login credentials
                // are attached below from SelectedUser. Each role name gets AppCodeName and a dot
                // put in front, which reverses the stripping in GetRolesListFromApplication.
                var userDto = new UserDto
                {
                    Email = UserToSave.Email,
                    FirstName = UserToSave.FirstName,
                    LastName = UserToSave.LastName,
                    MemberId = UserToSave.MemberId,
                    UidCode = UserToSave.UidCode,
                    UidSerie = UserToSave.UidSerie,
                    UserName = UserToSave.UserName,
                    AppCode = AppCodeName,
                    Roles = RolesAdded.Select(s => AppCodeName+"."+s).ToArray()
                };

                // Starts from the attributes the new UserDto already holds, drops any
                // login-password entries by a case-insensitive match on the method code, and then
                // appends one username entry and one password entry.
                var authAttributes = new List<AuthAttributeDto>(userDto.AuthAttribute);
                authAttributes.RemoveAll(r => r.AuthMethodCode.Equals(CodeConst.AuthMethod.LoginPassword.Code, StringComparison.InvariantCultureIgnoreCase));

                authAttributes.AddRange(new[]
                {
                    new AuthAttributeDto()
                    {
                        AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
                        AttributeCode = CodeConst.AuthAttribute.UserName.Code,
                        Value = SelectedUser.UserName
                    },
                    new AuthAttributeDto()
                    {
                        AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
                        AttributeCode = CodeConst.AuthAttribute.Password.Code,
                        Value = SelectedUser.Password
                    }
                });

                userDto.AuthAttribute = authAttributes.ToArray();

                // If AddUser throws a BusinessRulesException, the success event and the hiding are
                // skipped. Other exception types are not caught here.
                userManagementApplicationService.AddUser(userDto);
                OnUserCreateSuccess(true);
                IsVisibleMember = false;

            }
            catch (BusinessRulesException ex)
            {
                // Each report message is followed by a newline, so messages "A" and "B" give "A",
                // newline, "B", newline.
                ErrorMessage = ex.Report.Aggregate(string.Empty,
                                                  (msg, r) => msg + r.Message + Environment.NewLine);
            }


          
        }

        private void AddRolExecute()
        {
            // The first add creates the collection and assigns it through the property setter.
            // Later adds skip a role that is already in the list.
            if (RolesAdded == null)
            {
                RolesAdded = new ObservableCollection<string>()
                {
                    SelectedRolToAdd
                };
            }
            else
            {
                if (!RolesAdded.Contains(SelectedRolToAdd))
                {
                    RolesAdded.Add(selectedRolToAdd);
                }
            }
        }

        private void DeleteRolExecute()
        {
            // Removing a role that is not in the list leaves the collection unchanged.
            if (RolesAdded == null || SelectedRolToDelete == null)
            {
                return;

            }

            RolesAdded.Remove(SelectedRolToDelete);
        }

        private void GetUserNameForUserToSave()
        {
            // Copies the space-replaced login name. It does nothing while UserToSave is null, as
            // during construction.
            if(UserToSave != null)
            {
                UserToSave.UserName = SelectedUser.UserName;
            }
        }

        private void GetMemberByUser()
        {
            // Looks the member up by the same username and password attribute pair that
            // AddMemberUserExcecute later saves.
            var user = userManagementApplicationService.GetUser(new[]
                {
                    new AuthAttributeDto()
                    {
                        AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
                        AttributeCode = CodeConst.AuthAttribute.UserName.Code,
                        Value = SelectedUser.UserName
                    },
                    new AuthAttributeDto()
                    {
                        AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
                        AttributeCode = CodeConst.AuthAttribute.Password.Code,
                        Value = SelectedUser.Password
                    },
                });

            // Replaces UserToSave rather than editing it. The new object carries MemberId, UidCode
            // and UidSerie, which AddMemberUserExcecute sends back with the save.
            UserToSave = new UserDpo
                {
                    Email = user.Email,
                    LastName = user.LastName,
                    FirstName = user.FirstName,
                    UidCode = user.UidCode, 
                    UidSerie = user.UidSerie,
                    MemberId = user.MemberId,
                    UserName = user.UserName
                };



        }

        private void CheckMemberExists()
        {
            // For an existing member, details are loaded from the service; for a new member, only
            // the login name is copied.
            if (!MemberNotExists)
            {
                GetMemberByUser();
                return;
            }
            GetUserNameForUserToSave();
        }

        private void OnUserCreateSuccess(bool success)
        {
            EventHandler<MemberUserViewModel.UserCreateSuccessEventArgs> handler = UserCreateSuccess;
            // Its only caller, AddMemberUserExcecute, passes true; failures surface through
            // ErrorMessage instead.
            if (handler != null) handler(this, new UserCreateSuccessEventArgs(success));
        
        }

        #endregion

        #region Nested type: UserCreateSuccessEventArgs

        /// <summary>
        /// Carries the outcome flag. Success can be set only at construction or by derived types.
        /// </summary>
        public class UserCreateSuccessEventArgs : EventArgs
        {
            public UserCreateSuccessEventArgs(bool success)
            {
                Success = success;
            }

            public bool Success { get; protected set; }
        }
        #endregion
    }
}
