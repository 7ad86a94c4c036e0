using System.Collections.Generic;
using System.Data.Common;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    /// <summary>
    /// Interface to operate directly on SQL.
    /// </summary>
    public interface ISql
    {
        /// <summary>
        /// Raw SQL access; parameters are passed to the database as parameters, not formatted into
        /// the text.
        /// </summary>
        IEnumerable<TEntity> ExecuteQuery<TEntity>(string sqlQuery, params object[] parameters);
        int ExecuteCommand(string sqlCommand, params object[] parameters);
    }
}
