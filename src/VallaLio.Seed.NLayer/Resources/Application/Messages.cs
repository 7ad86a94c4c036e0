/*
 * Holds message text; string formatting fills the {0} placeholder.
 */
namespace VallaLio.Seed.NLayer.Resources.Application
{
    public static class Messages
    {
        public const string exception_AdapterModeNotApplicable = "The adapter mode [{0}] is not applicable here.";
    }
}
