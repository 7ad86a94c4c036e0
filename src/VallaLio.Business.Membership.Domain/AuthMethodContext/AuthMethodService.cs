/*
 * Sends authentication work to a plugin chosen by the authentication method code in the attribute
 * DTOs. Each public operation except GetAuthMethod resolves that plugin from the root dependency
 * container. It then passes the attributes and the shared data context to the plugin. A single
 * call may only carry one method code. LocateAndApplyAuthMethod therefore splits mixed attributes
 * by code and applies each group on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Domain.UserContext;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    public class AuthMethodService
    {
        private readonly IDataContext context;

        /// <param name="context">Contexto de datos.</param>
        public AuthMethodService(IDataContext context)
        {
            this.context = context;
        }

        public User AuthUser( ICollection<AuthAttributeDto> authAttributeInfo )
        {
            // All attributes must share one method code, or InstancePlugin throws before any
            // plugin runs.
            return InstancePlugin(authAttributeInfo).AuthUser(authAttributeInfo, this.context);
        }

        public User GetUser(ICollection<AuthAttributeDto> authAttributeInfo)
        {
            return InstancePlugin(authAttributeInfo).GetUser(authAttributeInfo, context);
        }

        /// <summary>
        /// The method with this code, compared ignoring case; null when there is none.
        /// </summary>
        public AuthMethod GetAuthMethod(string code)
        {
            return context.GetView<AuthMethod, int>().Query(AuthMethodSpecification.ByCode(code)).FirstOrDefault();
        }

        public void LocateAndApplyAuthMethod( ICollection<AuthAttributeDto> authAttributeInfo, User user )
        {
            // Example: attributes with codes "pwd", "pwd", "otp" give the distinct codes "pwd" and
            // "otp". That leads to two ApplyAuthMethod calls: one with the two "pwd" attributes
            // and one with the "otp" attribute.
            string[] authMethodCodes = authAttributeInfo.Select(r => r.AuthMethodCode).Distinct().ToArray();
            for (int i = 0; i < authMethodCodes.Length; i++)
            {
                var authMethodCode = authMethodCodes[i];
                // Distinct and Equals both compare the codes with case, so each group holds
                // exactly the attributes whose code equals that distinct code.
                ApplyAuthMethod(authAttributeInfo.Where(r => r.AuthMethodCode.Equals(authMethodCode)).ToArray(), user);
            }
        }

        public void ApplyAuthMethod(ICollection<AuthAttributeDto> authAttributeInfo, User user)
        {
            InstancePlugin(authAttributeInfo).ApplyAuthMethod(authAttributeInfo, user, this.context);
        }

        private static Business.Membership.Domain.AuthMethodContext.IAuthMethodPluginService 
            InstancePlugin(IEnumerable<AuthAttributeDto> authAttributeInfo)
        {
            var authMethodCodes = authAttributeInfo.Select(r => r.AuthMethodCode).Distinct().ToArray();
            // This rejects both an empty collection, which has zero codes, and a collection that
            // mixes codes. Both cases throw the same "AuthMethodUninformed" error.
            if (authMethodCodes.Count() != 1)
            {
                throw new Seed.NLayer.ExceptionHandling.OperativityException("Metodo de autenticación no informado.", "AuthMethodUninformed");
            }
            
            // The method code is the registration key in the root container, which refuses an unknown
            // code (ConfigurationNotExists); a registration that resolves to null is reported as not installed.
            var authMethodPlugin = Seed.Dependency.DiContainerFactory.RootContainer.Resolve<IAuthMethodPluginService>(authMethodCodes.First());
            if (authMethodPlugin == null)
            {
                throw new Seed.NLayer.ExceptionHandling.OperativityException(string.Format("Plugin de autenticación: [{0}], no instalado.", authMethodCodes.First()),
                                                                             "AuthMethodIsNotInstaled");
            }
            return authMethodPlugin;
        }
    }
}
