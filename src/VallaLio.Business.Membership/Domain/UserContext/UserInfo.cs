/*
 * Holds a user's profile data and three collections: authentication methods with their code/value
 * data, role codes, and attributes. It also has the methods that read and write those collections.
 * Every lookup matches codes case-insensitively under the current culture. Attribute reads prefer
 * the user-flagged entry, while attribute writes match on code and flag together.
 */
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using System;
using System.Collections.Generic;
using VallaLio.Business.Membership.Helper;
using VallaLio.Seed.NLayer.Application;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Business.Membership.Domain.MemberUserAttributeContext;
using System.Linq;
using VallaLio.Seed.ExceptionHandling;

namespace VallaLio.Business.Membership.Domain.UserContext
{
	public class UserInfo : EntityDto<Guid>
	{
		/// <summary>
		/// Starts all three collections empty so the lookups work on a new instance.
		/// </summary>
		public UserInfo()
		{
			AuthMethods = new List<AuthMethodData>();
			Roles = new List<string>();
			Attributes = new List<AttributeInfo>();
		}

		public string AppCode { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		/// <summary>
		/// For LastName "Smith" and FirstName "Ana" this gives "Smith, Ana".
		/// </summary>
		public string FullName
		{
			get
			{
				return String.Format("{0}, {1}", LastName, FirstName);
			}
		}

		public string Email { get; set; }

		public string UidCode { get; set; }

		public string UidSerie { get; set; }

		/// <summary>
		/// Recomputed on each read from UidCode and UidSerie; it has no setter.
		/// </summary>
		public string Uid
		{
			get
			{
				return UidHelper.Encode(UidCode, UidSerie);
			}
		}

		public Guid MemberId { get; set; }

		public virtual ICollection<AuthMethodData> AuthMethods
		{
			get;
			set;
		}
		public virtual ICollection<String> Roles
		{
			get;
			set;
		}
		public virtual ICollection<AttributeInfo> Attributes
		{
			get;
			set;
		}

		public string GetAttributeValue(string attributeCode)
		{
			// Falls back to any entry with the code when none is flagged ApplyToUser, and returns
			// null if neither pass finds one.
			var info = Attributes.FirstOrDefault(attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && (attribute.ApplyToUser))
						?? Attributes.FirstOrDefault(attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase));

			if(info != null)
			{
				return info.Value;
			}
			return null;
		}

		public void SetAttributeValue(string attributeCode, string value, bool applyToUser = true)
		{
			// The flag is part of the match, so a code can hold one flagged and one unflagged
			// entry; a miss appends a new entry.
			var info = Attributes.FirstOrDefault(
							attribute => attribute.AttributeCode.Equals(attributeCode, StringComparison.CurrentCultureIgnoreCase) && ((attribute.ApplyToUser == applyToUser))
				);
			if (info == null)
			{
				Attributes.Add(new AttributeInfo() { ApplyToUser=applyToUser, AttributeCode = attributeCode, Value = value });
			}
			else
			{
				info.Value = value;
			}
		}

		public bool InRol(string rolCode)
		{
			return Roles.Any(s => s.Equals(rolCode, StringComparison.CurrentCultureIgnoreCase));
		}

		public string GetAuthValue(string methodCode, string valueCode)
		{
			// A missing method and a missing value both give null.
			var methodData = AuthMethods.FirstOrDefault(data => data.AuthMethodCode.Equals(methodCode, StringComparison.CurrentCultureIgnoreCase));
			if (methodData == null) return null;

			var codeValue = methodData.AuthData.FirstOrDefault(
							   item => item.Code.Equals(valueCode, StringComparison.CurrentCultureIgnoreCase)
				);
			if (codeValue != null)
			{
				return codeValue.Value;
			}

			return null;
		}

		public void SetAuthValue(string methodCode, string valueCode, string value)
		{
			var methodData = AuthMethods.FirstOrDefault(data => data.AuthMethodCode.Equals(methodCode, StringComparison.CurrentCultureIgnoreCase));
			// A missing method is not created here; it must already be in AuthMethods.
			if (methodData == null)
			{
				throw new AppException(string.Format("El metodo de autenticación: [{0}], no esta configurado para el usuario.", methodCode), "NotValidMethod");
			}
			var codeValue = methodData.AuthData.FirstOrDefault(
							   item => item.Code.Equals(valueCode, StringComparison.CurrentCultureIgnoreCase)
				);

			if (codeValue == null)
			{
				methodData.AuthData.Add(new Domain.CodeValueContext.CodeValue() { Value = value, Code = valueCode });
			}
			else
			{
				codeValue.Value = value;
			}
		}
	}
}
