using System.Collections.Generic;
using System.ServiceModel;
using VallaLio.Business.Membership.Service.BaseDto;

namespace VallaLio.Business.Membership.Service.UserAccess
{
    /// <summary>
    /// Expone servicios para manejar los accesos de los usuarios a los diversos sistemas.
    /// </summary>
    [ServiceContract]
    public interface IUserAccessApplicationService
    {
        /// <summary>
        /// Realiza la autenticacion del usuario.
        /// </summary>
        /// <param name="appCode">Código de la aplicación que realiza el login.</param>
        /// <param name="authAttributeInfo">Información necesaria para realizar la acción de autenticación.</param> 
        [OperationContract]
        UserDto LoginUser(string appCode, ICollection<AuthAttributeDto> authAttributeInfo);
    }
}
