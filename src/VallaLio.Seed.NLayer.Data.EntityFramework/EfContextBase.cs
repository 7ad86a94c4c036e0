/*
 * Entity Framework context base that carries out the data-context contract. It changes the tracked
 * state of entities, runs raw SQL, and saves with a concurrency retry loop. It can also undo
 * pending changes and build data views, and it creates or drops indexes by running the SQL that
 * SqlExHelper builds. Views from GetView share this context, so the changes they stage are written
 * only when ApplyChanges runs here.
 */
using VallaLio.Seed.Helper;
using VallaLio.Seed.Logging;
using VallaLio.Seed.NLayer.Data.EntityFramework.Helper;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.NLayer.Data.EntityFramework.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public abstract class EfContextBase : DbContext, IDataContext, ISql, IEfDataInitializations
    {
        #region IDataContext Members

        /// <summary>
        /// Copies the property values of current onto the tracked entry of original, so properties
        /// whose values differ are saved as updates; current itself stays untracked.
        /// </summary>
        public void SetCurrentValues<TEntity>(TEntity original, TEntity current)
            where TEntity : EntityBase
        {
            Entry<TEntity>(original).CurrentValues.SetValues(current);
        }

        /// <summary>
        /// Attaches only a Detached entity, as Unchanged; an entity already tracked as Added,
        /// Modified or Deleted keeps its state.
        /// </summary>
        public void Attach<TEntity>(TEntity item) where TEntity : EntityBase
        {
            if (Entry<TEntity>(item).State == EntityState.Detached)
            {
                Set<TEntity>().Attach(item);
            }
        }

        /// <summary>
        /// Setting Detached removes the entity from the change tracker, so any change staged on it
        /// is dropped.
        /// </summary>
        public void Detach<TEntity>(TEntity item) where TEntity : EntityBase
        {
            Entry<TEntity>(item).State = EntityState.Detached;
        }

        public DbSet<TEntity> CreateSet<TEntity>() where TEntity : EntityBase
        {
            return Set<TEntity>();
        }

        public void SetModified<TEntity>(TEntity item) where TEntity : EntityBase
        {
            Entry<TEntity>(item).State = EntityState.Modified;
        }

        /// <summary>
        /// With full set, returns a different instance loaded by Key, or null if the row is gone,
        /// and the passed entity stays detached. Otherwise it overwrites the same instance with
        /// database values, leaving it Unchanged. A null entity returns null.
        /// </summary>
        public TEntity Reload<TEntity>(TEntity entity, bool full = true) where TEntity : EntityBase
        {
            if (entity == null)
                return default(TEntity);

            if (full)
            {
                // Detaching first stops Find from returning this same tracked instance from the
                // local cache; it must query the database instead.
                Detach(entity);
                return Set<TEntity>().Find(entity.Key);
            }

            Entry<TEntity>(entity).Reload();

            return entity;
        }

        /// <summary>
        /// Runs at once and returns the number of affected rows; the parameters are passed to the
        /// database as parameters.
        /// </summary>
        public int ExecuteCommand(string sqlCommand, params object[] parameters)
        {
            return Database.ExecuteSqlCommand(sqlCommand, parameters);
        }

        /// <summary>
        /// The query is deferred and runs each time the result is enumerated.
        /// </summary>
        public IEnumerable<TEntity> ExecuteQuery<TEntity>(string sqlQuery, params object[] parameters)
        {
            return Database.SqlQuery<TEntity>(sqlQuery, parameters);
        }

        /// <summary>
        /// Concurrency conflicts are resolved by taking database values as the new originals and
        /// saving again, so the client's current values win. The loop has no limit and repeats
        /// while conflicts keep occurring. A row deleted meanwhile has no database values, so that
        /// conflict is reported as a BusinessRulesException.
        /// </summary>
        public void ApplyChanges(bool rollbackIfFail = false)
        {
            // DbUpdateException and validation errors derive from DataException, so they reach the
            // outer catch. A concurrency error rethrown from the inner catch reaches it too.
            try
            {
                bool retry;
                do
                {
                    try
                    {
                        SaveChanges();
                        retry = false;
                    }
                    catch (DbUpdateConcurrencyException ex)
                    {
                        retry = true;
                        // A deleted row has no database values to merge, so retrying cannot
                        // succeed.
                        if (ex.Entries.Any(entry => entry.GetDatabaseValues() == null))
                            throw;
                        // Once the database values are the originals, the next SaveChanges checks
                        // concurrency against the row as it now stands.
                        ex.Entries.ToList()
                            .ForEach(entry => entry.OriginalValues.SetValues(entry.GetDatabaseValues()));
                    }
                }
                while (retry);
            }
            catch (DataException dbException)
            {
                var businessRulesException = new BusinessRulesException(dbException);

                // Reverting before the throw leaves the context without the failed changes, so a
                // later save does not repeat them.
                if (rollbackIfFail)
                    RevertChanges();

                throw businessRulesException;
            }
        }

        /// <summary>
        /// Added entries are detached. Modified and Deleted entries are reloaded, which restores
        /// database values and sets them Unchanged. ToList takes a snapshot first because state
        /// changes alter the tracker's entries during the loop.
        /// </summary>
        public void RevertChanges()
        {
            ChangeTracker.Entries()
                .Where(entry => entry.State == EntityState.Added)
                .ToList()
                .ForEach(entry => entry.State = EntityState.Detached);

            ChangeTracker.Entries()
                .Where(entry => entry.State == EntityState.Modified || entry.State == EntityState.Deleted)
                .ToList()
                .ForEach(entry => entry.Reload());
        }

        /// <summary>
        /// Each call returns a new view bound to this context.
        /// </summary>
        public IDataView<TEntity, TKey> GetView<TEntity, TKey>()
            where TEntity : Entity<TKey>
        {
            return new EfDataView<TEntity, TKey>(this);
        }

        /// <summary>
        /// The index name the migrations use: x => x.Code on Role gives "__IX_Role_Code", and an
        /// anonymous object names several fields in order, x => new { x.A, x.B } giving "__IX_T_A_B".
        /// </summary>
        protected static string GetIndexName<TModel>(Expression<Func<TModel, object>> expression)
        {
            // An anonymous-object body gives its members in declaration order; any other body is
            // read as a single member.
            var fields = expression.Body is NewExpression
                ? ((NewExpression)expression.Body).Members.Select(member => member.Name)
                : new[] { MemberHelper.Name<TModel>(expression) };
            return SqlExHelper.GetIndexName(typeof(TModel).Name, string.Join("_", fields));
        }

        public void CreateIndexEx<TModel>(Expression<Func<TModel, object>> expression, bool unique = false)
        {
            string tableName = typeof(TModel).Name;
            string field = MemberHelper.Name<TModel>(expression);
            CreateIndexEx(tableName, field, unique);
        }

        /// <summary>
        /// Columns are joined with commas for the index column list. SqlExHelper turns those commas
        /// into underscores for the name, so {"A","B"} on T gives columns "A,B" and the name
        /// "__IX_T_A_B".
        /// </summary>
        public void CreateIndexEx<TModel>(string[] fields, bool unique = false)
        {
            string tableName = typeof(TModel).Name;
            string field = string.Join(",", fields);
            CreateIndexEx(tableName, field, unique);
        }

        public void CreateIndexEx(string tableName, string[] fields, bool unique = false)
        {
            string field = string.Join(",", fields);
            CreateIndexEx(tableName, field, unique);
        }

        public void DropIndexEx<TModel>(Expression<Func<TModel, object>> expression)
        {
            string tableName = typeof(TModel).Name;
            string field = MemberHelper.Name<TModel>(expression);
            DropIndexEx(tableName, field);
        }

        /// <summary>
        /// Only the name is needed here, so underscores give the same name CreateIndexEx builds
        /// from the same field list.
        /// </summary>
        public void DropIndexEx<TModel>(string[] fields)
        {
            string tableName = typeof(TModel).Name;
            string field = string.Join("_", fields);
            DropIndexEx(tableName, field);
        }

        public void DropIndexEx(string tableName, string[] fields)
        {
            string field = string.Join("_", fields);
            DropIndexEx(tableName, field);
        }

        /// <summary>
        /// Drops every index in the database whose name has the helper's prefix, not only the
        /// indexes of this context's tables.
        /// </summary>
        public void DropAllIndexesEx()
        {
            Database.ExecuteSqlCommand(SqlExHelper.DropAllIndexes());
        }

        /// <summary>
        /// The statement drops an existing index of the same name first, so running it again
        /// replaces the index instead of failing.
        /// </summary>
        private void CreateIndexEx(string table, string fields, bool unique)
        {
            Database.ExecuteSqlCommand(SqlExHelper.DropAndCreateIndex(table, fields, unique));
        }

        private void DropIndexEx(string table, string fields)
        {
            Database.ExecuteSqlCommand(SqlExHelper.DropIndex(table, fields));
        }

        #endregion IDataContext Members      
    }
}
