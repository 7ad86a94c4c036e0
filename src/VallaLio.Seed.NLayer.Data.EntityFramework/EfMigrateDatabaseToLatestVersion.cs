/*
 * Registers a migrate-to-latest initializer for TContext only when the app setting named after the
 * context type equals "allow", ignoring case. A missing or different value throws. Migrate is left
 * for subclasses to define.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public abstract class EfMigrateDatabaseToLatestVersion<TContext, TDbMigrationsConfiguration>
        : MigrateDatabaseToLatestVersion<TContext, TDbMigrationsConfiguration>, IDataInitializer
        where TContext : DbContext where TDbMigrationsConfiguration
            : DbMigrationsConfiguration<TContext>, new()
    {
        public abstract void Migrate();

        public void Configure()
        {
            string value = ConfigurationManager.AppSettings[typeof(TContext).Name];
            if (value != null && value.Equals("allow", StringComparison.CurrentCultureIgnoreCase))
            {
                Database.SetInitializer<TContext>(this);
            }
            else
            {
                throw new Exception("Migration database is not allowed.");
            }
        }
    }
}
