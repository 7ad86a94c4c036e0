/*
 * Declares how domain services reach storage: a context hands out a typed view for each entity and
 * key type, the views take the changes, and ApplyChanges commits them; IDataInitializer is a
 * separate set-up hook with a single Configure call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// Unit of work of the domain services: views over its entity sets, saved together by ApplyChanges.
    /// </summary>
    public interface IDataContext
    {
        IDataView<TEntity, TKey> GetView<TEntity, TKey>() where TEntity : Entity<TKey>;

        /// <summary>
        /// rollbackIfFail defaults to false, so a caller that leaves it out does not ask for a
        /// rollback.
        /// </summary>
        void ApplyChanges(bool rollbackIfFail = false);
    }

    /// <summary>
    /// T must be the entity's own Entity&lt;T&gt; key type, so Get and Remove(T) take the same type
    /// as Id.
    /// </summary>
    public interface IDataView<TEntity, T> where TEntity : Entity<T>
    {
        void Add(TEntity item);

        void Remove(TEntity item);

        void Remove(T itemId);

        TEntity Get(T id);

        TEntity Reload(TEntity entity, bool full = true);

        IEnumerable<TEntity> GetAll();

        IEnumerable<TEntity> Query(ISpecification<TEntity> specification);

        IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression);
    }

    public interface IDataInitializer
    {
        void Configure();
    }
}
