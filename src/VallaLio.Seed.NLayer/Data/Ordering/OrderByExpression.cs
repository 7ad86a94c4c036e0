/*
 * Turns a list of sort keys into one ordered query. Each OrderByExpression holds a key selector
 * and a direction, and OrderByGenerator applies the first with ApplyOrderBy and every later one
 * with ApplyThenBy, so later keys only break ties left by earlier ones.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data.Ordering
{
    public interface IOrderByExpression<TEntity>
    {
        IOrderedQueryable<TEntity> ApplyOrderBy(IQueryable<TEntity> query);

        /// <summary>
        /// Needs a query that is already ordered, so it is only for keys after the first.
        /// </summary>
        IOrderedQueryable<TEntity> ApplyThenBy(IOrderedQueryable<TEntity> query);
    }

    public class OrderByExpression<TEntity, TKey> : IOrderByExpression<TEntity>
    {
        readonly Expression<Func<TEntity, TKey>> keySelector;
        readonly bool descending;

        public OrderByExpression(Expression<Func<TEntity, TKey>> keySelector, bool descending = false)
        {
            this.keySelector = keySelector;
            this.descending = descending;
        }

        public IOrderedQueryable<TEntity> ApplyOrderBy(IQueryable<TEntity> query)
        {
            // The selector stays an expression tree, so a LINQ provider can translate the ordering
            // into its own query.
            return descending ? query.OrderByDescending(keySelector) : query.OrderBy(keySelector);
        }

        public IOrderedQueryable<TEntity> ApplyThenBy(IOrderedQueryable<TEntity> query)
        {
            return descending ? query.ThenByDescending(keySelector) : query.ThenBy(keySelector);
        }
    }

    public static class OrderByGenerator
    {
        /// <summary>
        /// Orders by the first expression, then by the others in turn; no expression leaves the query as it is.
        /// </summary>
        public static IQueryable<TEntity> Apply<TEntity>(IQueryable<TEntity> query, IOrderByExpression<TEntity>[] orderBy)
        {
            if (orderBy == null || orderBy.Length == 0)
                return query;

            // Example: Name ascending then Date descending gives
            // query.OrderBy(Name).ThenByDescending(Date); a single key gives only OrderBy, since
            // Skip(1) leaves nothing to aggregate.
            return orderBy.Skip(1).Aggregate(orderBy[0].ApplyOrderBy(query), (ordered, next) => next.ApplyThenBy(ordered));
        }
    }
}
