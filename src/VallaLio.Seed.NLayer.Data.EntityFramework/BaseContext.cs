/*
 * Wraps the Entity Framework DbContext so repositories can set tracking states, reload entities,
 * run raw SQL, and commit or discard pending work through IQueryableDataContext. Commit retries
 * SaveChanges after concurrency conflicts by refreshing original values from the database, so the
 * caller's values are written over the other change. Rollback detaches added entries and reloads
 * modified or deleted ones. The public CreateIndex overloads build a table name and a comma-joined
 * field list and pass them to one private method, which emits the CREATE INDEX statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    using IDataContext = VallaLio.Seed.NLayer.Domain.IDataContext;

    public abstract class BaseContext : DbContext, IQueryableDataContext
    {
        /// <summary>
        /// Apply the current values to entity.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="original">Stored entity (with original values)</param>
        /// <param name="current">Form entity (with current values)</param>
        public void ApplyCurrentValues<TEntity>(TEntity original, TEntity current) where TEntity : EntityBase
        {
            // SetValues copies matching property values from current onto the tracked entry of
            // original, so only properties whose values differ become modified; original must
            // already be tracked by this context.
            Entry<TEntity>(original).CurrentValues.SetValues(current);
        }

        /// <summary>
        /// Only a detached instance is attached, entering as Unchanged; an entry already tracked as
        /// Added, Modified or Deleted keeps its state.
        /// </summary>
        public void Attach<TEntity>(TEntity item) where TEntity : EntityBase
        {
            //Used to Attach existing (forms) entity to Context Graph
            if (Entry(item).State == EntityState.Detached)
                Set<TEntity>().Attach(item);
        }

        public void Detach<TEntity>(TEntity item) where TEntity : EntityBase
        {
            // A detached entity is no longer tracked, so its pending changes are left out of the
            // next SaveChanges.
            Entry(item).State =
                EntityState.Detached;
        }

        public DbSet<TEntity> CreateSet<TEntity>()
            where TEntity : EntityBase
        {
            return Set<TEntity>();
        }

        public void SetModified<TEntity>(TEntity item) where TEntity : EntityBase
        {
            // Setting the entry to Modified marks every scalar property as changed, so SaveChanges
            // writes all columns even if only one value differs.
            Entry(item).State = EntityState.Modified;
        }

        public TEntity Reload<TEntity>(TEntity entity, bool full = true)
            where TEntity : EntityBase
        {
            // A null entity is returned as null without touching the tracker.
            if (entity == null)
            {
                return null;
            }

            if (full)
            {
                // Detaching first keeps Find from returning this instance from the local cache, so
                // it queries the database and returns a fresh instance; callers must use the
                // returned object.
                Detach(entity);
                return Set<TEntity>().Find(entity.Key);
            }
            
            
            // Entry.Reload overwrites this same instance's values from the database and discards
            // its pending changes.
            Entry(entity).Reload();
            return entity;
        }

        public int ExecuteCommand(string sqlCommand, params object[] parameters)
        {
            return Database.ExecuteSqlCommand(sqlCommand, parameters);
        }

        public IEnumerable<TEntity> ExecuteQuery<TEntity>(string sqlQuery, params object[] parameters)
        {
            // Database.SqlQuery is deferred: the query runs when the result is enumerated, not
            // here.
            return Database.SqlQuery<TEntity>(sqlQuery, parameters);
        }

        /// <summary>
        /// Apply changes and make them persist to data source.
        /// </summary>
        public void Commit()
        {
            bool saveFailed;

            // A failed attempt refreshes original values and loops, so the next SaveChanges passes
            // the concurrency check. For example, if another user changed a row, the first attempt
            // throws, original values take the database row, and the second attempt writes the
            // caller's values. The loop repeats as long as conflicts keep occurring.
            do
            {
                try
                {
                    SaveChanges();

                    saveFailed = false;
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    saveFailed = true;

                    // A row deleted meanwhile has no database values: the conflict is reported.
                    if (ex.Entries.Any(entry => entry.GetDatabaseValues() == null))
                        throw;

                    // Update original values from the database 
                    ex.Entries.ToList().ForEach(entry =>
                                                entry.OriginalValues.SetValues(entry.GetDatabaseValues()));
                }
            } while
            (saveFailed);
        }

        /// <summary>
        /// It is used to discard all the changes made in the model context.
        /// </summary>
        public void Rollback()
        {
            // Added entries have no database row to reload from, so they are detached; ToList
            // materialises the entries before their states are changed.
            ChangeTracker
                .Entries()
                .Where(entry => entry.State == EntityState.Added)
                .ToList()
                .ForEach(entry => entry.State = EntityState.Detached);

            // Reload restores the database values and sets the entry to Unchanged, which undoes
            // both edits and pending deletes.
            ChangeTracker
                .Entries()
                .Where(entry => entry.State == EntityState.Modified || entry.State == EntityState.Deleted)
                .ToList()
                .ForEach(entry => entry.Reload());
        }
        
        protected BaseContext()
        {
        }
        
        public void CreateIndex<TModel>(Expression<Func<TModel, object>> expression, bool unique = false)
        {
            // The table name is the CLR type name, so this only matches tables named after the
            // class.
            string table = typeof(TModel).Name;
            string field = MemberHelper.Name(expression);

            CreateIndex(field, table, unique);
        }

        public void CreateIndex<TModel>(String[] fields, bool unique = false)
        {
            String table = typeof(TModel).Name;
            // For example, fields {"A","B"} on type Order give table "Order" and names "A,B".
            String names = String.Join(",", fields);

            CreateIndex(names, table, unique);
        }

        public void CreateIndex(string tableName, String[] fields, bool unique = false)
        {
            string fieldNames = string.Join(",", fields);

            CreateIndex(fieldNames, tableName, unique);
        }

        private void CreateIndex(String fields, String table, Boolean unique)
        {
            // For fields "A,B", table Order and unique true, the statement is CREATE UNIQUE
            // NONCLUSTERED INDEX IX_Order_A_B ON Order (A,B).
            Database.ExecuteSqlCommand(
                string.Format("CREATE {0}NONCLUSTERED INDEX IX_{1}_{2} ON {1} ({3})", (unique ? "UNIQUE " : ""), table,
                              fields.Replace(",", "_"), fields));
        }
    }
}
