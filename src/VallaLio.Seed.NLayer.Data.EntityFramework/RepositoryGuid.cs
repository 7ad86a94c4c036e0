/*
 * Repository for EntityGuid entities keyed by Guid; all behaviour comes from Repository.
 */
using System;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public class RepositoryGuid<TEntity> : Repository<TEntity, Guid>, IRepositoryGuid<TEntity>
        where TEntity : EntityGuid, new()
    {
        public RepositoryGuid(IQueryableDataContext context)
            : base(context)
        {
        }
    }
}
