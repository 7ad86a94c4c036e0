/*
 * Drops and recreates the database whenever the model changes. Configure registers this
 * initializer only while a debugger is attached; otherwise it throws an AppException.
 */
using System.Data.Entity;
using System.Diagnostics;
using VallaLio.Seed.ExceptionHandling;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public abstract class EfDevelopmentDropCreateDatabaseIfModelChanges<TContext>
        : DropCreateDatabaseIfModelChanges<TContext>, IDataInitializer where TContext : DbContext
    {
        public void Configure()
        {
            if (!Debugger.IsAttached)
            {
                throw new AppException(
                    "Una instancia de [EfDevelopmentDropCreateDatabaseIfModelChanges], solo puede ejecutarse en entorno de desarrollo.");
            }

            Database.SetInitializer<TContext>(this);
        }
    }
}
