/*
 * A process-wide provider builds serializers: SetProvider stores it, and each CreateSerializer
 * call asks it for one.
 */
using System;

namespace VallaLio.Seed.Serialize
{
    public interface ISerializer
    {
        string SerializeObject(object obj);

        object DeserializeObject(string serObj);

        TType DeserializeObject<TType>(string serObj) where TType : class;

        object DeserializeObject(string serObj, Type type);
    }

    public interface ISerializerProvider
    {
        ISerializer Create();
    }

    public static class SerializerFactory
    {
        static ISerializerProvider provider;

        public static void SetProvider(ISerializerProvider serializerProvider)
        {
            provider = serializerProvider;
        }

        public static ISerializer CreateSerializer()
        {
            // Unless SetProvider has first been given a non-null provider, this throws
            // NullReferenceException.
            return provider.Create();
        }
    }
}
