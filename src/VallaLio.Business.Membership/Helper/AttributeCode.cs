/*
 * Maps each attribute code enum member to a display name through UtilityCode, built once in the
 * static constructor. An enum member left out of the dictionary makes that constructor throw.
 */
using System.Collections.Generic;

namespace VallaLio.Business.Membership.Helper
{
	public static class AttributeCode
	{
		static AttributeCode()
		{
			var codeDic = new Dictionary<Code, string>
			{
				{AttributeCode.Code.Undefined, "Undefined"},
				{AttributeCode.Code.UserName, "Nombre de usuario"},
				{AttributeCode.Code.CryptoPass, @"Clave encriptada"}
			};
			Util = new UtilityCode<AttributeCode.Code>(codeDic);
		}

		public enum Code
		{
			Undefined,
			UserName,
			CryptoPass
		}

		public static UtilityCode<AttributeCode.Code> Util { get;private set; }
	}
}
