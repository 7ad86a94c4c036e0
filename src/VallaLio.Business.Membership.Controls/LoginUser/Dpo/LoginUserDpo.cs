/*
 * Holds the user name and password typed at login as bindable, validatable properties; each setter
 * goes through SetProperty so bindings see the change.
 */
using VallaLio.Seed.Helper;
using VallaLio.Seed.ViewModel.Observable;

namespace VallaLio.Business.Membership.LoginUser.Dpo
{
	public class LoginUserDpo : ValidatableBase
	{
		private string userName;
		private string password;

		public string UserName
		{
			get { return userName; }
			set { SetProperty(ref userName, value, MemberHelper.Name(() => UserName)); }
		}

		public string Password
		{
			get { return password; }
			set { SetProperty(ref password, value, MemberHelper.Name(() => Password)); }
		}
	}
}
