/*
 * Finds, builds and stores application entities through the data context given to the constructor.
 * Every read of DataView asks that context for the view again. AddApplication builds the entity
 * with NewApplication, adds it, then applies the changes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Seed.NLayer;
using VallaLio.Seed.NLayer.Data;
using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;


namespace VallaLio.Business.Membership.Domain.ApplicationContext
{
    public class ApplicationService
    {
        private readonly IDataContext context;

        public ApplicationService(IDataContext context)
        {
            this.context = context;
        }

        private IDataView<Application, int> DataView
        {
            get { return context.GetView<Application, Int32>(); }
        }

        public Application GetApplication(int id)
        {
            return DataView.Get(id);
        }

        public Application GetApplication(string code)
        {
            // Returns null when no code matches; if several codes match ignoring case, the first
            // one returned by the query wins.
            return DataView.Query( ByCode(code) ).FirstOrDefault();
        }

        public Application NewApplication( string appCode, string appName, string appDescription )
        {
            var newApp = new Application() { Code = appCode, Name = appName, Description = appDescription };
            // The identity is set here, so an entity returned by NewApplication already has one
            // even though it is in no view yet.
            newApp.GenerateNewIdentity();
            return newApp;
        }

        public Application AddApplication( string appCode, string appName, string appDescription )
        {
            var newApp = NewApplication(appCode, appName, appDescription);
            this.DataView.Add(newApp);
            // Applies the pending add before returning, so the caller gets the entity after the
            // context has processed it.
            this.context.ApplyChanges(false);
            return newApp;
        }

        /// <summary>
        /// Especificación por código.
        /// </summary>
        private static ISpecification<Application> ByCode(string code)
        {
            // The comparison uses the invariant culture and ignores case, so "ABC" matches a
            // stored "abc".
            return new DirectSpecification<Application>(a => a.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
