using System;

namespace VallaLio.Seed.NLayer.Domain
{
    /// <summary>
    /// Unit of work that the repositories share; disposing it ends the scope of its pending
    /// changes.
    /// </summary>
    public interface IDataContext : IDisposable
    {
        /// <summary>
        /// Applies changes made to underlying objects.
        /// </summary>
        void Commit();

        /// <summary>
        /// Discards all pending changes.
        /// </summary>
        void Rollback();
    }
}
