using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.Logging;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Data.Ordering;
using System.Data.Entity;
using VallaLio.Seed.NLayer.Data.EntityFramework.Resources;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    using IDataContext = VallaLio.Seed.NLayer.Domain.IDataContext;

    public class Repository<TEntity> : IRepository<TEntity> where TEntity : Entity, new()
    {
        private readonly IQueryableDataContext context; // Este contexto restringe no escopo e nos métodos do repositório o uso de métodos de commit de mudanças e outros que não façam sentido na camada de repositório

        public Repository(IQueryableDataContext context)
        {
            // The context is required. Every operation goes through it.
            if (context == null) throw new ArgumentNullException("context");

            this.context = context;
        }

        #region Properties

        /// <summary>
        /// Contexto de persistência
        /// </summary>
        public IDataContext Context { get { return this.context; } }

        #endregion

        #region Methods

        /// <summary>
        /// Adiciona um objeto para o contexto
        /// </summary>
        public virtual void Add(TEntity item)
        {
            // Null items are logged and skipped instead of throwing, so callers get no error
            // signal.
            if (item != null)
                this.GetSet().Add(item);
            else
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotAddNullEntity, typeof(TEntity).ToString());
        }

        /// <summary>
        /// Remove um objeto para o contexto
        /// </summary>
        public virtual void Remove(TEntity item)
        {
            if (item != null)
            {
                // The item is attached first so that a detached instance can be removed.
                // DbSet.Remove requires the entity to be tracked by the context.
                this.context.Attach(item);                
                this.GetSet().Remove(item);
            }
            else
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotRemoveNullEntity, typeof(TEntity).ToString());
        }

        /// <summary>
        /// Remove um objeto para o contexto
        /// </summary>
        public virtual void Remove(int itemId)
        {
            if (itemId > 0)
            {
                // A stub carrying only the Id is attached and marked for deletion, so the row can
                // be deleted without first being loaded. Ids of zero or below are logged and
                // ignored.
                TEntity item = new TEntity { Id = itemId };
                this.context.Attach(item);
                this.GetSet().Remove(item);
            }
            else
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotRemoveNullEntity, typeof(TEntity).ToString());
        }

        /// <summary>
        /// Abilita o tracking de um objeto em memória desanexado
        /// </summary>
        public virtual void TrackItem(TEntity item)
        {
            if (item != null)
                this.context.Attach(item);
            else
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotModifyNullEntity, typeof(TEntity).ToString());
        }

        /// <summary>
        /// Atualiza um objeto
        /// </summary>
        public virtual void Modify(TEntity item)
        {
            // Marks the whole entity as modified, so every property is written when changes are
            // saved.
            if (item != null)
                this.context.SetModified(item);
            else
                LoggerFactory.CreateLogger().LogInfo(Messages.CannotRemoveNullEntity, typeof(TEntity).ToString());
        }

        /// <summary>
        /// Recupera um objeto vindo da base pelo seu ID
        /// </summary>
        public virtual TEntity Get(int id)
        {
            // An id of zero returns null without touching the database. Any other id goes to Find,
            // which checks entities already tracked by the context before querying.
            if (id == 0)
                return default(TEntity);
            else
                return this.GetSet().Find(id);
        }

        /// <summary>
        /// Recupera todos os objetos no repositório
        /// </summary>
        public virtual IEnumerable<TEntity> GetAll()
        {
            // The set itself is returned, so each enumeration queries the database again.
            return this.GetSet();
        }

        /// <summary>
        /// Conta os objetos no contexto
        /// </summary>
        public int Count()
        {
            return this.GetSet().Count();
        }

        /// <summary>
        /// Conta os objetos no contexto de acordo com um filtro
        /// </summary>
        public int Count(ISpecification<TEntity> specification)
        {
            // A null specification counts every row, because the filter becomes x => true.
            return this.GetSet().Where(specification != null ? specification.SatisfiedBy() : x => true).Count();
        }

        /// <summary>
        /// Conta os objetos no contexto de acordo com um filtro
        /// </summary>
        public int Count(Expression<Func<TEntity, bool>> whereExpression)
        {
            return this.GetSet().Where(whereExpression != null ? whereExpression : x => true).Count();
        }

        /// <summary>
        /// Realiza uma query no repositório, de acordo com um filtro definido.
        /// </summary>
        /// <param name="specification">Representa o filtro usado na query</param>
        /// <returns>Coleção de itens recuperados.</returns>
        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification)
        {
            // A null specification returns every row. The result is a deferred query, not a loaded
            // list.
            return this.GetSet().Where(specification != null ? specification.SatisfiedBy() : x => true);
        }

        /// <summary>
        /// Realiza uma query no repositório, de acordo com um filtro, ordenação e paginação definidos.
        /// </summary>
        /// <param name="pageIndex">Índice da página desejada</param>
        /// <param name="pageSize">Quantidade de registros por página</param>
        /// <param name="orderBy">Expressão de ordenação usada na query</param>
        /// <param name="specification">Representa o filtro usado na query</param>
        /// <returns>Coleção de itens recuperados.</returns>
        public virtual IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification)
        {
            // Paging needs an ordering. Entity Framework rejects Skip on an unordered query, and
            // without one the page contents would not be stable between calls.
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);

            // The filter, ordering, Skip and Take are composed into a single query. Nothing runs
            // until the result is enumerated, so the context must still be open at that point.
            return
                OrderByGenerator.Apply(this.GetSet().Where(specification != null ? specification.SatisfiedBy() : x => true), orderBy).Skip(SkipTo(pageIndex, pageSize)).Take(pageSize);
        }

        /// <summary>
        /// No ordering check is made here. The orderBy array goes straight to OrderByGenerator.
        /// </summary>
        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy)
        {
            return OrderByGenerator.Apply<TEntity>(this.GetSet(), orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, ISpecification<TEntity> specification)
        {
            return
                OrderByGenerator.Apply<TEntity>(this.GetSet().Where(specification != null ? specification.SatisfiedBy() : x => true), orderBy);
        }

        public IEnumerable<TEntity> Query(IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression)
        {
            return
                OrderByGenerator.Apply<TEntity>(this.GetSet().Where(whereExpression != null ? whereExpression : x => true), orderBy);
        }

        public IEnumerable<TEntity> Query(Expression<Func<TEntity, bool>> whereExpression)
        {
            return this.GetSet().Where(whereExpression != null ? whereExpression : x => true);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy)
        {
            // An ordering is required here for the same reason as in the filtered paged query.
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);

            return OrderByGenerator.Apply<TEntity>(this.GetSet(), orderBy).Skip(SkipTo(pageIndex, pageSize)).Take(pageSize);
        }

        public IEnumerable<TEntity> Query(int pageIndex, int pageSize, IOrderByExpression<TEntity>[] orderBy, Expression<Func<TEntity, bool>> whereExpression)
        {
            if (orderBy == null || orderBy.Length == 0)
                throw new Exception(Messages.OrderByCantBeNull);

            return
                OrderByGenerator.Apply<TEntity>(this.GetSet().Where(whereExpression != null ? whereExpression : x => true), orderBy)
                    .Skip(SkipTo(pageIndex, pageSize))
                    .Take(pageSize);
        }

        public virtual void Merge(TEntity persisted, TEntity current)
        {
            // Copies the values of current onto the tracked persisted entity, so only the
            // properties that differ are marked as changed.
            this.context.ApplyCurrentValues(persisted, current);
        }

        /// <summary>
        /// Libera as dependências instanciadas
        /// </summary>
        public void Dispose()
        {
            // The repository disposes the context it was given. Other users of that same context
            // must not touch it afterwards.
            if (this.context != null)
                this.context.Dispose();
        }

        #endregion

        #region Private Methods

        public IDbSet<TEntity> GetSet()
        {
            // Each call asks the context for the set of TEntity. All queries and changes go
            // through this set.
            return this.context.CreateSet<TEntity>();
        }

        /// <summary>
        /// Recupera o número de registros à pular na paginação
        /// </summary>
        private static int SkipTo(int pageIndex, int pageSize)
        {
            // Page index is 1-based: page 3 with 10 rows per page skips 10 * (3 - 1) = 20 rows.
            // Page 1 skips nothing.
            return pageSize * (pageIndex - 1);
        }

        #endregion
    }
}
