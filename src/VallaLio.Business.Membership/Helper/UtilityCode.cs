/*
 * Converts between an enum member, its name string and a display name from a supplied dictionary.
 * The constructor requires an entry for every enum member. Lookups return null or default(TCode)
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.ExceptionHandling;

namespace VallaLio.Business.Membership.Helper
{
	public class UtilityCode<TCode> where TCode : struct
	{
		private readonly IDictionary<TCode, string> nameValues;

		public UtilityCode(IDictionary<TCode, string> values)
		{
			var type = typeof (TCode);
			foreach (var enumValue in Enum.GetValues(type))
			{
				if (!(values.Any(pair => pair.Key.Equals(enumValue))))
					throw new AppException(string.Format("Type [{0}], not completely configured in the names list.", type.FullName));
			}

			nameValues = values;
		}

		public string GetNameFromCode(TCode code)
		{
			// Returns null for a code with no entry, because the default pair has a null Value.
			return nameValues.FirstOrDefault(pair => pair.Key.Equals(code)).Value;
		}
		
		public string GetNameFromStringCode(string code)
		{
			return nameValues.FirstOrDefault(pair => pair.Key.Equals(GetCode(code))).Value;
		}
		
		public TCode GetCodeFromName(string name)
		{
			// An unknown name gives default(TCode), which is Undefined for both code enums above.
			return nameValues.FirstOrDefault(pair => pair.Value.Equals(name, StringComparison.CurrentCultureIgnoreCase)).Key;
		}
		public string GetStringCode(TCode code)
		{
			return Enum.GetName(typeof(TCode), code);
		}

		public string GetStringCodeFromName(string name)
		{
			return GetStringCode(GetCodeFromName(name));
		}

		public TCode GetCode(string stringCode)
		{
			TCode code;
			
			// Parsing ignores case, so "loginpassword" gives LoginPassword; text that cannot be
			// parsed gives default(TCode).
			if(!Enum.TryParse(stringCode,true, out code))
			{
				return default(TCode);
			}
			return code;
		}
	}
}
