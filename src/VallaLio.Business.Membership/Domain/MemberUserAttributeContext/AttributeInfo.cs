/*
 * Holds one attribute code and value, flagged as applying to the user or not.
 */
namespace VallaLio.Business.Membership.Domain.MemberUserAttributeContext
{
	public class AttributeInfo
	{
		public string AttributeCode { get; set; }
		public string Value { get; set; }
		public bool ApplyToUser { get; set; }
	}
}
