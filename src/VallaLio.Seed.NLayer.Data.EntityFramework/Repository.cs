/*
 * Generic repository over an IQueryableDataContext for entities keyed by T. It adds, removes,
 * tracks and queries entities through the context's DbSet and commits through ApplyChange. Queries
 * return deferred sequences, so filtering, ordering and paging run in the database when the result
 * is enumerated. Null arguments to the write methods are logged and ignored rather than thrown. A
 * DataException during commit causes a rollback of tracked changes and is rethrown wrapped in
 * BusinessRulesException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.Logging;
using VallaLio.Seed.NLayer.Data.EntityFramework.Resources;
using VallaLio.Seed.NLayer.Data.Ordering;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    using IDataContext = VallaLio.Seed.NLayer.Domain.IDataContext;

    public abstract class Repository<TEntity, T> : IRepository<TEntity, T>
        where TEntity : Entity<T>, new()
    {
        /// <summary>
        /// The repository owns this context: Dispose disposes it, so the two share a lifetime.
        /// </summary>
        private readonly IQueryableDataContext context;

        protected Repository(IQueryableDataContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");  //NOTE: NullReferenceException will be generated elsewhere
            }
            this.context = context;
        }

        public IDataContext Context
        {
            get
            {
                return context;
            }
        }

        public virtual void Add(TEntity item)
        {
            if (item != null)
            {
                GetSet().Add(item);
            }
            else
            {
                // A null item is only logged; nothing is added and no exception is raised.
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotAddNullEntity, typeof (TEntity).ToString());
            }
        }

        public virtual void Remove(TEntity item)
        {
            if (item != null)
            {
                // Attaching first lets Remove accept an instance that was loaded elsewhere or
                // detached, since DbSet.Remove throws on an entity the context does not track.
                context.Attach(item);
                GetSet().Remove(item);
            }
            else
            {
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotRemoveNullEntity, typeof (TEntity).ToString());
            }
        }

        public virtual void Remove(T itemId)
        {
            // Get returns null for an invalid id or a missing row, and Remove(null) then only
            // logs.
            Remove(Get(itemId));
        }
        
        public TEntity Reload(TEntity entity, bool full = true)
        {
            // Callers passing full true must use the returned instance, not the one passed in.
            return context.Reload(entity, full);
        }

        public virtual void TrackItem(TEntity item)
        {
            if (item != null)
            {
                // The item is tracked as Unchanged, so it is written only after later edits are
                // detected or Modify is called.
                context.Attach(item);
            }
            else
            {
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotModifyNullEntity, typeof (TEntity).ToString());
            }
        }

        public virtual void NoTrackItem(TEntity item)
        {
            if (item != null)
            {
                context.Detach(item);
            }
            else
            {
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotModifyNullEntity, typeof(TEntity).ToString());
            }
        }

        public virtual void Modify(TEntity item)
        {
            if (item != null)
            {
                // If the item is detached, setting its state to Modified attaches it, so all its
                // columns are updated on commit.
                context.SetModified(item);
            }
            else
            {
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotRemoveNullEntity, typeof (TEntity).ToString());
            }
        }

        public virtual TEntity Get(T id)
        {
            // An id rejected by Entity<T>.IsValidId returns null without querying the database.
            if (!Entity<T>.IsValidId(id))
            {
                return null;
            }
            
            // Find looks among tracked entities first and queries the database only if the key is
            // not found there.
            return GetSet().Find(id);
        }

        public virtual IEnumerable<TEntity> GetAll()
        {
            // The set itself is returned; enumerating it loads the whole table.
            return GetSet();
        }


        public int Count()
        {
            return GetSet().Count();
        }

        public int Count(ISpecification<TEntity> specification)
        {
            // A null specification counts every row.
            Expression<Func<TEntity, bool>> whereExpression = specification != null
                                                                  ? specification.SatisfiedBy()
                                                                  : x => true;

            return GetSet().Where(whereExpression).Count();
        }

        public int Count(Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> expression = whereExpression ?? (x => true);

            return GetSet().Where(expression).Count();
        }

        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification)
        {
            Expression<Func<TEntity, bool>> whereExpression = specification != null
                                                                  ? specification.SatisfiedBy()
                                                                  : x => true;

            return GetSet().Where(whereExpression);
        }

        public virtual IEnumerable<TEntity> Query(int pageIndex, int pageSize,
                                                  IOrderByExpression<TEntity>[] orderBy,
                                                  ISpecification<TEntity> specification)
        {
            #region Requisites
            // Paging needs a defined order, since LINQ to Entities rejects Skip on an unordered
            // query.
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);
            #endregion

            IQueryable<TEntity> query;

            Expression<Func<TEntity, bool>> whereExpression = specification != null
                                                                  ? specification.SatisfiedBy()
                                                                  : x => true;

            query = GetSet().Where(whereExpression);

            // Pages are one-based: with pageIndex 3 and pageSize 10, 20 rows are skipped and 10
            // taken.
            return OrderByGenerator.Apply(query, orderBy)
                .Skip(SkipTo(pageIndex, pageSize)).Take(pageSize);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy)
        {
            // No ordering check here because there is no paging.
            return OrderByGenerator.Apply(GetSet(), orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy,
                                          ISpecification<TEntity> specification)
        {
            IQueryable<TEntity> query;

            Expression<Func<TEntity, bool>> whereExpression = specification != null
                                                                  ? specification.SatisfiedBy()
                                                                  : x => true;
            query = GetSet().Where(whereExpression);

            return OrderByGenerator.Apply(query, orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy,
                                                  Expression<Func<TEntity, bool>> whereExpression)
        {
            IQueryable<TEntity> query;

            // A null filter means no filtering.
            Expression<Func<TEntity, bool>> expression = whereExpression ?? (x => true);
            query = GetSet().Where(expression);

            return OrderByGenerator.Apply(query, orderBy);
        }

        public IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> expression = whereExpression ?? (x => true);

            return GetSet().Where(expression);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy)
        {
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);

            return OrderByGenerator.Apply(GetSet(), orderBy)
                .Skip(SkipTo(pageIndex, pageSize)).Take(pageSize);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy,
                                          Expression<Func<TEntity, bool>> whereExpression)
        {
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);

            IQueryable<TEntity> query;

            Expression<Func<TEntity, bool>> expression = whereExpression ?? (x => true);
            query = GetSet().Where(expression);

            return OrderByGenerator.Apply(query, orderBy)
                .Skip(SkipTo(pageIndex, pageSize)).Take(pageSize);
        }

        public virtual void Merge(TEntity persisted, TEntity current)
        {
            // persisted must be tracked by the context; its changed properties become modified.
            context.ApplyCurrentValues(persisted, current);
        }

        public void ApplyChange()
        {
            try
            {
                // A DbUpdateException or validation failure derives from DataException and so is
                // caught here, including the deleted-row conflict that Commit rethrows.
                context.Commit();
            }
            catch (DataException ex)
            {
                // Rolling back before rethrowing clears the failed changes from the tracker, so
                // the context can be used again.
                context.Rollback();
                throw new BusinessRulesException(ex);
            }
        }

        public void Dispose()
        {
            if (context != null)
                context.Dispose();
        }

        #region Private Methods
        public IDbSet<TEntity> GetSet()
        {
            // A set is fetched from the context on each call rather than cached.
            return context.CreateSet<TEntity>();
        }

        private static int SkipTo(int pageIndex, int pageSize)
        {
            // pageIndex 1 skips 0 rows; pageIndex 2 with pageSize 25 skips 25.
            return pageSize*(pageIndex - 1);
        }
        #endregion
    }
}
