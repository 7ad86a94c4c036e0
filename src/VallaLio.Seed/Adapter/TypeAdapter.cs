using System.Linq;

namespace VallaLio.Seed.Adapter
{
    /// <summary>
    /// Copies every readable property of the source into the writable target property of the same
    /// name and an assignable type; the others are left at their defaults.
    /// </summary>
    public class TypeAdapter : ITypeAdapter
    {
        public TTarget Adapt<TTarget>(object source, AdaptMode adaptMode = AdaptMode.Automatic) where TTarget : class, new()
        {
            if (source == null)
                return null;

            var target = new TTarget();
            foreach (var targetProperty in typeof(TTarget).GetProperties().Where(p => p.CanWrite))
            {
                var sourceProperty = source.GetType().GetProperty(targetProperty.Name);
                if (sourceProperty != null && sourceProperty.CanRead && targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                    targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }
            return target;
        }
    }

    public class TypeAdapterProvider : ITypeAdapterProvider
    {
        public ITypeAdapter Create()
        {
            return new TypeAdapter();
        }
    }
}
