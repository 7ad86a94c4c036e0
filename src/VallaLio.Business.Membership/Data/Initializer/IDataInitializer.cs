/*
 * Declares a contract exposing one parameterless Configure method for implementers.
 */
namespace VallaLio.Business.Membership.Data.Initializer
{
    public interface IDataInitializer
    {
        /// <summary>
        /// Returns nothing, so any effect depends on the implementation.
        /// </summary>
        void Configure();
    }
}
