/*
 * Follows the same pattern for authentication method codes: the static constructor passes each
 * enum member's display name to UtilityCode, which throws if a member is missing.
 */
using System.Collections.Generic;

namespace VallaLio.Business.Membership.Helper
{
	public static class AuthMethodCode
	{
		static AuthMethodCode()
		{
			var codeDic = new Dictionary<Code, string>
			{
				{AuthMethodCode.Code.Undefined, "Undefined"},
				{AuthMethodCode.Code.LoginPassword, "Login y password"}
			};
			Util = new UtilityCode<AuthMethodCode.Code>(codeDic);
		}

		public enum Code
		{
			Undefined,
			LoginPassword
		}

		public static UtilityCode<AuthMethodCode.Code> Util { get;private set; }
	}
}
