/*
 * Carries a role's code, name and description with the application code it belongs to, keyed by
 * int.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Domain.RoleContext
{
	public class RoleInfo : EntityDto<int>
	{
		public string AppCode
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public string Code
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

	}
}
