using System.Collections.Generic;
using VallaLio.Seed.NLayer;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Domain.UserContext;


namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    /// <summary>
    /// Contract for one authentication method, resolved by its method code; every call gets
    /// attributes of that single code.
    /// </summary>
    public interface IAuthMethodPluginService
    {
        User AuthUser( ICollection<AuthAttributeDto> authAttributeData, IDataContext context);

        User GetUser(ICollection<AuthAttributeDto> authAttributeData, IDataContext context);

        /// <summary>
        /// Aplica el encriptado correspondiente de los atributos de autenticacion. 
        /// </summary>
        /// <param name="authAttributeData">Atributos de autenticación para la apicación del metodo de autenticación.</param>
        /// <param name="user">Usuario asociado a los parametros de autenticación.</param>
        void ApplyAuthMethod(ICollection<AuthAttributeDto> authAttributeData, User user, IDataContext context);
    }
}
