/*
 * Builds SQL Server T-SQL that creates, drops, or bulk-drops nonclustered indexes. Every generated
 * index name starts with PrefixIndex, which is how DropAllIndexes finds them later.
 */
using System;

namespace VallaLio.Seed.NLayer.Data.EntityFramework.Helper
{
    internal static class SqlExHelper
    {
        public const string PrefixIndex = "__IX_";

        public static string DropAndCreateIndex(string table, string fields, bool unique)
        {
            // Any existing index of the same name is dropped first, so rerunning replaces it.
            // Commas become underscores in the name: table "User" with fields "Name,Email" gives
            // __IX_User_Name_Email.
            return string.Format("IF EXISTS(SELECT * FROM sys.indexes WHERE object_id = object_id('{1}') AND NAME ='{2}') DROP INDEX {2} ON [{1}]; CREATE {0}NONCLUSTERED INDEX {2} ON [{1}] ({3});",
                unique ? "UNIQUE " : string.Empty, table, GetIndexName(table, fields.Replace(",", "_")), fields);
        }

        public static string DropIndex(string table, string fields)
        {
            // Commas map to underscores here too, so comma-joined and underscore-joined fields
            // resolve to the same name.
            return string.Format("IF EXISTS(SELECT * FROM sys.indexes WHERE object_id = object_id('{1}') AND NAME ='{0}') DROP INDEX {0} ON [{1}];", GetIndexName(table, fields.Replace(",", "_")), table);
        }

        public static string DropAllIndexes(string prefix = PrefixIndex)
        {
            // Underscores in the prefix are bracketed because LIKE treats _ as a wildcard. Primary
            // keys, heaps and system objects are skipped. FOR xml path('') joins every DROP into
            // one batch for sp_executesql.
            return string.Format("DECLARE @qry NVARCHAR(MAX);" +
                                 string.Format(" SELECT @qry = (SELECT 'DROP INDEX ['+s.name+'].['+o.name+'].['+i.name+'];' FROM sys.indexes i " +
                                               "JOIN sys.objects o ON (i.object_id = o.object_id) JOIN sys.schemas s ON (o.schema_id = s.schema_id) " +
                                               "WHERE (i.name LIKE '{0}%') AND (o.type <> 'S') AND (is_primary_key <> 1) AND (index_id > 0) AND (s.name <> 'sys')", prefix.Replace("_", "[_]")) +
                                 " FOR xml path('')); EXEC sp_executesql @qry");
        }

        private static string GetIndexName(string table, string fields)
        {
            return string.Format("{0}{1}_{2}", PrefixIndex, table, fields);
        }
    }
}
