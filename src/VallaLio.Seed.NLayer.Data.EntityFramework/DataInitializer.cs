/*
 * Registers an Entity Framework database initialization strategy for one DbContext type.
 */
using System.Data.Entity;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public static class DataInitializer
    {
        public static void Set<TContext>(IDatabaseInitializer<TContext> strategy) where TContext : DbContext
        {
            // The strategy runs when a context of this type first initializes its database.
            Database.SetInitializer(strategy);
        }
    }
}
