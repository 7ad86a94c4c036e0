/*
 * Index operations shared by the data context and migrations, so set-up code can create or drop
 * prefixed indexes by entity type, column list or table name through one contract.
 */
using System;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public interface IEfDataInitializations
    {
        void CreateIndexEx<TModel>(Expression<Func<TModel, object>> expression, bool unique = false);

        void CreateIndexEx<TModel>(string[] fields, bool unique = false);

        void CreateIndexEx(string tableName, string[] fields, bool unique = false);

        void DropIndexEx<TModel>(Expression<Func<TModel, object>> expression);

        void DropIndexEx<TModel>(string[] fields);

        void DropIndexEx(string tableName, string[] fields);

        void DropAllIndexesEx();
    }
}
