// Stand-in for SQL Server (the MembershipContext database), written for this project: a view over one entity set of the in-memory rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Data.Memory
{
    /// <summary>
    /// Reads see the stored rows; Add and Remove wait for the context's ApplyChanges.
    /// </summary>
    public class MemoryDataView<TEntity, T> : IDataView<TEntity, T> where TEntity : Entity<T>
    {
        readonly MemoryDataContext context;

        public MemoryDataView(MemoryDataContext context)
        {
            this.context = context;
        }

        public void Add(TEntity item)
        {
            if (item != null)
                context.Add(item);
        }

        public void Remove(TEntity item)
        {
            if (item != null)
                context.Remove(item);
        }

        public void Remove(T itemId)
        {
            Remove(Get(itemId));
        }

        public TEntity Get(T id)
        {
            return context.Track(context.Stored<TEntity>().Where(e => EqualityComparer<T>.Default.Equals(e.Id, id)).ToList()).FirstOrDefault();
        }

        public TEntity Reload(TEntity entity, bool full = true)
        {
            return entity == null ? null : Get(entity.Id);
        }

        public IEnumerable<TEntity> GetAll()
        {
            return context.Track(context.Stored<TEntity>());
        }

        public IEnumerable<TEntity> Query(ISpecification<TEntity> specification)
        {
            return Query(specification.SatisfiedBy());
        }

        /// <summary>
        /// A row whose predicate meets a null reference does not match, as the SQL the query becomes
        /// gives no row instead of failing.
        /// </summary>
        public IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression)
        {
            var predicate = whereExpression.Compile();
            return context.Track(context.Stored<TEntity>().Where(e =>
            {
                try
                {
                    return predicate(e);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }).ToList());
        }
    }
}
