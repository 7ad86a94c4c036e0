using System;
using System.Collections.Generic;
using System.ServiceModel;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Business.Membership.Service.BaseDto;

namespace VallaLio.Business.Membership.Service.UserManagement
{
    /// <summary>
    /// Expone servicios para la administración de usuarios del sistema.
    /// </summary>
    [ServiceContract]
    public interface IUserManagementApplicationService
    {
        /// <summary>
        /// Realiza el alta de usuario.
        /// </summary>
        /// <param name="userDto">Información del usuario a dar de alta.</param>
        /// <returns>Usuario agregado.</returns>
        [OperationContract]
        [FaultContract(typeof(BusinessRulesFaultDetail))]
        UserDto AddUser(UserDto userDto);

        /// <summary>
        /// Realiza la baja lógica de usuario.
        /// </summary>
        /// <param name="user">Usuario a dar de baja.</param>
        [OperationContract]
        [FaultContract(typeof(BusinessRulesFaultDetail))]
        void DeactivateUser(UserDto user);

        /// <summary>
        /// Realiza la reactivación lógica de usuario.
        /// </summary>
        /// <param name="user">Usuario a activar.</param>
        [OperationContract]
        [FaultContract(typeof(BusinessRulesFaultDetail))]
        void ActivateUser(UserDto user);

        /// <summary>
        /// Realiza la modificación de usuario.
        /// </summary>
        /// <param name="userDto">Usuario a modificar.</param>
        [OperationContract]
        [FaultContract(typeof(BusinessRulesFaultDetail))]
        UserDto ModifyUser(UserDto userDto);

        /// <summary>
        /// Recupera la información del usuario registrado.
        /// </summary>
        /// <param name="userId">Id del usuario.</param>
        /// <returns>Información del usuario.</returns>
        [OperationContract]
        UserDto GetUser(Guid userId);

        /// <summary>
        /// Recupera la información del usuario registrado.
        /// </summary>
        /// <param name="userName">Nombre de usuario.</param>
        /// <returns>Información del usuario.</returns>
        [OperationContract(Name = "GetUserByUserName")]
        UserDto GetUser(string userName);

        /// <summary>
        /// Realiza la búsqueda de usuario.
        /// </summary>
        /// <param name="authAttributeInfo">Información sobre los parámetros de búsqueda.</param>
        /// <returns>Resultado de la búsqueda.</returns>
        [OperationContract(Name = "GetUserByAuthInfo")]
        UserDto GetUser(ICollection<AuthAttributeDto> authAttributeInfo);

        /// <summary>
        /// Realiza la aprobación del usuario.
        /// </summary>
        /// <param name="userId">Usuario a aprobar.</param>
        [OperationContract]
        UserDto ApproveUser(Guid userId);

        /// <summary>
        /// Realiza la eliminación del usuario especificado.
        /// </summary>
        /// <param name="userId">Usuario a eliminar.</param>
        [OperationContract]
        void DeleteUser(Guid userId);

        /// <summary>
        /// Looks up a user by the identity document type code and number, the same pair that
        /// UidHelper.Encode joins into a uid. Both values are passed separately here, so callers
        /// holding an encoded uid should split it with UidHelper.Decode first. Decode yields null
        /// for both parts when the separator is missing, and those nulls would then be passed to
        /// this operation.
        /// </summary>
        [OperationContract]
        UserDto GetMember(string uidCode, string uidSerie);

        /// <summary>
        /// Obtiene los roles definidos en el sistema.
        /// </summary>
        /// <param name="appCode">Código que identifica a la aplicación para la cual se buscan los roles.</param>
        /// <param name="includeGlobals">Indica si se incluyen los roles globales.</param>
        /// <returns>Roles de sistema</returns>
        [OperationContract]
        ICollection<RoleDto> QueryRole(string appCode, bool includeGlobals = false);

        /// <summary>
        /// Agrega una nueva aplicación al sistema.
        /// </summary>
        [OperationContract]
        void AddApplication(string appCode, string appName, string appDescription);

        /// <summary>
        /// Indica si existe información sobre una aplicación.
        /// </summary>
        /// <param name="appCode">Código de la aplicación</param>
        /// <returns>Indicador de existencia</returns>
        [OperationContract]
        bool ExistsApplication(string appCode);

        /// <summary>
        /// Agrega un nuevo rol.
        /// </summary>
        [OperationContract]
        RoleDto AddRole(RoleDto role);

        /// <summary>
        /// Verifica si existe un rol.
        /// </summary>
        [OperationContract]
        bool ExistsRole(string roleCode, string appCode = null);

        /// <summary>
        /// Recupera los tipos de identificacion.
        /// </summary>
        [OperationContract]
        ICollection<UidTypeDto> QueryUidType();
    }
}
