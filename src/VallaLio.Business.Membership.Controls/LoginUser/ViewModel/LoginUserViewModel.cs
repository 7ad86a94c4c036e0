/*
 * Drives a login form. The user types a name and password into CurrentLoginUser, and
 * CheckUserCommand sends them as two login-password attributes to the application service taken
 * from the DI container. The outcome is raised through events: a success stores the returned user
 * and raises UserLoginSuccess, while a business-rule failure either reports an unknown user or
 * counts failed tries. LoginFail starts true and is set false once a final outcome is reached. Any
 * property change other than the error message clears that message.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.LoginUser.Dpo;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserAccess;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.ViewModel.Command;
using VallaLio.Seed.ViewModel.Observable;

namespace VallaLio.Business.Membership.LoginUser.ViewModel
{
	public class LoginUserViewModel : ObservableBase
	{
		#region Fields

		private IUserAccessApplicationService userAccessApplicationService;

		private UserDto selectedLoginUser;
		private LoginUserDpo currentLoginUser;
		private ICommand checkUserCommand;
		private RelayCommand closeCommand;
		private string appCodeName;
		private string errorMessage;
		private bool loginFail;
		/// <summary>
		/// Counts business-rule failures other than an unknown user; it goes back to zero when the
		/// user is not found.
		/// </summary>
		private int loginTryCount;

		#endregion

		#region Constructors

		public LoginUserViewModel()
		{
			// Must run first: it creates the empty CurrentLoginUser that CheckUserCanExecute reads
			// without a null check.
			InitializeList();
			LoginFail = true;

			if (IsInDesignerMode) { }
		}

		#endregion

		#region Events

		public event EventHandler<UserInfoEventArgs> UserLoginSuccess;
		public event EventHandler<LoginUserDpoEventArgs> UserLoginFailed;
		public event EventHandler<LoginUserDpoEventArgs> UserNotExist;

		public event EventHandler RequestClose;

		#endregion

		#region ICommannd

		public ICommand CloseCommand
		{
			// Created on first read and cached, so every binding gets the same command.
			get { return closeCommand ?? (closeCommand = new RelayCommand(OnRequestClose)); }
		}

		public ICommand CheckUserCommand
		{
			get { return checkUserCommand ?? (checkUserCommand = new RelayCommand(CheckUserExecute, CheckUserCanExecute)); }
		}

		#endregion

		#region Properties

		public string AppCodeName
		{
			get { return appCodeName; }
			set { SetProperty(ref appCodeName, value, MemberHelper.Name(() => AppCodeName)); }
		}

		public bool LoginFail
		{
			// In designer mode this always reads true.
			get { return IsInDesignerMode || loginFail; }
			set { SetProperty(ref loginFail, value, MemberHelper.Name(() => LoginFail)); }
		}

		public UserDto SelectedLoginUser
		{
			get { return selectedLoginUser; }
			set
			{
				SetProperty(ref selectedLoginUser, value, MemberHelper.Name(() => SelectedLoginUser));
				// IsSelectedLoginUser is computed from SelectedLoginUser, so its change has to be
				// announced here by hand.
				NotifyPropertyChanged(MemberHelper.Name(() => IsSelectedLoginUser));
			}
		}

		public LoginUserDpo CurrentLoginUser
		{
			get { return currentLoginUser; }
			set { SetProperty(ref currentLoginUser, value, MemberHelper.Name(() => CurrentLoginUser)); }
		}

		public string ErrorMesagge
		{
			get { return errorMessage; }
			set { SetProperty(ref errorMessage, value, MemberHelper.Name(() => ErrorMesagge)); }
		}

		public bool IsSelectedLoginUser
		{
			get { return SelectedLoginUser != null; }
		}

		#endregion

		#region Public Members

		/// <summary>
		/// LoginFail takes the flag as given, and the message is assigned after it so the clearing
		/// in OnPropertyChangedCompleted does not wipe it.
		/// </summary>
		public void Initialize(bool success)
		{
			LoginFail = success;
			ErrorMesagge = success
				? "El usuario ha sido dado de alta correctamente."
				: "El usuario no se ha creado.";
		}

		#endregion

		#region Overrides Members

		protected override void OnPropertyChangedCompleted(string propertyName)
		{
			base.OnPropertyChangedCompleted(propertyName);

			if (string.Compare(propertyName, MemberHelper.Name(() => ErrorMesagge), StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				ErrorMesagge = null;
			}
		}

		#endregion

		#region Initialize

		private void InitializeList()
		{
			CurrentLoginUser = new LoginUserDpo { UserName = string.Empty, Password = string.Empty };
			// The service is resolved once from the root container and used for every login
			// attempt.
			userAccessApplicationService = DiContainerFactory.RootContainer.Resolve<IUserAccessApplicationService>();
			AppCodeName = "VallaLio.Business.ApplicationTest";
		}

		#endregion

		#region Command Executions

		private void OnRequestClose()
		{
			var handler = RequestClose;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private bool CheckUserCanExecute()
		{
			// With either field empty, the command is enabled only if an earlier login already
			// selected a user; for example, a typed name with an empty password and no selected
			// user gives false.
			if (CurrentLoginUser.UserName == string.Empty || CurrentLoginUser.Password == string.Empty)
			{
				return IsSelectedLoginUser;
			}

			return CurrentLoginUser != null;
		}

		private void CheckUserExecute()
		{
			if (CurrentLoginUser == null) { return; }

			try
			{
				// Both attributes carry the LoginPassword method code; the attribute code tells
				// the name apart from the password.
				UserDto user = userAccessApplicationService.LoginUser(AppCodeName
					, new[]
					{
						new AuthAttributeDto
						{
							AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
							AttributeCode = CodeConst.AuthAttribute.UserName.Code,
							Value = CurrentLoginUser.UserName
						},
						new AuthAttributeDto
						{
							AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code,
							AttributeCode = CodeConst.AuthAttribute.Password.Code,
							Value = CurrentLoginUser.Password
						}
					});

				// Set before the event is raised, so handlers already see IsSelectedLoginUser as
				// true.
				SelectedLoginUser = user;
				OnUserLoginSuccess(SelectedLoginUser);
				LoginFail = false;
			}
			catch (BusinessRulesException ex)
			{
				// A report entry coded InvalidUserName, in any letter case, means the user does not
				// exist. This path sets no error message.
				var userNotFound = ex.Report.FirstOrDefault(r => r.Code.Equals("InvalidUserName", StringComparison.InvariantCultureIgnoreCase));
				if (userNotFound != null)
				{
					// An unknown user restarts the count, so earlier wrong passwords do not carry
					// over.
					loginTryCount = 0;
					OnUserNotExists(CurrentLoginUser);
					LoginFail = false;
					return;
				}

				loginTryCount++;
				// Example: the first wrong password makes the count 1 and only shows the message;
				// the second makes it 2, raises UserLoginFailed and sets LoginFail false; a third
				// makes it 3 and raises nothing, because the check is for equality.
				if (loginTryCount == 2)
				{
					OnUserLoginFailed(CurrentLoginUser);
					LoginFail = false;
				}
				// Each report message is followed by a newline; this is set last so the LoginFail
				// change above does not clear it.
				ErrorMesagge = ex.Report.Aggregate(string.Empty, (msg, r) => msg + r.Message + Environment.NewLine);
			}
		}

		#endregion

		#region Service Callback

		private void OnUserLoginSuccess(UserDto user)
		{
			// Copying the handler to a local keeps a listener that unsubscribes between the check
			// and the call from causing a null call.
			var handler = UserLoginSuccess;
			if (handler != null)
			{
				handler(this, new UserInfoEventArgs(user));
			}
		}

		private void OnUserLoginFailed(LoginUserDpo user)
		{
			var handler = UserLoginFailed;
			if (handler != null)
			{
				handler(this, new LoginUserDpoEventArgs(user));
			}
		}

		private void OnUserNotExists(LoginUserDpo user)
		{
			var handler = UserNotExist;
			if (handler != null)
			{
				handler(this, new LoginUserDpoEventArgs(user));
			}
		}

		#endregion

		#region EventArgs

		/// <summary>
		/// Carries the user the service returned; the setter is protected, so only derived types
		/// can replace it.
		/// </summary>
		public class UserInfoEventArgs : EventArgs
		{
			public UserInfoEventArgs(UserDto user)
			{
				User = user;
			}

			public UserDto User { get; protected set; }
		}

		/// <summary>
		/// Carries the typed name and password of the attempt, for the failed and unknown-user
		/// events.
		/// </summary>
		public class LoginUserDpoEventArgs : EventArgs
		{
			public LoginUserDpoEventArgs(LoginUserDpo user)
			{
				User = user;
			}

			public LoginUserDpo User { get; protected set; }
		}

		#endregion
	}
}
