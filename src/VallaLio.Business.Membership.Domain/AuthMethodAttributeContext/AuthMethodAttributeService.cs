/*
 * Looks up and creates authentication method attributes through the data context's view for that
 * entity. Lookups match an attribute code together with its method code through
 * AuthMethodAttributeSpecification. Creation happens in two steps: NewAuthMethodAttribute builds
 * the entity and resolves its method by code through AuthMethodService, and AddAuthMethodAttribute
 * then adds that entity to the view and applies the context's changes.
 */
using System.Linq;

using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.ExceptionHandling;
using VallaLio.Business.Membership.Domain.AuthMethodContext;


namespace VallaLio.Business.Membership.Domain.AuthMethodAttributeContext
{
    public class AuthMethodAttributeService
    {
        readonly IDataContext context;

        public AuthMethodAttributeService(IDataContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The view is fetched from the context on each access instead of being cached in a field.
        /// </summary>
        IDataView<AuthMethodAttribute, int> DataView
        {
            get { return GetDataView(context); }
        }

        public static IDataView<AuthMethodAttribute, int> GetDataView
            (IDataContext context)
        {
            return context.GetView<AuthMethodAttribute, int>();
        }

        public bool ExistsAuthMethodAttribute(string code, string methodCode)
        {
            return DataView.Query(
                AuthMethodAttributeSpecification.ByCodeAndMethod(
                    code, methodCode)).Any();
        }

        public AuthMethodAttribute GetAuthMethodAttribute(string code, string methodCode)
        {
            return DataView.Query(
                AuthMethodAttributeSpecification.ByCodeAndMethod(
                    code, methodCode)).FirstOrDefault();
        }

        public AuthMethodAttribute AddAuthMethodAttribute(string code,
            string name, string description, string methodCode)
        {
            var authMethodAttribute = this.NewAuthMethodAttribute(code,
                name, description, methodCode);

            DataView.Add(authMethodAttribute);
            // Changes are applied right after the add, so each call persists its own new
            // attribute.
            context.ApplyChanges();
            return authMethodAttribute;
        }

        public AuthMethodAttribute NewAuthMethodAttribute(string code,
            string name, string description, string methodCode)
        {
            var authMethodAttribute = new AuthMethodAttribute()
            {
                Code = code,
                Name = name,
                Description = description
            };

            // A null method code leaves the attribute without a method. Any other code must
            // resolve to an existing method, or creation stops with an AppException whose code
            // ends in InvalidAuthMethod.
            if (methodCode != null)
            {
                var authMethodService = new AuthMethodService(context);
                var authMethod = authMethodService.GetAuthMethod(methodCode);
                if (authMethod == null)
                    throw new AppException(
                        string.Format("[{0}] no es in Método de Autenticación válido.",
                        methodCode), this.GetType().Namespace + ".InvalidAuthMethod");
                authMethodAttribute.Method = authMethod;
            }

            // The identity is generated here, so an entity from NewAuthMethodAttribute has one
            // whether or not it is later added through AddAuthMethodAttribute.
            authMethodAttribute.GenerateNewIdentity();
            return authMethodAttribute;
        }
    }
}
