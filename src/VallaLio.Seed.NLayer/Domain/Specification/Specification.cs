/*
 * Specifications give their filter as an expression tree rather than a compiled delegate, so a
 * queryable source can translate it into its own query language.
 */
using System;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Domain.Specification
{
    public interface ISpecification<TEntity>
    {
        Expression<Func<TEntity, bool>> SatisfiedBy();
    }

    public abstract class Specification<TEntity> : ISpecification<TEntity>
    {
        /// <summary>
        /// Derived types build the filter expression here.
        /// </summary>
        public abstract Expression<Func<TEntity, bool>> SatisfiedBy();
    }

    /// <summary>
    /// Specification that carries the expression it is given.
    /// </summary>
    public class DirectSpecification<TEntity> : Specification<TEntity>
    {
        readonly Expression<Func<TEntity, bool>> matchingCriteria;

        public DirectSpecification(Expression<Func<TEntity, bool>> matchingCriteria)
        {
            // Null is rejected here, so SatisfiedBy never returns null for this type.
            if (matchingCriteria == null)
                throw new ArgumentNullException("matchingCriteria");

            this.matchingCriteria = matchingCriteria;
        }

        public override Expression<Func<TEntity, bool>> SatisfiedBy()
        {
            return matchingCriteria;
        }
    }
}
