/*
 * Pairs an authentication method code with the list of code/value entries stored for that method.
 */
using System.Collections.Generic;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
	public class AuthMethodData
	{
		public virtual ICollection<CodeValueContext.CodeValue> AuthData { get; set; }

		public string AuthMethodCode { get; set; }
	}
}
