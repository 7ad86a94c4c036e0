using System;
using System.Collections.Generic;

namespace VallaLio.Seed.NLayer.Domain
{
    public abstract class EntityBase
    {
        /// <summary>
        /// The key value, as the data context's Find takes it.
        /// </summary>
        public abstract object Key { get; }

        /// <summary>
        /// Gives the entity its identity before it is stored; keys the database makes are left alone.
        /// </summary>
        public virtual void GenerateNewIdentity()
        {
        }
    }

    public abstract class Entity<T> : EntityBase
    {
        public T Id { get; set; }

        public override object Key { get { return Id; } }

        /// <summary>
        /// A key is valid when it is not its type's default (0, Guid.Empty, null).
        /// </summary>
        public static bool IsValidId(T id)
        {
            return !EqualityComparer<T>.Default.Equals(id, default(T));
        }
    }

    /// <summary>
    /// Entity whose int key the database assigns.
    /// </summary>
    public abstract class EntityAutoInc : Entity<int>
    {
    }

    /// <summary>
    /// Entity whose Guid key is generated here.
    /// </summary>
    public abstract class EntityGuid : Entity<Guid>
    {
        public override void GenerateNewIdentity()
        {
            Id = Guid.NewGuid();
        }
    }

    /// <summary>
    /// Int-keyed entity of the older repository contract.
    /// </summary>
    public abstract class Entity : EntityBase
    {
        public int Id { get; set; }

        public override object Key { get { return Id; } }
    }

    public interface IRepositoryAutoInc<TEntity> : IRepository<TEntity, int> where TEntity : EntityAutoInc
    {
    }

    public interface IRepositoryGuid<TEntity> : IRepository<TEntity, Guid> where TEntity : EntityGuid
    {
    }

    public interface IRepository<TEntity> : IDisposable where TEntity : Entity
    {
    }
}
