/*
 * Repository for EntityAutoInc entities keyed by int; all behaviour comes from Repository.
 */
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public class RepositoryAutoInc<TEntity> : Repository<TEntity, int>, IRepositoryAutoInc<TEntity>
        where TEntity : EntityAutoInc, new()
    {
        public RepositoryAutoInc(IQueryableDataContext context)
            : base(context)
        {
        }
    }
}
