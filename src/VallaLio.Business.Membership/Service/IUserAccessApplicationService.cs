using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.UserContext;
using System.ServiceModel;

namespace VallaLio.Business.Membership.Service
{
	/// <summary>
	/// Remote contract for logging users in.
	/// </summary>
	[ServiceContract]
	public interface IUserAccessApplicationService
	{
		/// <summary>
		/// Obtiene el usuario que se autentica con el método de autenticación dado.
		/// </summary>
		/// <param name="appCode"></param>
		/// <param name="authMethodData"></param>
		/// <returns></returns>
		[OperationContract]
		UserInfo LoginUser(string appCode, AuthMethodData authMethodData);
	}
}
