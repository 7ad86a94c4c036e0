using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Seed.NLayer.ExceptionHandling;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VallaLio.Business.Membership.Service
{
	/// <summary>
	/// Remote contract for managing users, roles, applications and identification types.
	/// </summary>
	[ServiceContract]
	public interface IUserManagementApplicationService
	{
		/// <summary>
		/// Añade (y activa) un/a usuario/a en el sistema.
		/// </summary>
		/// <param name="user"></param>
		/// <returns>Información completa del usuario añadido.</returns>
		[OperationContract]
		[FaultContract(typeof(BusinessRulesFaultDetail))]
		UserInfo AddUser(UserInfo user);

		/// <summary>
		/// Desactiva un usuario dado.
		/// </summary>
		/// <param name="user"></param>
		[OperationContract]
		[FaultContract(typeof(BusinessRulesFaultDetail))]
		void DeactivateUser(UserInfo user);

		/// <summary>
		/// Activa un usuario dado.
		/// </summary>
		/// <param name="user"></param>
		[OperationContract]
		[FaultContract(typeof(BusinessRulesFaultDetail))]
		void ActivateUser(UserInfo user);

		/// <summary>
		/// Modifica los datos del usuario pasado como parámetro.
		/// </summary>
		/// <param name="user">Información completa del usuario a modificar.</param>
		/// <returns>Información completa del usuario modificado.</returns>
		[OperationContract]
		[FaultContract(typeof(BusinessRulesFaultDetail))]
		UserInfo ModifyUser(UserInfo user);
		/// <summary>
		/// Finds a member by authentication data alone, without an application code.
		/// </summary>
		[OperationContract]
		UserInfo GetMember(AuthMethodData authMethodData);


		// *******************************************************************************
		// * Métodos a utilizar por los clientes
		// *******************************************************************************

		/// <summary>
		/// Obtiene el usuario con Id dado
		/// </summary>
		/// <param name="userId">Id del usuario</param>
		/// <returns></returns>
		[OperationContract]
		UserInfo GetUser(Guid userId);

		/// <summary>
		/// Obtiene el usuario con el método de autenticidad dado.
		/// </summary>
		/// <param name="appCode">Aplicación donde buscar</param>
		/// <param name="authMethodData">Método de autenticidad</param>
		/// <returns></returns>
		[OperationContract(Name = "GetUserByAuthMethod")]
		UserInfo GetUser(string appCode, AuthMethodData authMethodData);

		/// <summary>
		/// Obtiene el usuario buscando por email en la aplicación.
		/// </summary>
		/// <param name="appCode">Aplicación donde se busca el usuario.</param>
		/// <param name="email">Correo del usuario.</param>
		/// <returns></returns>
		[OperationContract]
		UserInfo GetUserByEmail(string appCode, string email);

		/// <summary>
		/// Obtiene la información completa del usuario.
		/// </summary>
		/// <param name="appCode"></param>
		/// <param name="uid"></param>
		/// <returns></returns>
		[OperationContract]
		UserInfo GetUserByUid(string appCode, string uid);

		/// <summary>
		/// Obtiene el user completo, pertenciente al miembro dado.
		/// </summary>
		/// <param name="appCode">Aplicación donde buscar</param>
		/// <param name="memberId">Miembro</param>
		/// <returns></returns>
		[OperationContract(Name = "GetUserByMember")]
		UserInfo GetUser(string appCode, Guid memberId);

		/// <summary>
		/// Obtienen la información de un miembro, con el email dado.
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		[OperationContract]
		UserInfo GetMemberByEmail(string email);

		/// <summary>
		/// Obtiene la información de un miembro, dado un Uid.
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		[OperationContract]
		UserInfo GetMemberByUid(string uid);

		/// <summary>
		/// Obtiene los roles definidos en una aplicación. Si no existe la aplicación los de las globales.
		/// </summary>
		/// <returns></returns>
		[OperationContract]
		IEnumerable<RoleInfo> GetRoles(string appCode, bool includeGlobals= false);

		/// <summary>
		/// Añade una nueva aplicación al sistema.
		/// </summary>
		/// <param name="appCode">Código de aplicación.</param>
		/// <param name="appName"></param>
		/// <param name="appDescription"></param>
		[OperationContract]
		void AddApplication(string appCode, string appName, string appDescription);

		/// <summary>
		/// Comprueba si la aplicación existe en el sistema.
		/// </summary>
		/// <param name="appCode"></param>
		/// <returns></returns>
		[OperationContract]
		bool ExistsApplication(string appCode);

		/// <summary>
		/// Añade (y activa) el role a la aplicación, dado su código de aplicación.
		/// </summary>
		/// <param name="roleCode">Código del role.</param>
		/// <param name="roleName">Nombre legible del role.</param>
		/// <param name="roleDescription">Descripción del role.</param>
		/// <param name="appCode">Aplicación</param>
		[OperationContract]
		void AddRole(string roleCode, string roleName, string roleDescription, string appCode = null);

		/// <summary>
		/// Comprueba si el código de role existe (esta en uso).
		/// </summary>
		/// <param name="roleCode"></param>
		/// <param name="appCode"></param>
		/// <returns></returns>
		[OperationContract]
		bool ExistsRole(string roleCode, string appCode = null);

		/// <summary>
		/// Obtiene los tipos de identificacion del sistema.
		/// </summary>
		/// <returns></returns>
		[OperationContract]
		IEnumerable<UidTypeInfo> GetUidTypes();

	}
}
