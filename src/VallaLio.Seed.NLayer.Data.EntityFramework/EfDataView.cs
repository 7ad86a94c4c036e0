/*
 * Data view over one entity set of an EfContextBase, offering add, remove, tracking changes,
 * counts, existence checks and filtered, ordered or paged queries. Every query starts from GetSet
 * and returns the IQueryable typed as IEnumerable, so SQL runs only when the caller enumerates it.
 * A null specification or expression matches all rows. Writes are only staged in the shared
 * context and reach the database when the context's ApplyChanges runs.
 */
using VallaLio.Seed.Logging;
using VallaLio.Seed.NLayer.Data.EntityFramework.Resources;
using VallaLio.Seed.NLayer.Data.Ordering;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public class EfDataView<TEntity, T> : IDataView<TEntity, T> where TEntity : Entity<T>
    {
        #region Constructors

        /// <summary>
        /// A null context throws ArgumentNullException, and any IDataContext that is not an
        /// EfContextBase throws ArgumentException.
        /// </summary>
        public EfDataView(IDataContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (!(context is EfContextBase))
            {
                throw new ArgumentException("The IDataContext must be an EfContextBase implementation.", "context");
            }

            this.context = (context as EfContextBase);
        }

        #endregion Constructors

        /// <summary>
        /// Shared with every view and repository built on the same context, so their staged changes
        /// are saved together.
        /// </summary>
        private readonly EfContextBase context;

        #region IDataView<TEntity,T> Members

        /// <summary>
        /// A null item is logged at info level and ignored, so it raises no exception; any other
        /// item is marked Added.
        /// </summary>
        public virtual void Add(TEntity item)
        {
            if (item != default(TEntity))
            {
                GetSet().Add(item);
            }
            else
            {
                LoggerFactory.CreateLogger()
                    .LogInfo(Messages.CannotAddNullEntity, typeof(TEntity).ToString());
            }
        }

        /// <summary>
        /// Attaching first lets a detached instance be marked Deleted, which DbSet.Remove alone
        /// refuses to do for an untracked entity.
        /// </summary>
        public virtual void Remove(TEntity item)
        {
            if (item != default(TEntity))
            {
                context.Attach(item);
                GetSet().Remove(item);
            }
            else
            {
                LoggerFactory.CreateLogger()
                    .LogInfo(Messages.CannotRemoveNullEntity, typeof(TEntity).ToString());
            }
        }

        /// <summary>
        /// Get returns null for an invalid id or a missing row, and the null case of Remove then
        /// only logs.
        /// </summary>
        public virtual void Remove(T itemId)
        {
            Remove(Get(itemId));
        }

        public TEntity Reload(TEntity entity, bool full = true)
        {
            return context.Reload(entity, full);
        }

        /// <summary>
        /// Starts tracking a detached entity as Unchanged, so later property edits are detected on
        /// save.
        /// </summary>
        public virtual void TrackEntity(TEntity item)
        {
            if (item != default(TEntity))
            {
                context.Attach(item);
            }
            else
            {
                LoggerFactory.CreateLogger()
                    .LogInfo(Messages.CannotModifyNullEntity, typeof(TEntity).ToString());
            }
        }

        /// <summary>
        /// Stops tracking the entity and drops its staged changes.
        /// </summary>
        public virtual void NoTrackEntity(TEntity item)
        {
            if (item != default(TEntity))
            {
                context.Detach(item);
            }
            else
            {
                LoggerFactory.CreateLogger()
                    .LogInfo(Messages.CannotModifyNullEntity, typeof(TEntity).ToString());
            }
        }

        /// <summary>
        /// Marks the whole entity Modified, so saving updates every mapped property, not only
        /// changed ones.
        /// </summary>
        public virtual void Modify(TEntity item)
        {
            if (item != default(TEntity))
            {
                context.SetModified(item);
            }
            else
            {
                LoggerFactory.CreateLogger()
                    .LogInfo(Messages.CannotModifyNullEntity, typeof(TEntity).ToString());
            }
        }

        /// <summary>
        /// An id that fails IsValidId returns null without a query. Otherwise Find checks tracked
        /// entities first, then the database, and returns null if no row matches.
        /// </summary>
        public virtual TEntity Get(T id)
        {
            if (!Entity<T>.IsValidId(id))
            {
                return default(TEntity);
            }

            return GetSet()
                .Find(id);
        }

        /// <summary>
        /// Unfiltered, so enumerating it reads the whole table.
        /// </summary>
        public virtual IEnumerable<TEntity> GetAll()
        {
            return GetSet();
        }

        public int Count()
        {
            return GetSet().Count();
        }

        /// <summary>
        /// Translated to a SQL COUNT on the filtered set.
        /// </summary>
        public int Count(ISpecification<TEntity> specification)
        {
            Expression<Func<TEntity, bool>> whereExpression = specification != null
                ? specification.SatisfiedBy()
                : (x => true);

            return GetSet()
                .Where(whereExpression)
                .Count();
        }

        /// <summary>
        /// Translated to a SQL EXISTS check, so no rows are loaded.
        /// </summary>
        public bool Exists(Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> wereExpression = whereExpression ?? (x => true);

            return GetSet().Any(wereExpression);
        }

        public bool Exists(ISpecification<TEntity> specification)
        {
            Expression<Func<TEntity, bool>> wereExpression = (specification != null)
                ? specification.SatisfiedBy()
                : (x => true);

            return GetSet().Any(wereExpression);
        }

        public int Count(Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> wereExpression = whereExpression ?? (x => true);

            return GetSet().Where(wereExpression).Count();
        }

        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification)
        {
            Expression<Func<TEntity, bool>> whereExpression = specification != null
                ? specification.SatisfiedBy()
                : (x => true);

            return GetSet().Where(whereExpression);
        }

        /// <summary>
        /// Ordering is required because LINQ to Entities accepts Skip only on sorted input. With
        /// pageIndex 3 and pageSize 10, SkipTo gives 20 and Take(10) returns rows 21–30 of the
        /// ordered, filtered set.
        /// </summary>
        public virtual IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification)
        {
            if (orderBy == null || orderBy.Length == 0)
            {
                throw new Exception(Messages.OrderByCantBeNull);
            }

            Expression<Func<TEntity, bool>> whereExpression = (specification != null)
                ? specification.SatisfiedBy()
                : (x => true);

            IQueryable<TEntity> query = GetSet()
                .Where(whereExpression);

            return OrderByGenerator.Apply(query, orderBy)
                .Skip(SkipTo(pageIndex, pageSize))
                .Take(pageSize);
        }

        /// <summary>
        /// No paging here, so the ordering is applied to the whole set without the empty-check used
        /// by the paged overloads.
        /// </summary>
        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy)
        {
            return OrderByGenerator.Apply(GetSet(), orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification)
        {
            Expression<Func<TEntity, bool>> whereExpression = (specification != null)
                ? specification.SatisfiedBy()
                : (x => true);

            IQueryable<TEntity> query = GetSet()
                .Where(whereExpression);

            return OrderByGenerator.Apply(query, orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> wereExpression = whereExpression ?? (x => true);

            IQueryable<TEntity> query = GetSet()
                .Where(wereExpression);

            return OrderByGenerator.Apply(query, orderBy);
        }

        public IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression)
        {
            Expression<Func<TEntity, bool>> wereExpression = whereExpression ?? (x => true);

            return GetSet().Where(wereExpression);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy)
        {
            if (orderBy == null || orderBy.Length == 0)
            {
                throw new Exception(Messages.OrderByCantBeNull);
            }

            return OrderByGenerator.Apply(GetSet(), orderBy)
                .Skip(SkipTo(pageIndex, pageSize))
                .Take(pageSize);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression)
        {
            if (orderBy == null || orderBy.Length == 0)
            {
                throw new Exception(Messages.OrderByCantBeNull);
            }

            Expression<Func<TEntity, bool>> wereExpression = whereExpression ?? (x => true);

            IQueryable<TEntity> query = GetSet()
                .Where(wereExpression);

            return OrderByGenerator.Apply(query, orderBy)
                .Skip(SkipTo(pageIndex, pageSize))
                .Take(pageSize);
        }

        /// <summary>
        /// Persisted must be tracked; its values are overwritten with those of current and the
        /// differing ones are saved as updates.
        /// </summary>
        public virtual void Merge(TEntity persisted, TEntity current)
        {
            context.SetCurrentValues(persisted, current);
        }

        #endregion IDataView<TEntity,T> Members

        #region Protected Members

        /// <summary>
        /// Each call asks the context for the set of TEntity, so the view keeps no set of its own.
        /// </summary>
        public IDbSet<TEntity> GetSet()
        {
            return context.CreateSet<TEntity>();
        }

        #endregion Protected Members

        #region Private methods

        /// <summary>
        /// Pages count from 1: pageIndex 1 skips 0 rows, and pageIndex 2 with pageSize 25 skips 25.
        /// </summary>
        private static int SkipTo(int pageIndex, int pageSize)
        {
            return pageSize * (pageIndex - 1);
        }

        #endregion Private methods
    }
}
