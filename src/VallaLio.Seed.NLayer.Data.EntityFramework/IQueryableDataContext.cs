/*
 * Contract that repositories use on a DbContext: set access, tracking-state control, reload and
 * merge of values, together with raw SQL through ISql and the members of IDataContext.
 */
using System.Data.Entity;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    using IDataContext = VallaLio.Seed.NLayer.Domain.IDataContext;

    /// <summary>
    /// Interface to DbContext 4.0 or higher (DbContext API)
    /// </summary>
    public interface IQueryableDataContext : IDataContext, ISql
    {
        DbSet<TEntity> CreateSet<TEntity>() where TEntity : EntityBase;

        void Attach<TEntity>(TEntity item) where TEntity : EntityBase;
        void Detach<TEntity>(TEntity item) where TEntity : EntityBase;
        void SetModified<TEntity>(TEntity item) where TEntity : EntityBase;

        /// <summary>
        /// With full true, a new instance is returned; otherwise the given instance is refreshed in
        /// place.
        /// </summary>
        TEntity Reload<TEntity>(TEntity entity, bool full = true) where TEntity : EntityBase;

        void ApplyCurrentValues<TEntity>(TEntity original, TEntity current) where TEntity : EntityBase;
    }
}
