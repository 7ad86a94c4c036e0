/*
 * Migration base with the same index operations as EfContextBase. Here the SqlExHelper statements
 * are queued with Sql and run when the migration is applied, not at once. Multi-column names
 * follow the same rule: commas become underscores, so create and drop calls with the same fields
 * target one index.
 */
using System;
using System.Data.Entity.Migrations;
using System.Linq.Expressions;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework.Helper;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public abstract class EfMigration : DbMigration, IEfDataInitializations
    {
        /// <summary>
        /// For x =&gt; x.Code on Role, this queues SQL that drops and recreates the index
        /// "__IX_Role_Code" on Role (Code).
        /// </summary>
        public void CreateIndexEx<TModel>(Expression<Func<TModel, object>> expression, bool unique = false)
        {
            string tableName = typeof(TModel).Name;
            string field = MemberHelper.Name<TModel>(expression);
            CreateIndexEx(tableName, field, unique);
        }

        public void CreateIndexEx<TModel>(string[] fields, bool unique = false)
        {
            string tableName = typeof(TModel).Name;
            string field = string.Join(",", fields);
            CreateIndexEx(tableName, field, unique);
        }

        public void CreateIndexEx(string tableName, string[] fields, bool unique = false)
        {
            string field = string.Join(",", fields);
            CreateIndexEx(tableName, field, unique);
        }

        public void DropIndexEx<TModel>(Expression<Func<TModel, object>> expression)
        {
            string tableName = typeof(TModel).Name;
            string field = MemberHelper.Name<TModel>(expression);
            DropIndexEx(tableName, field);
        }

        /// <summary>
        /// Underscore joining gives the name that CreateIndexEx built from the comma list.
        /// </summary>
        public void DropIndexEx<TModel>(string[] fields)
        {
            string tableName = typeof(TModel).Name;
            string field = string.Join("_", fields);
            DropIndexEx(tableName, field);
        }

        public void DropIndexEx(string tableName, string[] fields)
        {
            string field = string.Join("_", fields);
            DropIndexEx(tableName, field);
        }

        /// <summary>
        /// Drops every prefixed index in the whole database when the migration runs.
        /// </summary>
        public void DropAllIndexesEx()
        {
            Sql(SqlExHelper.DropAllIndexes());
        }

        private void CreateIndexEx(string table, string fields, bool unique)
        {
            Sql(SqlExHelper.DropAndCreateIndex(table, fields, unique));
        }

        private void DropIndexEx(string table, string fields)
        {
            Sql(SqlExHelper.DropIndex(table, fields));
        }
    }
}
