/*
 * Holds the logged-in state for binding: the current user, an authentication flag and the last
 * error. Setting LogedUser drives IsAuthenticated, and any other property finishing its change
 * clears the error, so an error stays shown only until the next state change.
 */
using System;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.Helper;
using VallaLio.Seed.ViewModel.Observable;

namespace VallaLio.Business.Membership.Loged.ViewModel
{
	public class LogedViewModel : ObservableBase
	{
		private UserDto logedUser;
		private Exception errorMessage;
		private bool isAuthenticated;

		public LogedViewModel()
		{
			IsAuthenticated = false;

			if (IsInDesignerMode) { }
		}

		public bool IsAuthenticated
		{
			// In designer mode this always reads true, whatever the field holds.
			get { return IsInDesignerMode || isAuthenticated; }
			set { SetProperty(ref isAuthenticated, value, MemberHelper.Name(() => IsAuthenticated)); }
		}

		public UserDto LogedUser
		{
			get { return logedUser; }
			set
			{
				SetProperty(ref logedUser, value, MemberHelper.Name(() => LogedUser));
				// Assigning a user marks the state authenticated; clearing it to null sets it back.
				IsAuthenticated = value != null;
			}
		}

		public Exception ErrorMessage
		{
			get { return errorMessage; }
			set { SetProperty(ref errorMessage, value, MemberHelper.Name(() => ErrorMessage)); }
		}

		protected override void OnPropertyChangedCompleted(string propertyName)
		{
			base.OnPropertyChangedCompleted(propertyName);

			// The name check keeps the clearing from acting on ErrorMessage's own notification, so
			// setting an error does not wipe it at once.
			if (string.Compare(propertyName, MemberHelper.Name(() => ErrorMessage), StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				ErrorMessage = null;
			}
		}
	}
}
