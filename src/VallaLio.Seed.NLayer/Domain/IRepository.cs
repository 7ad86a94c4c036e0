using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Data.Ordering;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Seed.NLayer.Domain
{
    /// <summary>
    /// Generic store for records derived from Entity&lt;T&gt;, where T is the key type; T is
    /// contravariant, so it appears only as an input, such as an id to get or remove.
    /// </summary>
    public interface IRepository<TEntity, in T> : IDisposable
        where TEntity : Entity<T>
    {
        /// <summary>
        /// The unit of work this repository writes through; its changes are applied by Commit on
        /// this context, and ApplyChange is a separate member of the repository.
        /// </summary>
        IDataContext Context { get; }

        /// <summary>
        /// Add a new entity into the repository
        /// </summary>
        /// <param name="item">New entity instance to be inserted</param>
        void Add(TEntity item);


        /// <summary>
        /// Remove an existing entity found in the repository
        /// </summary>
        /// <param name="item">Entity instance to be removed</param>
        void Remove(TEntity item);

        /// <summary>
        /// Remove an existing entity from the repo using it's key id.
        /// </summary>
        /// <param name="itemId">Key id of the entity to be removed</param>
        void Remove(T itemId);

        /// <summary>
        /// Refreshes in memory repository entity with data back from DB.
        /// </summary>
        /// <param name="entity">Entity instance to be refreshed from the DB</param>
        /// <param name="full">Refreshes all navigable child entity sets in memory repository.</param>
        /// <returns>Refreshed entity if successful</returns>
        TEntity Reload(TEntity entity, bool full = true);
        
        /// <summary>
        /// Update and existing entity in the repository
        /// </summary>
        /// <param name="item">Entity instance to be updated in the repository</param>
        void Modify(TEntity item);

        /// <summary>
        /// Attaches entity to repository for tracking.
        /// </summary>
        /// <param name="item">The entity instance to be attached to the repository for tracking.</param>
        void TrackItem(TEntity item);

        /// <summary>
        /// Remove tracking on entity.
        /// </summary>
        /// <param name="item">The entity instance for which tracking will be removed.</param>
        void NoTrackItem(TEntity item);

        /// <summary>
        /// Merges changes from 2 entity instances of the same type into one instance
        /// </summary>
        /// <param name="persisted">The old persisted entity instance</param>
        /// <param name="current">The current changed entity instance</param>
        void Merge(TEntity persisted, TEntity current);

        /// <summary>
        /// Get a single entity by specifing an entity matching id key value
        /// </summary>
        /// <param name="id">Item matching id key value</param>
        /// <returns>Single entity instance found</returns>
        TEntity Get(T id);

        /// <summary>
        /// Get list of all entity instances from the repository. Returns an empty list if no entity is found.
        /// </summary>
        /// <returns>List of all entity instances</returns>
        IEnumerable<TEntity> GetAll();

        /// <summary>
        /// Number of records in the repository
        /// </summary>
        int Count();

        /// <summary>
        /// Number of records in the repository that satisfy a given specification
        /// </summary>
        /// <param name="specification">The specification matching records that will be returned</param>
        int Count(ISpecification<TEntity> specification);

        /// <summary>
        /// Number of records in the repository that satisfy a given LINQ lambda expression
        /// </summary>
        /// <param name="whereExpression">LINQ lambda expression that will be used to match records that will be returned</param>
        int Count(Expression<Func<TEntity, bool>> whereExpression);

        /// <summary>
        /// Performs a query against the repository by specifiying query constraints
        /// </summary>
        /// <param name="specification">Query constraint specification</param>
        /// <returns>List of all entities matching the query constraints specified</returns>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification);

        /// <summary>
        /// Performs a query against the repository by specifiying query constraints
        /// </summary>
        /// <param name="orderBy">list of query constraint</param>
        /// <returns>List of all entities matching the query constraints specified</returns>        
        IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy);

        /// <summary>
        /// Performs a query against the repository by specifiying query constraints
        /// </summary>
        /// <param name="orderBy">Ordering constraints</param>
        /// <param name="specification">Selection constraints</param>
        /// <returns>List of all entities matching the query constraints specified</returns>     
        IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification);

        /// <summary>
        /// Performs a query against the repository by specifiying query constraints
        /// </summary>
        /// <param name="orderBy">Ordering constraints</param>
        /// <param name="whereExpression">Selection constraints</param>
        /// <returns>List of all entities matching the query constraints specified</returns>     
        IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression);

        /// <summary>
        /// Performs a query against the repository by specifiying query constraints
        /// </summary>
        /// <param name="whereExpression">Selection constraints</param>
        /// <returns>List of all entities matching the query constraints specified</returns>     
        IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression);

        /// <summary>
        /// Paged query over the whole store. An ordering array is required, which gives the pages a
        /// defined sequence; how pageIndex counts, and what happens with zero or negative values,
        /// is left to each implementation.
        /// </summary>
        IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy);
        /// <summary>
        /// Paged query that filters with a lambda expression before the page is taken.
        /// </summary>
        IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression);
        /// <summary>
        /// Paged query that filters with a specification before the page is taken.
        /// </summary>
        IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification);
        
        /// <summary>
        /// Applies pending changes from the repository itself, as opposed to Commit on Context;
        /// this contract does not say how the two relate.
        /// </summary>
        void ApplyChange();
    }
}
