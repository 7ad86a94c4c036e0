using System;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework.Helper;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public interface IEfDataInitializations
    { 
        /// <summary>
        /// Create an index for all fields in object
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="unique"></param>
        void CreateIndexEx<TModel>(Expression<Func<TModel, object>> expression, bool unique = false);

        /// <summary>
        /// Create an index for all field in array
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="unique"></param>
        void CreateIndexEx<TModel>(string[] fields, bool unique = false);

        /// <summary>
        /// Create an index for all field in fixed array
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="unique"></param>
        void CreateIndexEx(string tableName, string[] fields, bool unique = false);

        /// <summary>
        /// Remove all index create by 'CreateIndexEx' of object
        /// </summary>
        /// <param name="expression"></param>
        void DropIndexEx<TModel>(Expression<Func<TModel, object>> expression);

        /// <summary>
        /// Remove all index create by 'CreateIndexEx' of array
        /// </summary>
        /// <param name="fields"></param>
        void DropIndexEx<TModel>(string[] fields);

        /// <summary>
        /// Remove all index create by 'CreateIndexEx' of fixed object
        /// </summary>
        /// <param name="fields"></param>
        void DropIndexEx(string tableName, string[] fields);

        /// <summary>
        /// Remove all index of class EFMigration
        /// </summary>
        void DropAllIndexesEx();
    }

    public abstract class EfMigration : DbMigration, IEfDataInitializations
    {
        #region Interface implementation

        /// <summary>
        /// The table name is the model's CLR type name, so this only matches when the entity maps
        /// to a table of the same name.
        /// </summary>
        public void CreateIndexEx<TModel>(Expression<Func<TModel, object>> expression, bool unique = false)
        {
            string table = typeof(TModel).Name;
            string field = MemberHelper.Name(expression);
            CreateIndexEx(table, field, unique);
        }

        /// <summary>
        /// Fields are joined with commas to form the column list, and the helper turns the commas
        /// into underscores for the index name.
        /// </summary>
        public void CreateIndexEx<TModel>(string[] fields, bool unique = false)
        {
            string table = typeof(TModel).Name;
            string field = string.Join(",", fields);
            CreateIndexEx(table, field, unique);
        }

        /// <summary>
        /// The table name is used exactly as given, with no schema, inside square brackets in the
        /// generated SQL.
        /// </summary>
        public void CreateIndexEx(string tableName, string[] fields, bool unique = false)
        {
            string field = string.Join(",", fields);
            CreateIndexEx(tableName, field, unique);
        }

        public void DropIndexEx<TModel>(Expression<Func<TModel, object>> expression)
        {
            string table = typeof(TModel).Name;
            string field = MemberHelper.Name(expression);
            DropIndexEx(table, field);
        }

        /// <summary>
        /// Fields are joined with underscores here because this text becomes part of the index name
        /// directly, matching what the create path builds from the comma list.
        /// </summary>
        public void DropIndexEx<TModel>(string[] fields)
        {
            string table = typeof(TModel).Name;
            string field = string.Join("_", fields);
            DropIndexEx(table, field);
        }

        public void DropIndexEx(string tableName, string[] fields)
        {
            string field = string.Join("_", fields);
            DropIndexEx(tableName, field);
        }

        /// <summary>
        /// Drops every index whose name starts with the shared prefix, in all tables, including
        /// ones not created through this class.
        /// </summary>
        public void DropAllIndexesEx()
        {
            Sql(SqlExHelper.DropAllIndexes(SqlExHelper.PrefixIndex));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any existing index with the same name is dropped first, so calling this again replaces
        /// the index instead of failing.
        /// </summary>
        private void CreateIndexEx(string table, string fields, bool unique)
        {
            Sql(SqlExHelper.DropAndCreateIndex(table, fields, unique));
        }

        /// <summary>
        /// Does nothing when no index of that name exists on the table, so dropping twice is
        /// harmless.
        /// </summary>
        private void DropIndexEx(string table, string fields)
        {
            Sql(SqlExHelper.DropIndex(table, fields));
        }

        #endregion
    }
}
