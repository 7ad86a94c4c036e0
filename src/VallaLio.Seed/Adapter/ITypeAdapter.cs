/*
 * A static factory hands out adapters from a provider that must be set first, and callers pass an
 * AdaptMode with each Adapt call.
 */
namespace VallaLio.Seed.Adapter
{
    public enum AdaptMode
    {
        Automatic,
        ManualUnidirectional,
        ManualBidirectional
    }

    public interface ITypeAdapter
    {
        TTarget Adapt<TTarget>(object source, AdaptMode adaptMode = AdaptMode.Automatic) where TTarget : class, new();
    }

    public interface ITypeAdapterProvider
    {
        ITypeAdapter Create();
    }

    public static class TypeAdapterFactory
    {
        static ITypeAdapterProvider provider;

        public static void SetProvider(ITypeAdapterProvider adapterProvider)
        {
            provider = adapterProvider;
        }

        public static ITypeAdapter CreateTypeAdapter()
        {
            // Throws NullReferenceException if SetProvider has not been called; otherwise returns
            // whatever the provider's Create makes.
            return provider.Create();
        }
    }
}
