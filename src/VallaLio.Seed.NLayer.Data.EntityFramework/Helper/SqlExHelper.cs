using System;

namespace VallaLio.Seed.NLayer.Data.EntityFramework.Helper
{
    /// <summary>
    /// Builds SQL Server statements for named indexes. Table and field names are put into the text
    /// as given, not passed as parameters.
    /// </summary>
    internal static class SqlExHelper
    {
        /// <summary>
        /// Every index made here uses this prefix so the drop-all statement can find them.
        /// </summary>
        public const string PrefixIndex = "__IX_";

        public static string DropAndCreateIndex(string table, string fields, bool unique)
        {
            // The index name uses underscores while the column list keeps commas.
            string indexName = GetIndexName(table, fields.Replace(",", "_"));
            return string.Format(
@"IF EXISTS(SELECT * FROM sys.indexes WHERE object_id = object_id('{1}') AND NAME ='{2}') DROP INDEX {2} ON {1}; CREATE {0}NONCLUSTERED INDEX {2} ON {1} ({3});",
        unique ? "UNIQUE " : string.Empty, table, indexName, fields);
        }

        public static string DropIndex(string table, string fields)
        {
            string indexName = GetIndexName(table, fields.Replace(",", "_"));
            return string.Format(
@"IF EXISTS(SELECT * FROM sys.indexes WHERE object_id = object_id('{1}') AND NAME ='{0}') DROP INDEX {0} ON {1};",
                indexName, table);
        }

        /// <summary>
        /// Builds one batch of DROP INDEX statements from all matching non-primary-key indexes
        /// outside system objects, joined through FOR XML PATH, then executes it. The batch is held
        /// in NVARCHAR(MAX), so a long list is kept whole; the prefix's underscores match only
        /// themselves.
        /// </summary>
        public static string DropAllIndexes(string prefix = PrefixIndex)
        {
            return
                @"DECLARE @qry NVARCHAR(MAX);" +
                string.Format(
                @" SELECT @qry = (SELECT 'DROP INDEX ['+s.name+'].['+o.name+'].['+i.name+'];' FROM sys.indexes i JOIN sys.objects o ON (i.object_id = o.object_id) JOIN sys.schemas s ON (o.schema_id = s.schema_id) WHERE (i.name LIKE '{0}%') AND (o.type <> 'S') AND (is_primary_key <> 1) AND (index_id > 0) AND (s.name <> 'sys')", prefix.Replace("_", "[_]")) +
                @" FOR xml path('')); EXEC sp_executesql @qry";
        }

        public static string GetIndexName(string table, string fields)
        {
            // Name format is prefix, table, underscore, fields, e.g. table Order and fields A_B
            // give "__IX_Order_A_B".
            return string.Format("{0}{1}_{2}", PrefixIndex, table, fields);
        }
    }
}
