/*
 * Carries an identification type's name, code, description and format as a data transfer object
 * with an int key.
 */
using VallaLio.Seed.NLayer.Application;

namespace VallaLio.Business.Membership.Domain.MemberContext
{
	public class UidTypeInfo : EntityDto<int>
	{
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

		public string Format
		{
			get;
			set;
		}

	}
}
