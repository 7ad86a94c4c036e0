/*
 * Holds one named value as a code and string value pair.
 */
namespace VallaLio.Business.Membership.Domain.CodeValueContext
{
	public class CodeValue
	{
		public string Code { get; set; }
		public string Value { get; set; }
	}
}
